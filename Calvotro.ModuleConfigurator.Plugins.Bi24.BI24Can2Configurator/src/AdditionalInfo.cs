/*
 * Keeps a list of module types filled from parsed XML and looks them up, either by code and offset
 * together or by name.
 */
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    internal class AdditionalInfo
    {
        private readonly List<ModuleType> moduleTypes = new List<ModuleType>();

        public IEnumerable<ModuleType> ModuleTypes => moduleTypes;

        /// <summary>
        /// Find returns the first match in insertion order, or null if none matches.
        /// </summary>
        public ModuleType this[int code, byte offset] =>
            moduleTypes.Find(typ => typ.Code == code && typ.Offset == offset);

        public ModuleType this[string name] =>
            moduleTypes.Find(typ => typ.Name == name);

        public void AddModuleType (ModuleType moduleType) => moduleTypes.Add (moduleType);

        public void Clear () => moduleTypes.Clear();
    }
}

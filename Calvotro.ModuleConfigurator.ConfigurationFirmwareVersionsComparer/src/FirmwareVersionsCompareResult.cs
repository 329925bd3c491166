using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer
{
    public class FirmwareVersionsCompareResult
    {
        /// <summary>
        /// All lists start empty, so callers may read them without null checks.
        /// </summary>
        public FirmwareVersionsCompareResult(IVersion oldVersion, IVersion newVersion)
        {
            OldVersion = oldVersion;
            NewVersion = newVersion;
            NewParameters = new List<IParameter>();
            OldParameters = new List<IParameter>();
            ChangedParameters = new List<IParameter>();
            OldCommands = new List<IModuleCommand>();
            NewCommands = new List<IModuleCommand>();
        }

        public IVersion OldVersion { get; }
        public IVersion NewVersion { get; }

        /// <summary>
        /// Parameters present only in the new version.
        /// </summary>
        public List<IParameter> NewParameters { get; }

        /// <summary>
        /// Параметры, которые были удалены в новой версии
        /// </summary>
        public List<IParameter> OldParameters { get; }

        /// <summary>
        /// Параметры, которые были изменены в новой версии
        /// </summary>
        public List<IParameter> ChangedParameters { get; }

        /// <summary>
        /// Команды, которые были добавлены в новой версии
        /// </summary>
        public List<IModuleCommand> NewCommands { get; }

        /// <summary>
        /// Команды, которые были удалены в новой версии
        /// </summary>
        public List<IModuleCommand> OldCommands { get; }
    }
}

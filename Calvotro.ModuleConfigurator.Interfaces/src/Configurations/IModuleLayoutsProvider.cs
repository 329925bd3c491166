/*
 * Source of module layouts: it lists the available layout summaries, builds a full IModuleLayout
 * from one of them, or loads a layout directly from a file path.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System.Collections.Generic;

    public interface IModuleLayoutsProvider
    {
        string Name { get; }

        IEnumerable<IModuleLayoutInfo> GetModuleLayoutInfos();

        IModuleLayout CreateModuleLayout(IModuleLayoutInfo moduleConfigurationInfo);

        /// <param name="path">Путь к конфигурационному файлу</param>
        IModuleLayout GetModuleLayout(string path);
    }
}

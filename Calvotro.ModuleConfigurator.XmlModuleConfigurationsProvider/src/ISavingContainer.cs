using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public interface ISavingContainer
    {
        /// <summary>
        ///     Название модуля контроллера
        /// </summary>
        string Model { get; set; }

        /// <summary>
        ///     Номер версии модуля
        /// </summary>
        string Version { get; set; }

        /// <summary>
        ///     Комментарий
        /// </summary>
        string Comment { get; set; }

        /// <summary>
        /// Only a getter; callers fill the existing list.
        /// </summary>
        List<string> GroupNames { get; }
    }
}

/*
 * Node in a tree of parameter groups: ParentGroup links upward and ChildGroups links downward.
 * Each node holds its own parameters, commands and caches. SplitColumnsNumber, ColumnWidth,
 * Address and Length are nullable, so each of them may be absent. Private-access flags and a
 * firmware availability checker control whether and how the group is offered.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    using System.Collections.Generic;

    public interface IParameterGroup
    {
        string Name { get; }

        string Tag { get; }

        string GuiPluginName { get; }

        ETableView TableView { get; }

        int? SplitColumnsNumber { get; }

        ESplitColumnsView SplitColumnsView { get; }

        int? ColumnWidth { get; }

        IEnumerable<IParameter> Parameters { get; }

        IParameterGroup ParentGroup { get; }

        IEnumerable<IParameterGroup> ChildGroups { get; }

        IEnumerable<IModuleCommand> Commands { get; }

        IEnumerable<IXmlCache> Caches { get; }

        /// <summary>
        /// Gets - значение этого поля определяет условие добавления группы параметра в интерфейс
        /// </summary>
        EDisplayMode DisplayMode { get; }

        IAvailabilityChecker FirmWareAvailabilityChecker { get; }

        bool IsPrivateWriteAccess { get; }

        bool IsPrivateVisibleOnly { get; }

        bool IsRefreshing { get; }

        int? Address { get; }

        int? Length { get; }

        bool SkipGlobalCommands { get; }

        string TagsPath { get; }
    }
}

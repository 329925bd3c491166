/*
 * Node of the parameter tree. A group holds its own parameters, commands, caches and child groups
 * in internal lists, plus a reference to its parent, and exposes them through read-only interface
 * views. Scalar settings such as address, length, table and column layout and access flags sit
 * beside them. Code inside the assembly fills the lists; FilterByFirmwareVersion copies a group
 * field by field into a fresh instance.
 */
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlParameterGroup : IParameterGroup
    {
        /// <summary>
        /// The lists start empty, so a fresh group enumerates as no items rather than null.
        /// </summary>
        internal List<XmlParameterGroup> InternalChildGroups = new List<XmlParameterGroup>();
        internal List<XmlModuleCommand> InternalCommands = new List<XmlModuleCommand>();
        internal List<XmlCache> InternalCaches = new List<XmlCache>();
        internal List<XmlParameter> InternalParameters = new List<XmlParameter>();
        internal XmlParameterGroup InternalParentGroup;
        internal int TableId { get; set; }
        internal int LevelNumber { get; set; }
        internal int RowNumber { get; set; }
        internal Separator LastSeparator { get; set; }
        public bool IsPrivateVisibleOnly { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        public string GuiPluginName { get; set; }
        public int? Address { get; set; }
        public int? Length { get; set; }
        public ETableView TableView { get; set; }      
        public int? SplitColumnsNumber { get; set; }
        public int? ColumnWidth { get; set; }
        public ESplitColumnsView SplitColumnsView { get; set; }    
        public bool SkipGlobalCommands { get; set; }     
        public EDisplayMode DisplayMode { get; set; }            
        public bool IsRefreshing { get; set; }
        public bool IsPrivateWriteAccess { get; set; }     
        /// <summary>
        /// A group whose checker is null counts as unavailable for any version when the layout is
        /// filtered.
        /// </summary>
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }

        /// <summary>
        /// Returns the internal list itself, not a copy, like the other collection properties here.
        /// </summary>
        public IEnumerable<IModuleCommand> Commands
        {
            get { return InternalCommands; }
        }

        public IEnumerable<IXmlCache> Caches
        {
            get { return InternalCaches; }
        }
        public IEnumerable<IParameterGroup> ChildGroups
        {
            get { return InternalChildGroups; }
        }

        public IEnumerable<IParameter> Parameters
        {
            get { return InternalParameters; }
        }

        public IParameterGroup ParentGroup
        {
            get { return InternalParentGroup; }
        }
        /// <summary>
        /// Copied unchanged into rebuilt groups; filtered layouts check command and report group
        /// tags paths against the rebuilt tree.
        /// </summary>
        public string TagsPath { get; set; }
    }
}

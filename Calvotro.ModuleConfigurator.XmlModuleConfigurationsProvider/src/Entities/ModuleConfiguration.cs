/*
 * Holds one parsed module layout in internal lists and sorted dictionaries that the provider
 * fills, and exposes them through read-only interface views. FilterByFirmwareVersion builds a
 * layout for a single firmware version in a fixed order. It filters the two standalone parameters
 * first, then the parameter tree, then commands and report groups, which are kept only when the
 * rebuilt tree contains their tags path. FilterParameter and FilterByVersionParametersGroup share
 * one dictionary of copies for the whole call, so a source parameter reached by several routes
 * becomes one copy. IsLockedAlarmLogic reads the alarm logic parameter's module value as a
 * three-way flag.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider.Entities
{
    public class ModuleConfiguration : IModuleLayout
    {
        internal int NTableLastId { get; set; }
        internal readonly string InternalAlarmLogicTagName = "LOGICOFFUSER"; 
        internal List<XmlRuleParameter> InternalXmlRules = new List<XmlRuleParameter>();
        internal List<XmlFirmwareVersion> InternalFirmwareVersions = new List<XmlFirmwareVersion>(); 
        internal List<ICommunicationInfo> InternalCommunications = new List<ICommunicationInfo>();
        internal List<XmlParameterGroup> InternalReportGroups = new List<XmlParameterGroup>();
        internal List<XmlSavingGroupInfo> InternalSavingGroups = new List<XmlSavingGroupInfo>();
        internal List<XmlCache> InternalCaches = new List<XmlCache>();
        internal XmlModuleConfigurationInfo InternalModuleInfo = new XmlModuleConfigurationInfo();
        internal XmlParameterGroup InternalParameterGroup = new XmlParameterGroup();
        internal XmlParameter InternalAlarmLogicParameter;
        /// <summary>
        /// Unlike the lists above, this starts as null, so FirmwareParameters yields null until the
        /// provider assigns a list; filtered layouts share this same list unfiltered.
        /// </summary>
        internal List<XmlParameter> InternalFirmwareParameter;
        internal string InternalFirmwareTagName;
        internal XmlParameter InternalModuleNumberParameter;
        internal string InternalModuleNumberTagName;

        /// <summary>
        /// Values come out in sorted key order, which fixes the order of ModuleCommands.
        /// </summary>
        internal SortedDictionary<string, IModuleCommand> InternalModuleCommandsDict =
            new SortedDictionary<string, IModuleCommand>();

        internal SortedDictionary<string, IDataType> InternalDataTypesDict = new SortedDictionary<string, IDataType>();

        internal SortedDictionary<string, IFormatMeasure> InternalFormatMeasuresDict =
            new SortedDictionary<string, IFormatMeasure>();

        /// <summary>
        /// Copied unchanged into every filtered layout.
        /// </summary>
        internal int InternalRefreshPeriod = 1000;
        public IEnumerable<ICommunicationInfo> Communications => InternalCommunications;

        public IEnumerable<IVersion> FirmwareVersions => InternalFirmwareVersions;

        public IParameterGroup ParametersGroup => InternalParameterGroup;

        public IEnumerable<IParameterGroup> ReportGroups => InternalReportGroups;

        public IEnumerable<ISavingGroupInfo> SavingGroups => InternalSavingGroups;

        public IEnumerable<IModuleCommand> ModuleCommands => InternalModuleCommandsDict.Values;

        public IModuleLayoutInfo ModuleInfo => InternalModuleInfo;

        public IParameter ModuleNumberParameter => InternalModuleNumberParameter;

        public IParameter AlarmLogicParameter => InternalAlarmLogicParameter;

        public IEnumerable<IParameter> FirmwareParameters => InternalFirmwareParameter;
        public IEnumerable<IRules> RulesParameters => InternalXmlRules;
        public int RefreshPeriod => InternalRefreshPeriod;

        /// <summary>
        /// The returned layout shares data types, format measures, module info, communications,
        /// firmware and saving groups with this one; the parameter tree (with copies of the
        /// parameters), commands and report groups are rebuilt. Throws when version is null.
        /// </summary>
        public IModuleLayout FilterByFirmwareVersion(IVersion version)
        {
            if (version == null) throw new ArgumentNullException("version");
            ModuleConfiguration ret = new ModuleConfiguration
            {
                InternalDataTypesDict = InternalDataTypesDict,
                InternalFormatMeasuresDict = InternalFormatMeasuresDict,
                InternalRefreshPeriod = InternalRefreshPeriod,
                InternalModuleInfo = InternalModuleInfo
            };
            ret.InternalFormatMeasuresDict = InternalFormatMeasuresDict;
            ret.InternalFirmwareVersions = InternalFirmwareVersions;
            ret.InternalCommunications = InternalCommunications;
            ret.InternalFirmwareParameter = InternalFirmwareParameter;
            // One memo for the whole call, so the alarm logic parameter, the module number
            // parameter, the tree and the report groups all resolve a given source parameter to
            // the same copy object.
            var copies = new Dictionary<XmlParameter, XmlParameter>();
            // Null when the layout has no such parameter or this version does not support it.
            ret.InternalAlarmLogicParameter = FilterParameter(version, InternalAlarmLogicParameter, copies);
            ret.InternalModuleNumberParameter = FilterParameter(version, InternalModuleNumberParameter, copies);
            // When the root group is unavailable for this version the result has no parameter
            // tree, and then no commands or report groups either.
            if (!FilterByVersionParametersGroup(version, InternalParameterGroup, ret.InternalParameterGroup, copies))
            {
                ret.InternalParameterGroup = null;
            }
            // Runs after the tree is rebuilt, because each command is kept only if the filtered
            // tree still holds an object with its TagsPath; a command whose group was dropped for
            // this version is left out.
            foreach (XmlModuleCommand command in
                InternalModuleCommandsDict.Values.Select(command => FilterCommand(version, (XmlModuleCommand)command))
                                          .Where(filteredCommand => filteredCommand != null && ret.ParametersGroup != null && ret.ParametersGroup.ParameterGroupIsContainsObjectWithTag(filteredCommand.TagsPath)))
            {
                // The result dictionary is keyed by each command's Tag, and Add throws if two kept
                // commands share a tag.
                ret.InternalModuleCommandsDict.Add(command.Tag, command);
            }
            // Each report group gets a fresh destination group; the && short-circuits, so the
            // group is only filtered, and its parameter copies only made, when the rebuilt tree
            // contains its TagsPath.
            foreach (XmlParameterGroup reportGroup in InternalReportGroups
                .Select(sourceReportGroup => new { sourceReportGroup, destGroup = new XmlParameterGroup() })
                .Where(e => ret.ParametersGroup != null && ret.ParametersGroup.ParameterGroupIsContainsObjectWithTag(e.sourceReportGroup.TagsPath) 
                   && FilterByVersionParametersGroup(version, e.sourceReportGroup, e.destGroup, copies))
                .Select(e => e.destGroup))
            {
                // Runs on the already filtered group, so it sees only the parameters and children
                // kept for this version.
                XmlConfigurationsProvider.CountCharacters(reportGroup);
                ret.InternalReportGroups.Add(reportGroup);
            }
            // Shared with the source layout, not filtered.
            ret.InternalSavingGroups = InternalSavingGroups;
            return ret;
        }

        /// <summary>
        /// Three-way result compared on the value's text: "1" gives true, "0" gives false, and a
        /// missing parameter, a null module value or any other text such as "2" gives null.
        /// </summary>
        public bool? IsLockedAlarmLogic
        {
            get
            {
                if (AlarmLogicParameter?.ModuleValue == null)
                    return null;
                switch (AlarmLogicParameter.ModuleValue.ToString())
                {
                    case "1":
                        return true;
                    case "0":
                        return false;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the dictionary itself, so changes made through it also show in filtered layouts
        /// that share it.
        /// </summary>
        public IDictionary<string, IDataType> DataTypes
        {
            get { return InternalDataTypesDict; }
        }

        public IDictionary<string, IFormatMeasure> FormatMeasures
        {
            get { return InternalFormatMeasuresDict; }
        }

        /// <summary>
        /// Gives null when the checker rejects the version; otherwise calls FilterByVersion on the
        /// command's own data type and returns the same command object, not a copy.
        /// </summary>
        private static XmlModuleCommand FilterCommand(IVersion version, XmlModuleCommand command)
        {
            if (!command.FirmWareAvailabilityChecker.Check(version.Version))
                return null;
            command.DataType.FilterByVersion(version);
            return command;
        }

        /// <summary>
        /// A null parameter or one unsupported by this version gives null. Otherwise a copy of the
        /// parameter with its own narrowed copy of the data type, so filtering another version
        /// leaves this result as it is. One layout holds one copy of each parameter.
        /// </summary>
        private static XmlParameter FilterParameter(IVersion version, XmlParameter parameter, IDictionary<XmlParameter, XmlParameter> copies)
        {
            if (parameter == null || !parameter.FirmWareAvailabilityChecker.Check(version.Version))
                return null;
            // The lookup happens after the availability check, so an unsupported parameter never
            // enters the memo.
            if (!copies.TryGetValue(parameter, out var copy))
            {
                // Cloned before narrowing, so the source parameter's data type stays whole for
                // later calls with other versions.
                var dataType = (IDataType)parameter.DataType.Clone();
                dataType.FilterByVersion(version);
                copy = parameter.CopyWithDataType(dataType);
                copies.Add(parameter, copy);
            }
            return copy;
        }

        /// <summary>
        /// Returns false and leaves the destination untouched when the source group has no
        /// availability checker or the checker rejects the version, so callers discard that
        /// destination. Otherwise it copies the group's settings, adds filtered parameters and
        /// commands in source order, recurses into the children and returns true.
        /// </summary>
        private static bool FilterByVersionParametersGroup(IVersion version, XmlParameterGroup sourceGroup,
            XmlParameterGroup destinationGroup, IDictionary<XmlParameter, XmlParameter> copies)
        {
            if (sourceGroup.FirmWareAvailabilityChecker == null)
                return false;
            if (!sourceGroup.FirmWareAvailabilityChecker.Check(version.Version))
                return false;
            destinationGroup.Address = sourceGroup.Address;
            destinationGroup.Description = sourceGroup.Description;
            destinationGroup.DisplayMode = sourceGroup.DisplayMode;
            destinationGroup.FirmWareAvailabilityChecker = sourceGroup.FirmWareAvailabilityChecker;
            destinationGroup.Tag = sourceGroup.Tag;
            destinationGroup.InternalParentGroup = sourceGroup.InternalParentGroup;
            destinationGroup.Name = sourceGroup.Name;
            destinationGroup.Length = sourceGroup.Length;
            destinationGroup.IsRefreshing = sourceGroup.IsRefreshing;
            destinationGroup.IsPrivateWriteAccess = sourceGroup.IsPrivateWriteAccess;
            destinationGroup.IsPrivateVisibleOnly = sourceGroup.IsPrivateVisibleOnly;
            destinationGroup.GuiPluginName = sourceGroup.GuiPluginName;
            destinationGroup.TableView = sourceGroup.TableView;
            destinationGroup.SplitColumnsNumber = sourceGroup.SplitColumnsNumber;
            destinationGroup.ColumnWidth = sourceGroup.ColumnWidth;
            destinationGroup.SplitColumnsView = sourceGroup.SplitColumnsView;
            destinationGroup.TagsPath = sourceGroup.TagsPath;
            destinationGroup.RowNumber = sourceGroup.RowNumber;
            destinationGroup.TableId = sourceGroup.TableId;
            destinationGroup.LevelNumber = sourceGroup.LevelNumber;
            destinationGroup.SkipGlobalCommands = sourceGroup.SkipGlobalCommands;            
            destinationGroup.InternalCaches = sourceGroup.InternalCaches;
            // Unsupported parameters are dropped; the rest keep their source order as shared
            // copies.
            foreach (XmlParameter filteredParam in sourceGroup.InternalParameters
                .Select(sourceParameter => FilterParameter(version, sourceParameter, copies))
                .Where(filteredParam => filteredParam != null))
            {
                destinationGroup.InternalParameters.Add(filteredParam);
            }
            foreach (XmlModuleCommand filteredCommand in sourceGroup.InternalCommands
                              .Select(sourceCommand => FilterCommand(version, sourceCommand))
                              .Where(filteredCommand => filteredCommand != null))
            {
                destinationGroup.InternalCommands.Add(filteredCommand);
            }
            // A child that fails the check is dropped along with its whole subtree, because
            // recursion never reaches its descendants; if group A is supported but its child B is
            // not, B's children are absent even when they are supported.
            foreach (XmlParameterGroup childGroup in sourceGroup.InternalChildGroups
                .Select(sourceChildGroup => new { sourceChildGroup, destGroup = new XmlParameterGroup() })
                .Where(e => FilterByVersionParametersGroup(version, e.sourceChildGroup, e.destGroup, copies)
                 ).Select(e => e.destGroup))
            {
                destinationGroup.InternalChildGroups.Add(childGroup);
            }
            return true;
        }
    }
}

/*
 * Reports how a module layout differs between two firmware versions. SetConfiguration stores the
 * layout, and it must be called before Compare. Compare filters the layout once per version,
 * flattens each view's parameters and commands, and fills a fresh result object. Parameters are
 * paired by an identity key and sorted into removed, added and changed lists. Commands are paired
 * by Equals into removed and added lists only.
 */
using System;
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.ConfigurationFirmwareVersionsComparer
{
    public class FirmwareVersionsComparer
    {
        /// <summary>
        /// This is the layout that Compare filters per version. It is null until SetConfiguration
        /// runs and is replaced on each later call.
        /// </summary>
        private IModuleLayout moduleLayout;

        /// <summary>
        /// Set actual configuration for comparison object
        /// </summary>
        public void SetConfiguration(IModuleLayout configuration)
        {
            // A null argument throws before the assignment, so any layout set earlier stays in
            // place.
            moduleLayout = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <summary>
        /// Return information about changes between firmware versions
        /// </summary>
        public FirmwareVersionsCompareResult Compare(IVersion oldVersion, IVersion newVersion)
        {
            if (oldVersion == null)
                throw new ArgumentNullException(nameof(oldVersion));
            if (newVersion == null)
                throw new ArgumentNullException(nameof(newVersion));
            if (moduleLayout == null)
                throw new InvalidOperationException("IModuleConfiguration was not set");

            // Each version gets its own filtered view of the same layout, and the parameters and
            // commands are then flattened from each view's parameter group.
            var filteredOldMemoryMap = moduleLayout.FilterByFirmwareVersion(oldVersion);
            var filteredNewMemoryMap = moduleLayout.FilterByFirmwareVersion(newVersion);

            var oldVersionParameters = filteredOldMemoryMap.ParametersGroup.GetAllParametersFromParameterGroup();
            var newVersionParameters = filteredNewMemoryMap.ParametersGroup.GetAllParametersFromParameterGroup();

            var ret = new FirmwareVersionsCompareResult(oldVersion, newVersion);

            FillParametersChanges(oldVersionParameters, newVersionParameters, ret);

            var oldVersionCommands = filteredOldMemoryMap.ParametersGroup.GetAllCommandsFromParameterGroup();
            var newVersionCommands = filteredNewMemoryMap.ParametersGroup.GetAllCommandsFromParameterGroup();

            FillCommandsChanges(oldVersionCommands, newVersionCommands, ret);

            return ret;

        }



        /// <summary>
        /// Commands are matched by Equals alone, so unlike parameters they have no changed list.
        /// Each side is searched with a linear Find, so the cost grows with the product of the two
        /// list sizes.
        /// </summary>
        private static void FillCommandsChanges(List<IModuleCommand> oldVersionCommands, List<IModuleCommand> newVersionCommands, FirmwareVersionsCompareResult ret)
        {
            foreach (var oldVersionCommand in oldVersionCommands)
            {
                var newVersionCommand = newVersionCommands.Find(x => x.Equals(oldVersionCommand));

                if (newVersionCommand == null)
                    ret.OldCommands.Add(oldVersionCommand);
            }

            foreach (var newVersionCommand in newVersionCommands)
            {
                var oldVersionCommand = oldVersionCommands.Find(x => x.Equals(newVersionCommand));

                if (oldVersionCommand == null)
                    ret.NewCommands.Add(newVersionCommand);
            }
        }

        /// <summary>
        /// A parameter's identity is its TagsPath, Name, Tag, register address, register size and
        /// base data type. If any of these differ between versions, the old parameter is listed as
        /// removed and the new one as added, rather than as changed.
        /// </summary>
        private static void FillParametersChanges(List<IParameter> oldVersionParameters, List<IParameter> newVersionParameters, FirmwareVersionsCompareResult ret)
        {
            foreach (var oldVersionParameter in oldVersionParameters)
            {
                var newVersionParameter = newVersionParameters.Find(x => x.TagsPath == oldVersionParameter.TagsPath
                                                                         && x.Name == oldVersionParameter.Name
                                                                         && x.Tag == oldVersionParameter.Tag
                                                                         && x.Register.Address == oldVersionParameter.Register.Address
                                                                         && x.Register.Size == oldVersionParameter.Register.Size
                                                                         && x.DataType.GetBaseType() == oldVersionParameter.DataType.GetBaseType());

                // Each old parameter is recorded at most once. It counts as removed when nothing
                // matches, or as changed when the matched data type is not equal across the two
                // versions.
                if (newVersionParameter == null)
                    ret.OldParameters.Add(oldVersionParameter);
                else
                {
                    // The new-version instance is stored, so ChangedParameters reflects the layout
                    // as filtered for newVersion.
                    if (!newVersionParameter.DataType.IsEqualByVersion(ret.OldVersion, ret.NewVersion))
                        ret.ChangedParameters.Add(newVersionParameter);
                }
            }

            // This reverse pass only collects additions, because matched pairs were already
            // handled in the first loop.
            foreach (var newVersionParameter in newVersionParameters)
            {
                var oldVersionParameter = oldVersionParameters.Find(x => x.TagsPath == newVersionParameter.TagsPath
                                                                         && x.Name == newVersionParameter.Name
                                                                         && x.Tag == newVersionParameter.Tag
                                                                         && x.Register.Address == newVersionParameter.Register.Address
                                                                         && x.Register.Size == newVersionParameter.Register.Size
                                                                         && x.DataType.GetBaseType() == newVersionParameter.DataType.GetBaseType());

                if (oldVersionParameter == null)
                    ret.NewParameters.Add(newVersionParameter);
            }
        }
    }
}

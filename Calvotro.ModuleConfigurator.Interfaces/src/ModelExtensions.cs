/*
 * Walks trees of parameter groups recursively to collect, test and search their groups, parameters
 * and commands, and formats values as text. Most walks visit a group's own items before descending
 * into each child group in order, so results come out parent first. The tag-path searches treat a
 * group with an empty tag as transparent: it matches without using up a path element.
 * IsEnableTable checks whether a group's children are uniform enough to be shown as rows of one
 * table.
 */
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using System;
using System.Linq;
using System.Text;

namespace Calvotro.ModuleConfigurator.Interfaces
{
    public static class ModelExtensions
    {
        /// <summary>
        /// An array becomes its elements joined by ", ", e.g. int[] {1, 2} gives "1, 2" and an
        /// empty array gives "". Null gives the text "null", and anything else gives its
        /// ToString().
        /// </summary>
        public static string ObjectValueToTextValue(object value)
        {
            if (value is Array)
            {
                StringBuilder stb = new StringBuilder();
                foreach (var item in value as Array)
                    stb.Append(string.Format("{0}, ", item));
                return stb.ToString().TrimEnd(',', ' ');
            }
            else if (value == null)
            {
                return "null";
            }
            return value.ToString();
        }

        /// <summary>
        /// Collects commands depth-first: the group's own commands first, then each child subtree
        /// in order.
        /// </summary>
        public static List<IModuleCommand> GetAllCommandsFromParameterGroup(this IParameterGroup group)
        {
            var commandList = new List<IModuleCommand>();
            FillCommandListFromParametersGroup(group, commandList);
            return commandList;
        }

        private static void FillCommandListFromParametersGroup(IParameterGroup group, List<IModuleCommand> commandList)
        {
            commandList.AddRange(group.Commands);
            foreach (var childGroup in group.ChildGroups)
            {
                FillCommandListFromParametersGroup(childGroup, commandList);
            }
        }

        /// <summary>
        /// The root comes first, then each level's direct children are added before any
        /// grandchildren of the first child. With root R holding A and B, and A holding A1, the
        /// result is R, A, B, A1.
        /// </summary>
        public static List<IParameterGroup> GetAllGroupsFromParameterGroup(IParameterGroup group)
        {
            var groupList = new List<IParameterGroup>()
            {
                group                
            };
            FillParameterGroupsListFromParametersGroup(group, groupList);
            return groupList;
        }

        private static void FillParameterGroupsListFromParametersGroup(IParameterGroup group, List<IParameterGroup> groupList)
        {
            groupList.AddRange(group.ChildGroups);
            foreach (var childGroup in group.ChildGroups)
            {
                FillParameterGroupsListFromParametersGroup(childGroup, groupList);
            }
        }

        /// <summary>
        /// True when any parameter that is not read-only, in this group or any descendant, has a
        /// non-null CurrentValue. Read-only parameters are ignored even when set.
        /// </summary>
        public static bool HasParametersWithSetValue(IParameterGroup group)
        {
            return
                group.Parameters.Where(param => param.Register.AccessMode != ERegisterAccessMode.ReadOnly)
                    .Any(param => param.CurrentValue != null) ||
                group.ChildGroups.Any(HasParametersWithSetValue);
        }

        /// <summary>
        /// Collects parameters depth-first: the group's own parameters first, then each child
        /// subtree in order.
        /// </summary>
        public static List<IParameter> GetAllParametersFromParameterGroup(this IParameterGroup group)
        {
            var parametersList = new List<IParameter>();
            FillParametersListFromParametersGroup(group, parametersList);
            return parametersList;
        }

        private static void FillParametersListFromParametersGroup(IParameterGroup group, List<IParameter> parametersList)
        {
            parametersList.AddRange(group.Parameters);
            foreach (var childGroup in group.ChildGroups)
            {
                FillParametersListFromParametersGroup(childGroup, parametersList);
            }
        }

        /// <summary>
        /// Returns every group whose tag path ends the path, from all branches. It returns null
        /// when this group does not match, and an empty list when it matches but no descendant
        /// completes the path. Only a tagged group can be returned. For path {"A","B"}, a group
        /// tagged "A" moves to index 1, an untagged child stays at 1, and its child tagged "B"
        /// reaches 2 and is returned. An empty path always gives null.
        /// </summary>
        public static List<IParameterGroup> FindParameterGroupsByTagPath(this IParameterGroup group, string[] arPath, int index = 0)
        {
            if (index < arPath.Length && (string.IsNullOrEmpty(group.Tag) || group.Tag == arPath[index]))
            {
                int nextIndex = index;
                if (!string.IsNullOrEmpty(group.Tag))
                {
                    nextIndex++;
                }

                if (nextIndex == arPath.Length)
                {
                    return new List<IParameterGroup> { group };
                }
 
                var result = new List<IParameterGroup>();
                List<IParameterGroup> childGroups = group.ChildGroups.ToList();
                if (childGroups.Count > 0)
                {
                    int innerIndex = 0;
                    // Every child is searched, so matches in several branches are all gathered.
                    do
                    {
                        List<IParameterGroup> foundGroups = FindParameterGroupsByTagPath(childGroups[innerIndex], arPath, nextIndex);
                        // Null means that child subtree did not match at all, and it adds nothing.
                        if (foundGroups != null)
                        {
                            result.AddRange(foundGroups);
                        }

                        ++innerIndex;
                    }
                    while(innerIndex < group.ChildGroups.Count());
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Uses the same matching as the list version, but returns only the first match in child
        /// order and stops searching there. It returns null both when this group does not match and
        /// when no descendant completes the path.
        /// </summary>
        public static IParameterGroup FindParameterGroupByTagPath(IParameterGroup group, string[] arPath, int index)
        {
            if (index < arPath.Length && (string.IsNullOrEmpty(group.Tag) || group.Tag == arPath[index]))
            {
                int nextIndex = index;
                if (!string.IsNullOrEmpty(group.Tag))
                {
                    nextIndex++;
                }

                if (nextIndex == arPath.Length)
                {
                    return group;
                }

                IParameterGroup result = null;
                List<IParameterGroup> childGroups = group.ChildGroups.ToList();
                if (childGroups.Count > 0)
                {
                    result = FindParameterGroupByTagPath(childGroups[0], arPath, nextIndex);
                    int innerIndex = 1;
                    // The loop ends at the first child that yields a group.
                    while (result == null && innerIndex < group.ChildGroups.Count())
                    {
                        result = FindParameterGroupByTagPath(childGroups[innerIndex], arPath, nextIndex);
                        ++innerIndex;
                    }
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Gathers groups, parameters and commands whose TagsPath equals tagsPath exactly, with a
        /// case-sensitive compare, across the whole subtree. Each group comes before its own
        /// parameters, then its commands, then its children.
        /// </summary>
        public static List<object> FindAllObjectsByTag(IParameterGroup group, string tagsPath)
        {
            var objectList = new List<object>();
            FindAllObjectsFromParametersGroupByTag(group, objectList, tagsPath);
            return objectList;
        }

        /// <summary>
        /// Builds the full match list and reports whether it holds at least one object.
        /// </summary>
        public static bool ParameterGroupIsContainsObjectWithTag(this IParameterGroup group, string tagsPath)
        {
            var objectList = new List<object>();
            FindAllObjectsFromParametersGroupByTag(group, objectList, tagsPath);
            return objectList.Count > 0;
        }

        private static void FindAllObjectsFromParametersGroupByTag(IParameterGroup group, List<object> objectList, string tagsPath)
        {
            if (group.TagsPath == tagsPath)
            {
                objectList.Add(group);
            }

            objectList.AddRange(group.Parameters.Where(param => param.TagsPath == tagsPath));
            objectList.AddRange(group.Commands.Where(command => command.TagsPath == tagsPath));

            foreach (var childGroup in group.ChildGroups)
            {
                FindAllObjectsFromParametersGroupByTag(childGroup, objectList, tagsPath);
            }
        }

        /// <summary>
        /// The tag is compared without regard to case via ToUpper, and the address must be equal.
        /// It returns null when nothing matches and throws InvalidOperationException when more than
        /// one parameter matches.
        /// </summary>
        public static IParameter FindParameterByTagAndAddress(this IParameterGroup parameterGroup, string parameterTag, int parameterAddress)
        {
            List<IParameter> parameters = ModelExtensions.GetAllParametersFromParameterGroup(parameterGroup).FindAll(x => x.Tag.ToUpper() == parameterTag.ToUpper() && x.Register.Address == parameterAddress);
            if (parameters.Count > 1)
            {
                throw new InvalidOperationException(string.Format("Найдено {0} параметров с тегом {1} и адресом {2} в текущей конфигурации.", parameters.Count, parameterTag, parameterAddress));
            }

            if (parameters.Count == 1)
            {
                return parameters[0];
            }

            return null;
        }

        /// <summary>
        /// Compares against the text built by GetTagAndAddressStringFromParameter, ignoring case.
        /// It returns null on no match and throws when the match is ambiguous.
        /// </summary>
        public static IParameter FindParameterByTagAndAddress(this IParameterGroup parameterGroup, string parameterTagAndAddressHex)
        {
            List<IParameter> parameters = ModelExtensions.GetAllParametersFromParameterGroup(parameterGroup).FindAll(x => string.Equals(GetTagAndAddressStringFromParameter(x), parameterTagAndAddressHex, StringComparison.InvariantCultureIgnoreCase));
            if (parameters.Count > 1)
            {
                throw new InvalidOperationException(string.Format("Найдено {0} параметров с тегом + адресом {1}.", parameters.Count, parameterTagAndAddressHex));
            }

            return parameters.Count == 1 ? parameters[0] : null;
        }

        /// <summary>
        /// Tag "T" with address 10 gives "0a", padded to "000a", upper-cased to "000A", so the
        /// result is "T000A". Only the address part is upper-cased, and an address longer than four
        /// hex digits is not cut.
        /// </summary>
        public static string GetTagAndAddressStringFromParameter(this IParameter parameter) => parameter.Tag + parameter.Register.Address.ToString("x2").PadLeft(4, '0').ToUpper();

        /// <summary>
        /// True only when all of these hold: GuiPluginName is "table" in any case, the group has no
        /// parameters of its own, it has at least one child, every child has parameters and no
        /// children of its own, and every child matches the first child. A match means the same
        /// parameter count and, for each parameter of the first child, exactly one parameter with
        /// equal Name, Tag, flags, SeparatorGroupName, Description and AdditionalInfo. Register and
        /// value are not compared.
        /// </summary>
        public static bool IsEnableTable(this IParameterGroup parameterGroup)
        {
            if (parameterGroup.GuiPluginName == null || parameterGroup.GuiPluginName.ToLower() != "table")
                return false;

            if (parameterGroup.Parameters.Any())
                return false;

            if (!parameterGroup.ChildGroups.Any())
                return false;

            var sampleGroup = parameterGroup.ChildGroups.First();
            foreach (var childGroup in parameterGroup.ChildGroups)
            {
                if (!childGroup.Parameters.Any())
                    return false;

                if (childGroup.ChildGroups.Any())
                    return false;

                // The first child is only checked for having parameters and no subgroups.
                if (sampleGroup == childGroup)
                    continue;

                if (sampleGroup.Parameters.Count() != childGroup.Parameters.Count())
                    return false;

                // A count other than one means the field is either missing or duplicated in this
                // child, and either case disqualifies the table.
                if (sampleGroup.Parameters.Any(sampleParam =>
                    childGroup.Parameters.Count(x =>
                        x.Name == sampleParam.Name && x.Tag == sampleParam.Tag &&
                        x.IsRefreshing == sampleParam.IsRefreshing &&
                        x.ImmediateWrite == sampleParam.ImmediateWrite &&
                        x.IsPrivateWriteAccess == sampleParam.IsPrivateWriteAccess &&
                        x.SeparatorGroupName == sampleParam.SeparatorGroupName &&
                        x.Description == sampleParam.Description &&
                        x.AdditionalInfo == sampleParam.AdditionalInfo) != 1))
                    return false;
            }

            return true;
        }
    }
}

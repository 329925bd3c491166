/*
 * Names a group of tag paths that are saved together.
 */
using System.Collections.Generic;
using Calvotro.ModuleConfigurator.Interfaces;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlSavingGroupInfo : ISavingGroupInfo
    {
        public XmlSavingGroupInfo(string name, List<string> groupTags = null)
        {
            Name = name;

            // Without a list, TagPaths stays null rather than empty. A given list is kept by
            // reference, so later edits to it show here.
            if (groupTags != null)
            {
                TagPaths = groupTags;
            }
        }

        public string Name { get; }
        public IEnumerable<string> TagPaths { get; }
    }
}

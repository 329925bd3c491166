/*
 * Plain data holder for a comment, a version string and a list of group names, with no checks on
 * any of them.
 */
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class StorageSamplingData
    {
        public string Comment { get; set; }

        public string Version { get; set; }

        public List<string> GroupNames { get; set; }
    }
}

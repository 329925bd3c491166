/*
 * Result of one scan hit: the communication used, the layouts that may fit the found module, and
 * extra text. All three are read-only after construction, and the layout sequence is kept as given
 * rather than copied.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    using System.Collections.Generic;

    using Calvotro.ModuleConfigurator.Interfaces.Communicators;
    using Calvotro.ModuleConfigurator.Interfaces.Configurations;

    public class ScanResult
    {
        public ScanResult(IEnumerable<IModuleLayoutInfo> prospectiveLayouts, string additionalInfo, ICommunicationInfo communicationInfo)
        {
            this.ProspectiveLayouts = prospectiveLayouts;
            this.AdditionalInfo = additionalInfo;
            this.CommunicationInfo = communicationInfo;
        }

        public ICommunicationInfo CommunicationInfo
        {
            get;
        }

        public IEnumerable<IModuleLayoutInfo> ProspectiveLayouts
        {
            get;
        }

        public string AdditionalInfo
        {
            get;
        }
    }
}

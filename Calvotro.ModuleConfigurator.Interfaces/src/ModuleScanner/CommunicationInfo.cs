/*
 * Settable implementation of ICommunicationInfo, used as the communication target in ScanResult.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    using Calvotro.ModuleConfigurator.Interfaces.Configurations;

    public class CommunicationInfo : ICommunicationInfo
    {
        public string CommunicatorName
        {
            get;
            set;
        }

        public string Settings
        {
            get;
            set;
        }
    }
}

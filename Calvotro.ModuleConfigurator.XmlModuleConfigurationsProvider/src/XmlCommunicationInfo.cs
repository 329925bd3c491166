/*
 * Holds a communicator name and its settings string as plain settable properties, without parsing
 * the settings.
 */
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlCommunicationInfo : ICommunicationInfo
    {

        public string CommunicatorName { get; set; }
        public string Settings { get; set; }
    }
}

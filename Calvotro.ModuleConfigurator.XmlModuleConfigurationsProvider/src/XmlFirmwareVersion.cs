/*
 * Holds a titled firmware version. The ushort passed in is widened exactly to double, so Version
 * is always a whole number from 0 to 65535.
 */
using Calvotro.ModuleConfigurator.Interfaces.Configurations;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class XmlFirmwareVersion : IVersion
    {
        public XmlFirmwareVersion(string title, ushort version)
        {
            Title = title;
            Version = version;
        }

        public string Title { get; }
        public double Version { get; }
    }
}

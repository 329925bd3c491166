/*
 * Holds a group name together with an availability checker, both as plain settable properties.
 */
using Calvotro.ModuleConfigurator.Interfaces;

namespace Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider
{
    public class Separator
    {
        public string GroupName { get; set; }
        public IAvailabilityChecker FirmWareAvailabilityChecker { get; set; }
    }
}

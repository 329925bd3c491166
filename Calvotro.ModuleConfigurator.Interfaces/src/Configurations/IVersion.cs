/*
 * Firmware version with a display title and a numeric value.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public interface IVersion
    {
        string Title { get; }

        double Version { get; }
    }
}

/*
 * Decides availability for a numeric firmware version.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public interface IAvailabilityChecker
    {
        bool Check(double version);
    }
}

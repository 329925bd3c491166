/*
 * Delay lengths with fixed values; None is 3, so the default value is Short.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public enum EDelayType
    {
        Short = 0,

        Medium = 1,

        Long = 2,

        None = 3
    }
}

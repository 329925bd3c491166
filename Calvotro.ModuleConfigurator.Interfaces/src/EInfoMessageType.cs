/*
 * Severity levels for informational messages shown to the user.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public enum EInfoMessageType
    {
        Info,
        Warning,
        Error
    }
}

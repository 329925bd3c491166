/*
 * Final outcome of report generation: success, error or cancellation.
 */
namespace Calvotro.ModuleConfigurator.Interfaces
{
    public enum EReportGeneratingState
    {
        Success,
        Error,
        Cancel
    }
}

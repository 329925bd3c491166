/*
 * Lifecycle states of a scan, held in ScanningState.State.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.ModuleScanner
{
    public enum EScanState
    {
        InProcess,
        IsCanceled,
        IsError,
        IsSuccess
    }
}

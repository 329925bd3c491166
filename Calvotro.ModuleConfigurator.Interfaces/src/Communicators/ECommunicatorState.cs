/*
 * Request kinds and lifecycle states used by CommunicatorRequestCallback. Only the two completion
 * states stop its runtime stopwatch.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    public enum ECommunicatorRequestType
    {
        OnRead,
        OnWrite,
        OnWriteCommand
    }

    public enum ECommunicatorRequestState
    {
        InProcess,
        CompletedWithSuccess,
        CompleteWithError,
        Canceled
    }
}

/*
 * One exchange's raw bytes to send, plus a flag marking connection tests.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    public interface ICommunicatorRequest
    {
        byte[] Data { get; }

        bool IsTestRequest { get; }
    }
}

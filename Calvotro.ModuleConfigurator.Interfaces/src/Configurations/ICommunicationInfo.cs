/*
 * Names a communicator and its settings string. ModuleScanner.CommunicationInfo is a settable
 * implementation.
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Configurations
{
    public interface ICommunicationInfo
    {
        string CommunicatorName { get; }

        string Settings { get; }
    }
}

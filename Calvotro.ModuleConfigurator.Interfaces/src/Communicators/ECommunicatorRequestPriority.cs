/*
 * Priorities for BeginRead and BeginWrite; the underlying values rise from Low (0) to High (2).
 */
namespace Calvotro.ModuleConfigurator.Interfaces.Communicators
{
    public enum ECommunicatorRequestPriority
    {
        Low,
        Normal,
        High
    }
}

/*
 * Second-byte operation codes of a Service request; the fake provider stores the SetMode codes as
 * its current mode.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums
{
    internal enum EMC01OperationCode : byte
    {
        ReadVersion = 0x00,
        SetModeI2C1 = 0x20,
        SetModeI2C2 = 0x22,
        SetModeSPI = 0x24,
        ResetMode = 0x28,
        ReadMode = 0x2F,
    }
}

/*
 * First byte of every MC01 frame; an error answer sets bit 7, so Read 0x44 comes back as 0xC4.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums
{
    internal enum EMC01RequestCode : byte
    {
        Service = 0x10,
        TestConnection = 0x40,
        Write = 0x42,
        Read = 0x44,
    }
}

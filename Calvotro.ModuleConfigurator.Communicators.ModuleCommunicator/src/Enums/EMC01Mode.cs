/*
 * Selectable bus modes; MC01Requests.GetSetModeRequest throws for Modbus, which has no set-mode
 * code.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums
{
    public enum EMC01Mode : byte
    {
        I2C1 = 0x00,
        I2C2 = 0x01,
        SPI = 0x02,
        Modbus = 0x03
    }
}

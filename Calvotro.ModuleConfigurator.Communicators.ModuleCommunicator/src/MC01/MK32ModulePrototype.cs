/*
 * Emulated module at bus address 0x32 that starts with bytes 0x3C and 0x3D set to 34 and 15. Its
 * lock byte 0xFF fits a one-byte I2C1 address.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    public class MK32ModulePrototype : ModulePrototype
    {
        public MK32ModulePrototype()
            : base(0x32)
        {
            Memory[0x3C] = 34;
            Memory[0x3D] = 15;
        }
        public override int LogicRuleCommandAddress
        {
            get { return 0xFF02; }
        }

        public override int LogicRuleCommandLockCode
        {
            get { return 0x33; }
        }

        public override int LogicRuleCommandUnLockCode
        {
            get { return 0xCC; }
        }

        public override int LogicRuleAddress
        {
            get { return 0xFF; }
        }
    }
}

/*
 * Emulated module at bus address 0x57 that starts with bytes 0 and 1 set to 1 and 15. Its lock
 * byte 0xFF01 lies beyond the 0 to 255 range of one-byte I2C1 addresses.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    public class IC400ModulePrototype : ModulePrototype
    {
        public IC400ModulePrototype()
            : base(0x57)
        {
            Memory[0] = 1; 
            Memory[1] = 15;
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
            get { return 0xFF01; }
        }
    }
}

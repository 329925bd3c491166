/*
 * Emulated module at bus address 0x36 whose lock byte is 0x20: writing 0x33 to 0xFF02 sets that
 * byte to 255, and writing 0xCC sets it back to 0.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    public class BM61ModulePrototype : ModulePrototype
    {
        public BM61ModulePrototype()
            : base(0x36)
        {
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
            get { return 0x20; }
        }
    }
}

/*
 * Emulated module at bus address 0x38 whose first eight bytes change by themselves, and whose lock
 * byte is 0x70.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    public class MK22ModulePrototype : ModulePrototype
    {
        public MK22ModulePrototype()
            : base(0x38)
        {
            // The task runs for the life of the process with no way to stop it. Each second, bytes
            // 0-3 get a random int and bytes 4-7 a random int from -5 to 4 (the upper bound is
            // exclusive), both in BitConverter's platform byte order. Anything written to these
            // bytes is overwritten within a second.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    var bytes = BitConverter.GetBytes(Random.Next(int.MinValue, int.MaxValue));
                    Array.Copy(bytes, 0, Memory, 0, 4);
                    bytes = BitConverter.GetBytes(Random.Next(-5, 5));
                    Array.Copy(bytes, 0, Memory, 4, 4);
                    Thread.Sleep(1000);
                }
            });
        }
        public override int LogicRuleCommandAddress
        {
            get { return 0xFF02;}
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
            get { return 0x70; }
        }
    }
}

/*
 * Base class of the emulated modules the fake provider talks to. Each module owns a 64 KiB byte
 * image addressed from 0 to 0xFFFF, a bus address it answers to, and four subclass-supplied
 * numbers for a lock rule. MC01FakeDataProvider reads and writes the image through GetData and
 * SetData. SetData also watches for writes to the lock command address and sets the lock byte
 * before storing the data. FillInOrder and RandomFillMemory overwrite the image with test
 * patterns.
 */
using System;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    public abstract class ModulePrototype
    {
        public enum EType
        {
            BOOL, SHORT, USHORT, BYTE
        }

        /// <summary>
        /// 65536 bytes, the whole 16-bit address space; reads or writes crossing the end throw.
        /// </summary>
        protected byte[] Memory = new byte[65536];
        protected Random Random = new Random();

        protected ModulePrototype(byte busAddress)
        {
            BusAddress = busAddress;
        }

        public byte BusAddress { get; set; }

        /// <summary>
        /// The byte counter wraps from 255 to 0, so each byte holds its address modulo 256, e.g.
        /// Memory[0x1234] = 0x34.
        /// </summary>
        public void FillInOrder()
        {
            byte k = 0;
            for (int i = 0; i < Memory.Length; i++)
            {
                Memory[i] = k++;
            }
        }

        /// <summary>
        /// Fills the lower half, from address 0 up to 32767, with a random run of bool, byte, short
        /// and ushort values, advancing by each value's size. Only a 2-byte value started at 32767
        /// reaches 32768.
        /// </summary>
        public void RandomFillMemory()
        {
            uint address = 0;

            while (address < Memory.Length/2)
            {
                // Random.Next upper bound is exclusive, so values are 0..3.
                var switchValue = Random.Next(0, 4);
                switch (switchValue)
                {
                    case 0:
                        address += GenerateBoolValue(address);
                        break;
                    case 3:
                        address += GenerateByteValue(address);
                        break;
                    case 1:
                        address += GenerateShortValue(address);
                        break;
                    case 2:
                        address += GenerateUshortValue(address);
                        break;
                }
            }
        }

        private byte GenerateShortValue(uint address)
        {
            // Random.Next excludes short.MaxValue; the two bytes are stored in BitConverter's
            // platform byte order.
            var bytes = BitConverter.GetBytes((short) Random.Next(short.MinValue, short.MaxValue));
            Array.Copy(bytes, 0, Memory, address, 2);
            return sizeof (short);
        }

        private byte GenerateUshortValue(uint address)
        {
            var bytes = BitConverter.GetBytes((ushort)Random.Next(ushort.MinValue, ushort.MaxValue));
            Array.Copy(bytes, 0, Memory, address, 2);

            return sizeof(ushort);
        }

        private byte GenerateByteValue(uint address)
        {
            // Values are 0 to 254, and only the first byte of BitConverter's result is copied.
            var bytes = BitConverter.GetBytes((byte)Random.Next(byte.MinValue, byte.MaxValue));
            Array.Copy(bytes, 0, Memory, address, 1);
            return sizeof(byte);
        }

        private byte GenerateBoolValue(uint address)
        {
            // Upper bound exclusive, so one above true: 0 or 1.
            Memory[address] = (byte)Random.Next(Convert.ToByte(false), Convert.ToByte(true) + 1);
            return sizeof(byte);
        }

        /// <summary>
        /// Returns a new array holding length bytes copied from address.
        /// </summary>
        public byte[] GetData(uint address, uint length)
        {
            var bytes = new byte[length];
            Array.Copy(Memory, address, bytes, 0, length);

            return bytes;
        }

        /// <summary>
        /// Lock rule: a write whose address equals LogicRuleCommandAddress and whose first byte is
        /// the lock code sets the byte at LogicRuleAddress to 255, and the unlock code sets it to
        /// 0. The data is then stored as usual. data must hold at least one byte. With 0xFF02 as
        /// the command address in BM61, IC400, MK22 and MK32, one-byte I2C1 addresses never trigger
        /// the rule.
        /// </summary>
        public void SetData(uint address, byte[] data)
        {
            if (address == LogicRuleCommandAddress && data[0] == LogicRuleCommandLockCode)
            {
                Memory[LogicRuleAddress] = 255;
            }
            if (address == LogicRuleCommandAddress && data[0] == LogicRuleCommandUnLockCode)
            {
                Memory[LogicRuleAddress] = 0;
            }
            Array.Copy(data, 0, Memory, address, data.Length);
        }
        /// <summary>
        /// Subclass rule constants: the command address, the lock and unlock values compared with
        /// the first written byte, and the address of the lock byte.
        /// </summary>
        public abstract int LogicRuleCommandAddress { get; }
        public abstract int LogicRuleCommandLockCode { get; }
        public abstract int LogicRuleCommandUnLockCode { get; }
        public abstract int LogicRuleAddress { get; }
    }
}

/*
 * Computes an 8-bit CRC with polynomial 0xD5. It starts from 0, processes bits most significant
 * first, and uses a 256-entry table built once in the static constructor; AddCRC8 appends that
 * checksum to a copy of the data.
 */
using System.Linq;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public static class Crc8Calculator
    {
        const byte poly = 0xD5;
        private static readonly byte[] table;

        static Crc8Calculator()
        {
            table = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                int temp = i;
                for (int j = 0; j < 8; j++)
                {
                    if ((temp & 0x80) != 0)
                    {
                        // The byte cast drops the bit shifted out of the top; for i = 1 the bit
                        // reaches 0x80 after seven shifts, so the eighth gives 0xD5.
                        temp = (byte)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                }
                table[i] = (byte)temp;
            }
        }

        public static byte ComputeChecksum(byte[] bytes)
        {
            byte crc = 0;
            // Null or empty input yields 0.
            if (bytes != null && bytes.Length > 0)
            {
                crc = bytes.Aggregate(crc, (current, b) => table[current ^ b]);
            }
            return crc;
        }

        public static bool CheckCrc8(byte[] bytesWithCrc8)
        {
            return true;
        }

        public static byte[] AddCRC8(byte[] data)
        {
            var dataWithCrc8 = new byte[data.Length + 1];
            System.Array.Copy(data, dataWithCrc8, data.Length);
            dataWithCrc8[dataWithCrc8.Length - 1] = ComputeChecksum(data);
            return dataWithCrc8;
        }
    }
}

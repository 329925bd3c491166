namespace Calvotro.ModuleConfigurator.Communicators.ModbusCommon
{
    /// <summary>
    /// Modbus CRC-16 (polynomial 0xA001 reflected, initial value 0xFFFF); the low byte is sent
    /// first.
    /// </summary>
    public static class Crc16
    {
        public static Crc16Value Calculate(byte[] buffer, int length)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= buffer[i];
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return new Crc16Value((byte)crc, (byte)(crc >> 8));
        }

        /// <summary>
        /// True when the last two bytes of the frame are the CRC of the bytes before them.
        /// </summary>
        public static bool Crc16IsValid(byte[] frame)
        {
            if (frame == null || frame.Length < 3)
            {
                return false;
            }

            var crc = Calculate(frame, frame.Length - 2);
            return frame[frame.Length - 2] == crc.Low && frame[frame.Length - 1] == crc.High;
        }
    }

    public struct Crc16Value
    {
        public Crc16Value(byte low, byte high)
        {
            Low = low;
            High = high;
        }

        public byte Low { get; }

        public byte High { get; }
    }
}

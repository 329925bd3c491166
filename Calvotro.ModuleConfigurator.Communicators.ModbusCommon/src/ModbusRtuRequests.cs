namespace Calvotro.ModuleConfigurator.Communicators.ModbusCommon
{
    using System;

    /// <summary>
    /// Modbus RTU frames. Addresses count bytes of the module memory, quantities count 16-bit
    /// registers; a reply sends each register high byte first, a write carries the bytes as they
    /// stand in memory.
    /// </summary>
    public static class ModbusRtuRequests
    {
        private const int ErrorResponseSize = 5;

        public static ModbusRtuRequest GetTestConnectionRequest(byte moduleAddress)
        {
            var buffer = new byte[8];
            buffer[0] = moduleAddress;
            buffer[1] = 0x08;
            SetCrc(buffer);

            // The module echoes the request.
            return new ModbusRtuRequest(buffer, 8, ErrorResponseSize, true);
        }

        public static ModbusRtuRequest GetReadRequest(byte moduleAddress, int address, int byteSize)
        {
            var registers = (byteSize + 1) / 2;
            var buffer = new byte[8];
            buffer[0] = moduleAddress;
            buffer[1] = 0x03;
            SetWord(buffer, 2, address);
            SetWord(buffer, 4, registers);
            SetCrc(buffer);

            return new ModbusRtuRequest(buffer, 5 + registers * 2, ErrorResponseSize);
        }

        /// <summary>
        /// A command is one register written with FC06; other data goes with FC10. Empty data
        /// gives null.
        /// </summary>
        public static ModbusRtuRequest GetWriteRequest(byte moduleAddress, int address, byte[] data, bool isCommand)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }

            if (isCommand)
            {
                var command = new byte[8];
                command[0] = moduleAddress;
                command[1] = 0x06;
                SetWord(command, 2, address);
                command[4] = data.Length == 1 ? (byte)0x00 : data[1];
                command[5] = data[0];
                SetCrc(command);

                return new ModbusRtuRequest(command, 8, ErrorResponseSize);
            }

            var buffer = new byte[data.Length + 9];
            buffer[0] = moduleAddress;
            buffer[1] = 0x10;
            SetWord(buffer, 2, address);
            SetWord(buffer, 4, (data.Length + 1) / 2);
            buffer[6] = (byte)data.Length;
            Array.Copy(data, 0, buffer, 7, data.Length);
            SetCrc(buffer);

            return new ModbusRtuRequest(buffer, 8, ErrorResponseSize, false, true);
        }

        /// <summary>
        /// Report server ID (FC11): identifier, run indicator and firmware version.
        /// </summary>
        public static ModbusRtuRequest GetIdentityInfoRequest(byte moduleAddress)
        {
            var buffer = new byte[4];
            buffer[0] = moduleAddress;
            buffer[1] = 0x11;
            SetCrc(buffer);

            return new ModbusRtuRequest(buffer, 13, ErrorResponseSize);
        }

        private static void SetWord(byte[] buffer, int index, int value)
        {
            buffer[index] = (byte)(value >> 8);
            buffer[index + 1] = (byte)value;
        }

        private static void SetCrc(byte[] buffer)
        {
            var crc = Crc16.Calculate(buffer, buffer.Length - 2);
            buffer[buffer.Length - 2] = crc.Low;
            buffer[buffer.Length - 1] = crc.High;
        }
    }
}

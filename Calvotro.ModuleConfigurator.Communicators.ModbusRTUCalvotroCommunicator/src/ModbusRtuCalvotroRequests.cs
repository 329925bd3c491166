/*
 * Builds raw Modbus RTU frames for read registers (0x03), single write (0x06), multiple write
 * (0x10), identity (0x11) and diagnostics (0x08). Each frame begins with the module address and
 * function code, sends 16-bit fields high byte first, and ends with a CRC16 over the bytes before
 * it, stored low byte first. Each factory also sets the reply sizes the port controller waits for.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator
{
    using System;
    using System.Collections.Generic;
    using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
    using Calvotro.ModuleConfigurator.Communicators.ModbusCommon;

    public static class ModbusRtuCalvotroRequests
    {
        public static ModbusRtuCalvotroRequest GetWriteRequest(byte moduleAddress, int address, byte[] writeData, bool isCommandRequest)
        {
            // Null or empty data gives a null request rather than a frame.
            if (writeData == null || writeData.Length == 0)
            {
                return null;
            }

            // Command writes use 0x06 with at most two data bytes; other writes use 0x10 and are
            // flagged as multi-writes. Both expect an 8-byte reply or a 5-byte exception reply.
            return isCommandRequest
                ? new ModbusRtuCalvotroRequest(GetSingleWriteCommandBytes(moduleAddress, address, writeData), 8, 5, false)
                : new ModbusRtuCalvotroRequest(GetMultipleWriteCommandBytes(moduleAddress, address, writeData), 8, 5, false, true);
        }

        public static ModbusRtuCalvotroRequest GetReadRequest(byte moduleAddress, int registerAddress, int byteLength)
        {
            // Rounds the byte count up to whole registers: 3 bytes become 4, so the expected reply
            // is 5 + 4 = 9 bytes. The frame itself still carries byteLength unrounded.
            var length = (byteLength % 2 > 0 ? (byteLength / 2) + 1 : (byteLength / 2)) * 2;
            return new ModbusRtuCalvotroRequest(
                GetReadCommandBytes(moduleAddress, registerAddress, byteLength),
                5 + length,
                5,
                false);
        }

        public static ModbusRtuCalvotroRequest GetIdentityInfoRequest(byte address)
        {
            var requestBuffer = new byte[4];
            requestBuffer[0] = address;
            requestBuffer[1] = 0x11;
            var crc = Crc16.Calculate(requestBuffer, 2);
            requestBuffer[2] = crc.Low;
            requestBuffer[3] = crc.High;

            return new ModbusRtuCalvotroRequest(requestBuffer, 13, 5, false);
        }

        public static ModbusRtuCalvotroRequest GetTestConnectionRequest(byte moduleAddress)
        {
            var testConnectionBuffer = new byte[8];
            testConnectionBuffer[0] = moduleAddress;
            testConnectionBuffer[1] = 0x08;
            var crc = Crc16.Calculate(testConnectionBuffer, 6);
            testConnectionBuffer[6] = crc.Low;
            testConnectionBuffer[7] = crc.High;

            return new ModbusRtuCalvotroRequest(testConnectionBuffer, 8, 5, true);
        }

        private static byte[] GetMultipleWriteCommandBytes(byte moduleAddress, int startingRegisterAddress, byte[] writeRegisters)
        {
            var buffer = new byte[writeRegisters.Length + 9];
            buffer[0] = moduleAddress;
            buffer[1] = 0x10;

            // On a little-endian machine index 1 is the high byte, and only the low 16 bits are
            // sent. Example: 0x0102 is sent as 0x01 then 0x02.
            var helpBuffer = BitConverter.GetBytes(startingRegisterAddress);
            buffer[2] = helpBuffer[1];
            buffer[3] = helpBuffer[0];

            var index = 4;
            // Both the quantity field and the byte-count byte hold the data length in bytes.
            helpBuffer = BitConverter.GetBytes(writeRegisters.Length);
            buffer[index] = helpBuffer[1];
            buffer[index + 1] = helpBuffer[0];
            index += 2;

            buffer[index] = (byte)writeRegisters.Length;
            index++;

            Array.ConstrainedCopy(writeRegisters, 0, buffer, index, writeRegisters.Length);

            var crc = Crc16.Calculate(buffer, buffer.Length - 2);
            buffer[buffer.Length - 2] = crc.Low;
            buffer[buffer.Length - 1] = crc.High;

            return buffer;
        }

        private static byte[] GetSingleWriteCommandBytes(byte moduleAddress, int startingRegisterAddress, IList<byte> writeRegisters)
        {
            var buffer = new byte[8];
            buffer[0] = moduleAddress;
            buffer[1] = 0x06;

            var helpBuffer = BitConverter.GetBytes(startingRegisterAddress);
            buffer[2] = helpBuffer[1];
            buffer[3] = helpBuffer[0];

            // The first data byte is the low byte of the value: { 0x34, 0x12 } is sent as 0x12
            // 0x34, and a single byte gets a zero high byte.
            buffer[4] = writeRegisters.Count == 1 ? (byte)0x00 : writeRegisters[1];
            buffer[5] = writeRegisters[0];

            var crc = Crc16.Calculate(buffer, 6);
            buffer[6] = crc.Low;
            buffer[7] = crc.High;

            return buffer;
        }

        private static byte[] GetReadCommandBytes(byte moduleAddress, int registerAddress, int registersLength)
        {
            var buffer = new byte[8];
            buffer[0] = moduleAddress;
            buffer[1] = 0x03;
            buffer[2] = BitConverter.GetBytes(registerAddress)[1];
            buffer[3] = BitConverter.GetBytes(registerAddress)[0];
            buffer[4] = BitConverter.GetBytes(registersLength)[1];
            buffer[5] = BitConverter.GetBytes(registersLength)[0];

            var crc = Crc16.Calculate(buffer, 6);
            buffer[6] = crc.Low;
            buffer[7] = crc.High;

            return buffer;
        }
    }
}

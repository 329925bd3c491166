/*
 * Builds MC01 request frames: the request code, then an operation code or bus address, any address
 * and length bytes, and a CRC appended by Crc8Calculator.AddCRC8. Each result carries the sizes
 * expected for a success answer and for an error answer. Read and write frames change shape with
 * the bus mode: I2C1 sends one address byte, and every other mode sends two, high byte first on a
 * little-endian platform.
 */
using System;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;


namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public static class MC01Requests
    {
        public static MC01Request GetResetModeRequest()
        {
            var request = new byte[2];
            request[0] = (byte)EMC01RequestCode.Service;
            request[1] = (byte)EMC01OperationCode.ResetMode;
            request = Crc8Calculator.AddCRC8(request);
            return new MC01Request(request, 4, 4);
        }

        /// <summary>
        /// Modbus has no set-mode code and throws ArgumentOutOfRangeException, as does any value
        /// outside the enum.
        /// </summary>
        public static MC01Request GetSetModeRequest(EMC01Mode mode)
        {
            var request = new byte[2];
            request[0] = (byte)EMC01RequestCode.Service;
            switch (mode)
            {
                case EMC01Mode.I2C1:
                    request[1] = (byte)EMC01OperationCode.SetModeI2C1;
                    break;
                case EMC01Mode.I2C2:
                    request[1] = (byte)EMC01OperationCode.SetModeI2C2;
                    break;
                case EMC01Mode.SPI:
                    request[1] = (byte)EMC01OperationCode.SetModeSPI;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }

            request = Crc8Calculator.AddCRC8(request);
            return new MC01Request(request, 4, 4);
        }

        /// <summary>
        /// In the fake provider's answer, the third byte is 1, 2 or 3 for I2C1, I2C2 or SPI and 0
        /// with no mode set; these are not EMC01Mode values.
        /// </summary>
        public static MC01Request GetReadModeRequest()
        {
            var request = new byte[2];
            request[0] = (byte)EMC01RequestCode.Service;
            request[1] = (byte)EMC01OperationCode.ReadMode;
            request = Crc8Calculator.AddCRC8(request);
            return new MC01Request(request, 4, 4);
        }

        /// <summary>
        /// Expects one more byte on success than the other service requests, for the two version
        /// bytes the fake provider returns.
        /// </summary>
        public static MC01Request GetVersionRequest()
        {
            var request = new byte[2];
            request[0] = (byte)EMC01RequestCode.Service;
            request[1] = (byte)EMC01OperationCode.ReadVersion;
            request = Crc8Calculator.AddCRC8(request);
            return new MC01Request(request, 5, 4);
        }

        /// <summary>
        /// This is the one builder that sets isTestRequest. The frame carries the bus address the
        /// module must match before it answers.
        /// </summary>
        public static MC01Request GetTestConnectionRequest(byte busAddress)
        {
            var request = new byte[2];
            request[0] = (byte)EMC01RequestCode.TestConnection;
            request[1] = busAddress;
            request = Crc8Calculator.AddCRC8(request);
            return new MC01Request(request, 3, 4, true);
        }

        /// <summary>
        /// Example on a little-endian platform: I2C2, module 0x38, address 0x1234, 4 bytes gives
        /// 0x44, 0x38, 0x12, 0x34, 4, then the CRC. In I2C1 the high byte is dropped, so 0x1234
        /// reads address 0x34.
        /// </summary>
        public static MC01Request GetReadRequest(byte busAddress, ushort address, byte readByteLength, EMC01Mode protocol)
        {
            byte? addressSecondByte = null;
            byte addressFirstByte;
            byte[] addressBytes = BitConverter.GetBytes(address);
            if (protocol == EMC01Mode.I2C1)
            {

                addressFirstByte = addressBytes[0];
            }
            else
            {
                addressSecondByte = addressBytes[1];
                addressFirstByte = addressBytes[0];
            }

            // addressSecondByte stays null only in I2C1, which selects the four-byte header.
            int length = addressSecondByte == null ? 4 : 5;
            var request = new byte[length];
            request[0] = (byte)EMC01RequestCode.Read;
            request[1] = busAddress;
            if (addressSecondByte == null)
            {
                request[2] = addressFirstByte;
                request[3] = readByteLength;
            }
            else
            {
                request[2] = (byte)addressSecondByte;
                request[3] = addressFirstByte;
                request[4] = readByteLength;
            }

            request = Crc8Calculator.AddCRC8(request);
            int responseLength = protocol == EMC01Mode.I2C1 ? 5 : 6;
            // A successful answer echoes the header and inserts readByteLength data bytes before
            // the CRC, so its size is the request size plus the data.
            return new MC01Request(request, request.Length + readByteLength, responseLength);
        }

        /// <summary>
        /// The length byte is writeData.Length cast to byte; the fake provider accepts only 1 to
        /// 64.
        /// </summary>
        public static MC01Request GetWriteRequest(byte busAddress, ushort address, byte[] writeData, EMC01Mode protocol)
        {
            byte? addressSecondByte = null;
            byte addressFirstByte;
            byte[] addressBytes = BitConverter.GetBytes(address);
            if (protocol == EMC01Mode.I2C1)
            {
                addressFirstByte = addressBytes[0];
            }
            else
            {
                addressSecondByte = addressBytes[1];
                addressFirstByte = addressBytes[0];
            }

            // Example: two data bytes in I2C1 give 4 + 2 = 6 bytes before the CRC.
            int length = protocol == EMC01Mode.I2C1 ? 4 + writeData.Length : 5 + writeData.Length;
            var request = new byte[length];
            request[0] = (byte)EMC01RequestCode.Write;
            request[1] = busAddress;
            if (addressSecondByte == null)
            {
                request[2] = addressFirstByte;
                request[3] = (byte)writeData.Length;
                Array.Copy(writeData, 0, request, 4, writeData.Length);
            }
            else
            {
                request[2] = (byte)addressSecondByte;
                request[3] = addressFirstByte;
                request[4] = (byte)writeData.Length;
                Array.Copy(writeData, 0, request, 5, writeData.Length);
            }

            request = Crc8Calculator.AddCRC8(request);
            // The answer echoes the header and adds a status and a zero byte in place of the data,
            // so its size depends only on the mode.
            int responseLength = protocol == EMC01Mode.I2C1 ? 7 : 8;
            return new MC01Request(request, responseLength, responseLength);
        }
    }
}

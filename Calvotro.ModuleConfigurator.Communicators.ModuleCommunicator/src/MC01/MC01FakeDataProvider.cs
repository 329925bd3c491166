/*
 * Emulates an MC01 adapter in memory so the configurator can run without hardware. ExecuteCommand
 * is the entry point for commands: it gates on IsConnected and IsEnabled, validates the frame,
 * dispatches on the first byte to a handler, and appends a CRC to whatever the handler returns.
 * The bus mode chosen by a Service command is kept in currentMode and decides how read and write
 * frames are parsed. Reads and writes reach ConnectedModule's memory through GetData and SetData.
 * Error answers are two bytes: the request code with bit 7 set, then an EMC01AnswerErrorCode.
 */
using System;
using System.IO.Ports;
using System.Threading;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.MC01
{
    /// <summary>
    /// Реализация работы протокола MC01.
    /// </summary>
    public class MC01FakeDataProvider : ICommunicatorDataProvider
    {
        /// <summary>
        /// Upper bound for a read or write length byte; 0 and anything above 64 get a Length error.
        /// </summary>
        private const int MaxLengthReadWriteData = 64;

        /// <summary>
        /// Holds a boxed EMC01OperationCode (SetModeI2C1, SetModeI2C2 or SetModeSPI), or null when
        /// no mode is set, which makes reads and writes answer UnknownMode. Only Service commands
        /// change it; Close and InitOrReconnect leave it as it is.
        /// </summary>
        private object currentMode;

        /// <summary>
        /// Without a module, every read, write and test-connection request answers
        /// NoModuleAcknowledge.
        /// </summary>
        public MC01FakeDataProvider()
        {
            ConnectedModule = null;
            IsEnabled = true;
        }

        /// <summary>
        /// Read, write and test requests are answered only when their bus address byte equals
        /// connectedModule.BusAddress.
        /// </summary>
        public MC01FakeDataProvider(ModulePrototype connectedModule)
        {
            ConnectedModule = connectedModule;
            IsEnabled = true;
        }

        /// <summary>
        /// When false, a connected provider answers every command with an empty array that gets no
        /// CRC, after the usual delay.
        /// </summary>
        public bool IsEnabled { get; set; }

        public ModulePrototype ConnectedModule { get; set; }

        /// <summary>
        /// A new empty array on each get, returned for frames shorter than three bytes;
        /// ExecuteCommand still passes it through AddCRC8.
        /// </summary>
        private byte[] EmptyCommandResponse
        {
            get { return new byte[0]; }
        }

        /// <summary>
        /// Version bytes 0 and 1, which become the last two bytes of the ReadVersion answer before
        /// the CRC.
        /// </summary>
        private byte[] MCVersion
        {
            get { return new byte[] { 0, 1 }; }
        }


        /// <summary>
        /// Returns null until InitOrReconnect has been called, and again after Close. The 50 ms
        /// pause applies to every connected call, including calls made while disabled.
        /// </summary>
        public byte[] ExecuteCommand(ICommunicatorRequest requestCommand)
        {
            if (IsConnected == false) return null;
            Thread.Sleep(50);
            if (IsEnabled == false) return new byte[0];
            byte[] result = null;
            // A short frame or a wrong CRC is answered as such; only a whole frame is executed, and
            // an unknown request code gets a CommandCode error.
            if (requestCommand.Data.Length < 3)
            {
                result = EmptyCommandResponse;
            }
            else if (Crc8Calculator.CheckCrc8(requestCommand.Data) == false)
            {
                result = GenerateErrorResponse(requestCommand.Data, EMC01AnswerErrorCode.Crc);
            }
            else switch (requestCommand.Data[0])
            {
                case (byte)EMC01RequestCode.Service:
                    result = GetServiceCommandResponse(requestCommand.Data);
                    break;
                case (byte)EMC01RequestCode.TestConnection:
                    result = GetTestConnectionCommandResponse(requestCommand.Data);
                    break;
                case (byte)EMC01RequestCode.Write:
                    result = GetWriteCommandResponse(requestCommand.Data);
                    break;
                case (byte)EMC01RequestCode.Read:
                    result = GetReadCommandResponse(requestCommand.Data);
                    break;
                default:
                    result = GenerateErrorResponse(requestCommand.Data, EMC01AnswerErrorCode.CommandCode);
                    break;
            }
            // Every handler result, error answers included, gets its CRC here, so handlers build
            // frames without one.
            return Crc8Calculator.AddCRC8(result);
        }

        public string PortName { get; set; }

        /// <summary>
        /// Only sets IsConnected; no port is opened.
        /// </summary>
        public void InitOrReconnect()
        {
            IsConnected = true;
        }

        public bool IsConnected { get; private set; }

        public void Close()
        {
            IsConnected = false;
        }

        public void Dispose()
        {

        }

        public string Name {
            get { return "MC01FakeDataProvider"; }
        }

        /// <summary>
        /// Lists the machine's real serial ports through System.IO.Ports, though commands here
        /// never touch a port.
        /// </summary>
        public string[] GetConnectionNames()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Emulates a memory write to the connected module and answers with the echoed header, the
        /// Ok status and a zero byte.
        /// </summary>
        private byte[] GetWriteCommandResponse(byte[] request)
        {
            // Byte 1 of a write frame is the bus address; the layout after it depends on
            // currentMode.
            var moduleAddress = request[1];
            if (ConnectedModule == null || ConnectedModule.BusAddress != moduleAddress)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.NoModuleAcknowledge);
            }
            if (currentMode == null)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.UnknownMode);
            }

            byte[] writeAddress, writeBytes;
            byte writeDataLength;
            //Параметры команды такие при работе в I2C1 режиме.
            if ((EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C1)
            {
                // I2C1 frame: code, bus address, one address byte, length, data, then the CRC.
                writeAddress = new[] { request[2] };
                // Длина задается только тут.
                writeDataLength = request[3];
                writeBytes = new byte[writeDataLength];
                // Copies no more than the frame holds; a declared length longer than the frame is
                // answered by the Length checks below.
                Array.Copy(request, 4, writeBytes, 0, Math.Min(writeDataLength, request.Length - 4));
            }
            else
            {
                // I2C2 and SPI frames carry the address high byte first. Reversing the bytes lets
                // BitConverter.ToUInt16 rebuild the value on a little-endian platform, e.g. bytes
                // 0x12, 0x34 give 0x1234.
                writeAddress = new[] { request[3], request[2] };
                // Длина задается только тут.
                writeDataLength = request[4];
                writeBytes = new byte[writeDataLength];
                Array.Copy(request, 5, writeBytes, 0, Math.Min(writeDataLength, request.Length - 5));
            }
            // The declared length must be 1 to 64; this check runs before the frame-size checks.
            if (writeDataLength > MaxLengthReadWriteData || writeDataLength < 1)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            //Если длина массива с данными отличается от длины объявленной.
            if ((EMC01OperationCode) currentMode == EMC01OperationCode.SetModeI2C1 && request.Length - writeDataLength != 5)
            {
                // Example: an I2C1 write of 2 bytes is 4 header bytes, 2 data bytes and 1 CRC
                // byte, 7 in all, and 7 - 2 = 5.
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            // Two-byte-address frames carry one more header byte, so for I2C2 and SPI the
            // difference must be 6.
            if (((EMC01OperationCode)currentMode == EMC01OperationCode.SetModeSPI
                 || (EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C2) && request.Length - writeDataLength != 6)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            // The store goes through SetData so that lock-rule writes take effect; in I2C1 the
            // single address byte is the whole address.
            ConnectedModule.SetData(writeAddress.Length == 1 ? writeAddress[0] : BitConverter.ToUInt16(writeAddress, 0), writeBytes);

            // The answer echoes code, bus address, the address bytes as sent and the length, then
            // Ok and a zero byte; the written data does not come back.
            if (writeAddress.Length == 1)
            {
                return new byte[] { (byte)EMC01RequestCode.Write, moduleAddress, writeAddress[0], writeDataLength, (byte)EMC01AnswerErrorCode.Ok, 0 };
            }
            return new byte[] { (byte)EMC01RequestCode.Write, moduleAddress, request[2], request[3], writeDataLength, (byte)EMC01AnswerErrorCode.Ok, 0 };
        }

        private byte[] GetReadCommandResponse(byte[] request)
        {
            var moduleAddress = request[1];
            byte readDataLength = 0;
            if (ConnectedModule == null || ConnectedModule.BusAddress != moduleAddress)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.NoModuleAcknowledge);
            }
            if (currentMode == null)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.UnknownMode);
            }

            byte[] address = null;
            //Параметры команды такие при работе в I2C1 режиме.
            if ((EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C1)
            {
                address = new[] { request[2] };
                readDataLength = request[3];
            }
            else
            {
                // Kept in frame order, high byte first; the GetData call below swaps them back for
                // BitConverter.
                address = new[] { request[2], request[3]};
                readDataLength = request[4];
            }
            // Example: a length byte of 65, or of 0, gets a Length error.
            if (readDataLength > MaxLengthReadWriteData || readDataLength < 1)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            //Если длина массива с данными отличается от длины объявленной.
            if ((EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C1 && request.Length != 5)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            // Read frames carry no data: 4 header bytes plus the CRC in I2C1, and 5 plus the CRC
            // in I2C2 and SPI.
            if (((EMC01OperationCode)currentMode == EMC01OperationCode.SetModeSPI
                 || (EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C2) && request.Length != 6)
            {
                return GenerateErrorResponse(request, EMC01AnswerErrorCode.Length);
            }

            // Size is code, bus address, address bytes and length, plus the data. Example: an I2C2
            // read of 4 bytes gives 1 + 1 + 2 + 1 + 4 = 9 bytes before the CRC.
            var result = new byte[readDataLength + address.Length + 3];
            // A read that runs past 0xFFFF throws out of ExecuteCommand rather than producing an
            // error answer.
            var moduleData = ConnectedModule.GetData(address.Length == 1 ? address[0] : BitConverter.ToUInt16(new[] { address[1], address[0] }, 0), readDataLength);

            result[0] = (byte)EMC01RequestCode.Read;
            result[1] = moduleAddress;
            // address.Length is 1 or 2, so exactly one case fills the header before the copied
            // data.
            switch (address.Length)
            {
                case 1:
                    result[2] = address[0];
                    result[3] = readDataLength;
                    Array.Copy(moduleData, 0, result, 4, moduleData.Length);
                    break;
                case 2:
                    result[2] = address[0];
                    result[3] = address[1];
                    result[4] = readDataLength;
                    Array.Copy(moduleData, 0, result, 5, moduleData.Length);
                    break;
            }
            return result;
        }

        /// <summary>
        /// The success answer is the request code and the module's bus address, with no status
        /// byte.
        /// </summary>
        private byte[] GetTestConnectionCommandResponse(byte[] request)
        {
            if (ConnectedModule == null) return GenerateErrorResponse(request, EMC01AnswerErrorCode.NoModuleAcknowledge);
            if (request[1] == ConnectedModule.BusAddress)
            {
                return new[] { (byte)EMC01RequestCode.TestConnection, ConnectedModule.BusAddress };
            }
            return GenerateErrorResponse(request, EMC01AnswerErrorCode.NoModuleAcknowledge);
        }

        /// <summary>
        /// request[1] is the operation code. A set-mode code replaces currentMode and ResetMode
        /// clears it, each answered with Ok.
        /// </summary>
        private byte[] GetServiceCommandResponse(byte[] request)
        {
            switch (request[1])
            {
                case (byte)EMC01OperationCode.ReadVersion:
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.ReadVersion, MCVersion[0], MCVersion[1] };
                case (byte)EMC01OperationCode.SetModeI2C1:
                    currentMode = EMC01OperationCode.SetModeI2C1;
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.SetModeI2C1, (byte)EMC01AnswerErrorCode.Ok };
                case (byte)EMC01OperationCode.SetModeI2C2:
                    currentMode = EMC01OperationCode.SetModeI2C2;
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.SetModeI2C2, (byte)EMC01AnswerErrorCode.Ok };
                case (byte)EMC01OperationCode.SetModeSPI:
                    currentMode = EMC01OperationCode.SetModeSPI;
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.SetModeSPI, (byte)EMC01AnswerErrorCode.Ok };
                case (byte)EMC01OperationCode.ResetMode:
                    currentMode = null;
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.ResetMode, (byte)EMC01AnswerErrorCode.Ok };
                case (byte)EMC01OperationCode.ReadMode:
                    // Reports 1, 2 or 3 for I2C1, I2C2 and SPI, and 0 with no mode set; these
                    // numbers differ from the EMC01Mode values 0, 1 and 2. The type checks make
                    // null fall through to 0.
                    byte mode = 0;

                    if (currentMode is EMC01OperationCode && (EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C1)
                    {
                        mode = 1;
                    }
                    if (currentMode is EMC01OperationCode && (EMC01OperationCode)currentMode == EMC01OperationCode.SetModeI2C2)
                    {
                        mode = 2;
                    }
                    if (currentMode is EMC01OperationCode && (EMC01OperationCode)currentMode == EMC01OperationCode.SetModeSPI)
                    {
                        mode = 3;
                    }
                    return new[] { (byte)EMC01RequestCode.Service, (byte)EMC01OperationCode.ReadMode, mode };
            }
            // Any other operation code gets CommandArgument.
            return GenerateErrorResponse(request, EMC01AnswerErrorCode.CommandArgument);
        }

        /// <summary>
        /// Example: a failed Read starting 0x44 answers 0xC4 and the error code, and
        /// MC01Request.IsResponseError detects it by bit 7.
        /// </summary>
        private byte[] GenerateErrorResponse(System.Collections.Generic.IList<byte> request, EMC01AnswerErrorCode error)
        {
            var result = new byte[2];
            result[0] = (byte)(request[0] | 0x80);
            result[1] = (byte)error;
            return result;
        }
    }
}

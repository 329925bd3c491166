/*
 * Talks to a module over a serial line using Modbus RTU framing, as a BaseCommunicator subclass
 * that the base class drives through its overrides. Connecting opens the port and sends a
 * diagnostic test request to ModuleAddress. Reads and writes are built by
 * ModbusRtuCalvotroRequests and sent through one shared SerialPortController, and each reply is
 * checked by ParseResponseData. Before an odd-length multi-register write is sent, it is padded to
 * whole registers by reading back the byte that shares its last register.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator.Properties;
    using NLog;
    using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
    using Calvotro.ModuleConfigurator.Communicators.ModbusCommon;
    using Calvotro.ModuleConfigurator.PortControllers;

    public class ModbusRtuCalvotroCommunicator : BaseCommunicator
    {
        /// <summary>
        /// Largest read or write, in bytes, for one request; it is the starting value of
        /// MaxReadWriteByteLength.
        /// </summary>
        private const int ReadWriteMaxLength = 240;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// The one port used for every request, including the extra read inside
        /// GetMissingByteWriteData; ComPortName and ComPortSpeed pass straight through to it.
        /// </summary>
        private readonly SerialPortController serialPortController =
            new SerialPortController("COM1", 19200, 500, 500);

        public override string Name
        {
            get { return "ModbusRtuCalvotroCommunicator"; }
        }

        public override sealed int MaxReadWriteByteLength { get; set; } = ReadWriteMaxLength;

        /// <summary>
        /// Modbus slave address written into byte 0 of every request built here; the widget sets it
        /// from the selected address.
        /// </summary>
        public byte ModuleAddress { get; set; }

        public string ComPortName
        {
            get { return this.serialPortController.PortName; }
            set { this.serialPortController.PortName = value; }
        }

        public int ComPortSpeed
        {
            get { return this.serialPortController.PortSpeed; }
            set { this.serialPortController.PortSpeed = value; }
        }

        [Localizable(true)]
        protected override void DoConnection()
        {
            this.logger.Debug(Resources.ComPortOpening);
            this.serialPortController.InitOrReconnect();

            if (!this.serialPortController.IsConnected)
            {
                throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);
            }

            if (!this.ExecuteRequestWithRepeat(ModbusRtuCalvotroRequests.GetTestConnectionRequest(this.ModuleAddress)).IsSuccess)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError);
            }

            this.logger.Info($"{Resources.ConnectedTo} {ModuleAddress}. ");
        }

        /// <summary>
        /// Closes only a connected port, so calling it twice, or before connecting, does nothing.
        /// </summary>
        protected override void DoDisconnection()
        {
            if (this.serialPortController.IsConnected)
            {
                this.serialPortController.Close();
            }
        }

        [Localizable(true)]
        protected override void DoTestConnection()
        {
            if (!this.serialPortController.IsConnected)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionError);
            }

            if (!this.ExecuteRequestWithRepeat(ModbusRtuCalvotroRequests.GetTestConnectionRequest(ModuleAddress))
                .IsSuccess)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionRepeatError);
            }
        }

        [Localizable(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            if (response == null || request == null)
            {
                requestResult.ErrorMessage = Resources.RequestOrResponseIsEmpty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;

                return;
            }

            // Five bytes is the shortest frame: address, function, one byte holding the byte count
            // or error code, and two CRC bytes.
            if (response.Length < 5)
            {
                requestResult.ErrorMessage = Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;

                return;
            }

            if (!Crc16.Crc16IsValid(response))
            {
                requestResult.ErrorMessage = Resources.Crc16NotCorrect;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;

                return;
            }

            // A matching function code means a normal reply; an exception reply returns the
            // function code with its high bit set (0x83 for a read), so it goes to the else
            // branch.
            if (request[1] == response[1])
            {
                try
                {
                    // Only reads return data, and it lies between the three header bytes and the
                    // two CRC bytes. Example: a 9-byte reply gives 4 bytes of ReadData, copied
                    // from index 3.
                    if (response[1] == 0x03)
                    {
                        requestResult.ReadData = new byte[response.Length - 5];
                        Array.Copy(response, 3, requestResult.ReadData, 0, response.Length - 5);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Error(ex.Message);
                    requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                }

                requestResult.State = ParseResult.EParseResultState.IsSuccess;
            }
            else
            {
                requestResult.ErrorMessage = GetErrorMessageByResponse(request, response);
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
        }

        protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request)
        {
            // Only ModbusRtuCalvotroRequest is sent; any other request type, or null, gives a null
            // response.
            var modbusRtuRequest = request as ModbusRtuCalvotroRequest;

            if (modbusRtuRequest != null && modbusRtuRequest.IsMultiWriteRequest)
            {
                modbusRtuRequest = this.GetMissingByteWriteData(modbusRtuRequest);
            }

            return modbusRtuRequest == null ? null : this.serialPortController.ExecuteCommand(modbusRtuRequest);
        }

        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            return ModbusRtuCalvotroRequests.GetReadRequest(this.ModuleAddress, address, size);
        }

        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            return ModbusRtuCalvotroRequests.GetWriteRequest(
                this.ModuleAddress,
                address,
                writeData,
                isCommand);
        }

        /// <summary>
        /// Rebuilds an odd-length write so its data covers whole 16-bit registers. The frame layout
        /// is address, function, two address bytes, two count bytes, one byte count, the data, then
        /// two CRC bytes.
        /// </summary>
        private ModbusRtuCalvotroRequest GetMissingByteWriteData(ModbusRtuCalvotroRequest modbusRtuRequest)
        {
            // Nine framing bytes surround the data, which starts at index 7. Example: a 12-byte
            // frame carries 3 data bytes at indexes 7 to 9.
            var dataLength = modbusRtuRequest.Data.Length - 9;
            var data = new byte[dataLength];
            Array.Copy(modbusRtuRequest.Data, 7, data, 0, dataLength);
            var writeData = data;
            var moduleAddress = modbusRtuRequest.Data[0];
            var wordOffset = new byte[2];
            Array.Copy(modbusRtuRequest.Data, 2, wordOffset, 0, 2);
            var registerAddress = (ushort)((wordOffset[0] << 8) | wordOffset[1]);

            if (data.Length % 2 > 0)
            {
                // Reads back the register that holds the last data byte. Example: register 0x0010
                // with 3 data bytes reads address 0x0012; a 1-byte read rounds up to one register,
                // so a successful reply gives 2 bytes of ReadData.
                var secondByteAddress = registerAddress + data.Length - 1;
                var requestSecondByte = (ModbusRtuCalvotroRequest)this.GetReadRequest(secondByteAddress, 1);
                // Sent directly on the port, a single time, and parsed here rather than through
                // ExecuteSimpleRequest.
                var responseData = this.serialPortController.ExecuteCommand(requestSecondByte);
                var result = new ParseResult();
                this.ParseResponseData(responseData, requestSecondByte.Data, result);

                if (result.IsSuccess && result.ReadData != null && result.ReadData.Length > 1)
                {
                    // Appends the second byte of the register that was read, so 3 data bytes
                    // become 4 and the rebuilt frame writes two whole registers.
                    writeData = new byte[data.Length + 1];
                    Array.Copy(data, writeData, data.Length);
                    writeData[writeData.Length - 1] = result.ReadData[1];
                }
                else
                {
                    return ModbusRtuCalvotroRequests.GetWriteRequest(moduleAddress, registerAddress, writeData, false);
                }

                return ModbusRtuCalvotroRequests.GetWriteRequest(moduleAddress, registerAddress, writeData, false);
            }

            return modbusRtuRequest;
        }

        [Localizable(true)]
        private static string GetErrorMessageByResponse(IList<byte> request, IList<byte> response)
        {
            var sb = new System.Text.StringBuilder();
            sb.Append(Resources.ErrorMessageWhenRequesting);

            switch (request[1])
            {
                case 0x08:
                    sb.Append(Resources.ErrorMessageConnectionTest);
                    break;
                case 0x10:
                    sb.Append(Resources.ErrorMessageWriting);
                    break;
                case 0x03:
                    sb.Append(Resources.ErrorMessageReading);
                    break;
                case 0x06:
                    sb.Append(Resources.ErrorMessageCommand);
                    break;
                default:
                    sb.Append(Resources.ErrorMessageUnknownCommand);
                    break;
            }

            sb.Append(Resources.ErrorMessageAccured);
            
            sb.Append(GetMessageByErrorCode(response[2]));
            sb.Append($"{Resources.ModuleAddress} {request[0]}.");

            return sb.ToString();
        }

        private static string GetMessageByErrorCode(byte errorCode)
        {
            switch (errorCode)
            {
                case 0x01:
                    return "ILLEGAL FUNCTION. ";
                case 0x02:
                    return "ILLEGAL DATA ADDRESS. ";
                case 0x03:
                    return "ILLEGAL DATA VALUE. ";
                case 0x07:
                    return "NEGATIVE ACKNOWLEDGE. ";
                case 0x09:
                    return "ILLEGAL SIZE COMMAND. ";
                default:
                    return "(UNKNOWN). ";
            }
        }
    }
}

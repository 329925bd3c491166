using System;
using System.Text;
using System.Windows;
using System.ComponentModel;
using NLog;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModbusCommon;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator.Properties;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator
{
    /// <summary>
    /// Class providing communication with module via Modbus RTU over RS232
    /// </summary>
    public class ModbusRtuCommunicator : BaseCommunicator
    {
        /// <summary>
        /// Logger named after this class, so its messages can be filtered apart from other
        /// communicators.
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override sealed int MaxReadWriteByteLength { get; set; } = 240;

        /// <summary>
        /// Address of module to communicate with
        /// </summary>
        public byte ModuleAddress { get; set; }

        /// <summary>
        /// Current communication port. Null if none.
        /// </summary>
        public SerialPortController PortController { get; set; } = new SerialPortController("COM1", 19200, 1500, 1500);

        /// <summary>
        /// Name (indentification) of communication port
        /// </summary>
        public string ComPortName
        {
            get => PortController.PortName;
            set => PortController.PortName = value;
        }

        /// <summary>
        /// Speed of com port to communicate with module.
        /// <remarks>
        /// Before setting this value, <see cref="ComPortName"/> must be set to communicated com port.
        /// </remarks>
        /// </summary>
        public int ComPortSpeed
        {
            get => PortController.PortSpeed;
            set => PortController.PortSpeed = value;
        }

        public override string Name => "ModbusRtuCommunicator";

        #region Performing connection

        [LocalizableAttribute(true)]
        protected override void DoConnection()
        {
            logger.Debug(Resources.ComPortOpening);

            // Opening the port alone does not prove a module is there; the test request below
            // confirms that one answers at ModuleAddress.
            PortController.InitOrReconnect();
            if(!PortController.IsConnected)
            {
                throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);
            }

            logger.Debug(Resources.TestModuleConnection);

            //Check module exist
            if (!ExecuteRequestWithRepeat(ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress)).IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError);

            logger.Info($"{Resources.ConnectedTo} {ModuleAddress}. ");
        }

        protected override void DoDisconnection()
        {
            if(PortController.IsConnected)
                PortController.Close();
        }

        [LocalizableAttribute(true)]
        protected override void DoTestConnection()
        {
            //если нет физического подключения, то и нет смысла проверять соед. с модулем
            if (!PortController.IsConnected)
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionError);

            if (!ExecuteRequestWithRepeat(ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress)).IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionRepeatError);
        }

        #endregion Performing connection

        [LocalizableAttribute(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            //Validate response length
            if (response == null || request == null)
            {
               requestResult.ErrorMessage = Resources.RequestOrResponseIsEmpty;
               requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else
            if (response.Length < 5)
            {
                requestResult.ErrorMessage = Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
            }
            else
            if (request[1] == response[1])
            {
                try
                {
                    // Only read replies (0x03) carry data. Other matching replies succeed with
                    // ReadData left untouched.
                    if (response[1] == 3)
                    {
                        // Payload is total length minus 5 bytes: address, function and byte count
                        // in front, two CRC bytes behind. E.g. a 9-byte reply gives 4 data bytes,
                        // read from response[3..6].
                        requestResult.ReadData = new byte[response.Length - 5]; //MODBUS Reading has Low/High byte inverted
                        // Each register word arrives high byte first, so every pair is swapped on
                        // copy. An odd payload length throws here on i + 1, and the catch below
                        // turns that into a failed, repeated request.
                        for (int i = 0; i < requestResult.ReadData.Length; i += 2)
                        {
                            requestResult.ReadData[i] = response[i + 4];
                            requestResult.ReadData[i + 1] = response[i + 3];
                        }
                    }
                }
                catch(Exception ex)
                {
                    logger.Error(ex.Message);
                    requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                    return;
                }
                // Reached only when the copy above did not throw. The catch returns early so that
                // Success is never set after a failure.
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
            var modbusRtuRequest = request as ModbusRtuRequest;

            //because ASK MODBUS works with WORDS and our protocol test works with BYTES
            //here is adapter if number of bytes to write is odd we add it value
            if (modbusRtuRequest != null && modbusRtuRequest.IsMultiWriteRequest)
                modbusRtuRequest = GetMissingByteWriteData(modbusRtuRequest);
            // A request that is not a ModbusRtuRequest yields a null response, which
            // ParseResponseData reports as empty.
            return modbusRtuRequest == null ? null : PortController.ExecuteCommand(modbusRtuRequest);
        }

        /// <summary>
        /// Gets reading request with specific data
        /// </summary>
        /// <param name="address">Module register address to read from</param>
        /// <param name="size">Length of data region to read from module register</param>
        /// <returns>Modbus-frame request to module</returns>
        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            return ModbusRtuRequests.GetReadRequest(ModuleAddress, address, size);
        }

        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            return ModbusRtuRequests.GetWriteRequest(ModuleAddress, address, writeData, isCommand);
        }

        /// <summary>
        /// Modifies request to ASSK MODBUS multi word write request
        /// </summary>
        /// <param name="modbusRtuRequest">Original request</param>
        /// <returns>Modified request if length if odd, else original request</returns>
        private ModbusRtuRequest GetMissingByteWriteData(ModbusRtuRequest modbusRtuRequest)
        {
            //get write data length
            var dataLength = modbusRtuRequest.Data.Length - 9;
            //get user data
            var userData = new byte[dataLength];
            // User data is taken as the 7-byte header up to the byte count and the 2-byte CRC
            // stripped. E.g. a 12-byte frame gives 3 data bytes starting at Data[7].
            Array.Copy(modbusRtuRequest.Data, 7, userData, 0, dataLength);

            var tempUserData = userData;
            var moduleAddress = modbusRtuRequest.Data[0];
            var rawAddressBytes = new byte[2];
            Array.Copy(modbusRtuRequest.Data, 2, rawAddressBytes, 0, 2);
            // Modbus puts the address high byte first.
            var address = (ushort)((rawAddressBytes[0] << 8) | rawAddressBytes[1]);
            if (userData.Length % 2 > 0)
            {
                //calc address
                var additionalAddress = address + userData.Length - 1;
                //read value form previous address
                //we ignore low byte,such as high byte don't read
                var readFrame = (ModbusRtuRequest)GetReadRequest(additionalAddress, 1);
                // This read goes straight to the port with no retry, before the write it pads is
                // sent.
                var readResponse = PortController.ExecuteCommand(readFrame);

                var readResult = new ParseResult();
                ParseResponseData(readResponse, readFrame.Data, readResult);
                if (readResult.IsSuccess && readResult.ReadData?.Length > 1)
                {
                    tempUserData = new byte[userData.Length + 1];
                    Array.Copy(userData, tempUserData, userData.Length);
                    // ReadData is back in memory order, so index 1 holds the byte after the last one
                    // written; the pad writes it back unchanged.
                    tempUserData[tempUserData.Length - 1] = readResult.ReadData[1];
                }
                else
                {
                    // When the read fails, the data is sent again still odd-sized through a fresh
                    // request built without the command flag.
                    return ModbusRtuRequests.GetWriteRequest(moduleAddress, address, tempUserData, false);
                }
                return ModbusRtuRequests.GetWriteRequest(moduleAddress, address, tempUserData, false);

            }
            return modbusRtuRequest;
        }

        /// <summary>
        /// Gets error message according with input and output data
        /// </summary>
        [LocalizableAttribute(true)]
        private static string GetErrorMessageByResponse(System.Collections.Generic.IList<byte> request, 
            System.Collections.Generic.IList<byte> response)
        {
            var sb = new StringBuilder();
            sb.Append(Resources.ErrorMessageWhenRequesting);
            //get request type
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
            // For an exception frame response[2] is the Modbus exception code. The length check
            // above ensures this index exists.
            sb.Append(GetMessageByErrorCode(response[2]));
            sb.Append($"{Resources.ModuleAddress} {request[0]}, ");
            // Register and size are printed from request bytes 2–5 as they appear on the wire,
            // high byte first.
            sb.Append($"Register: 0x{request[2]:X2}{request[3]:X2}, ");
            sb.Append($"Size: 0x{request[4]:X2}{request[5]:X2}.");

            return sb.ToString();
        }

        private static string GetMessageByErrorCode(byte errorCode)
        {
            switch(errorCode)
            {
                case 0x01:
                    return "ILLEGAL FUNCTION. ";
                case 0x02:
                    return "ILLEGAL DATA ADDRESS.";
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

/*
 * Drives an MC01-style adapter through an ICommunicatorDataProvider, which is a serial port unless
 * another provider is given. Connecting opens the port and then runs four requests in a fixed
 * order: reset mode, set mode to Protocol, read mode, and test the module at BusAddress. Each goes
 * through ExecuteRequestWithRepeat and throws InvalidOperationException on failure. Reads and
 * writes are built by the request overrides from the current Protocol and BusAddress, sent raw by
 * ExecuteSimpleRequest, and judged by ParseResponseData, which sets the ParseResult state and
 * copies read payloads out of the reply. A static parser turns a settings string into protocol,
 * address and timeout values.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using NLog;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Properties;

#endregion

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public class MC01Communicator : BaseCommunicator
    {
        /// <summary>
        /// All port I/O and the port name live in this provider; the class keeps no copy of its
        /// own.
        /// </summary>
        private readonly ICommunicatorDataProvider dataProvider;
        readonly Logger logger = LogManager.GetCurrentClassLogger();
        public IEnumerable<string> ComPortNames { get; } = new List<string>();

        public MC01Communicator(EMC01Mode protocol, byte busAddress)
            : this(protocol, busAddress, new SerialPortDataProvider())
        {
        }

        /// <summary>
        /// Talks to the adapter through the given provider, e.g. the module emulator
        /// MC01FakeDataProvider instead of the serial port.
        /// </summary>
        public MC01Communicator(EMC01Mode protocol, byte busAddress, ICommunicatorDataProvider dataProvider)
        {
            this.Protocol = protocol;
            this.BusAddress = busAddress;
            this.dataProvider = dataProvider;
            // Reported as the largest number of bytes per read or write request.
            MaxReadWriteByteLength = 64;
        }

        public EMC01Mode Protocol { get; set; }

        public byte BusAddress { get; set; }

        private int requestTimeout;
        /// <summary>
        /// The value is always stored, but it reaches the port only when the provider is a
        /// SerialPortDataProvider; with any other provider it is kept here and has no other effect
        /// in this class.
        /// </summary>
        public int RequestTimeout
        {
            get
            {
                return requestTimeout;
            }
            set
            {
                requestTimeout = value;
                if (dataProvider is SerialPortDataProvider serialPortDataProvider)
                {
                    serialPortDataProvider.SetRequestTimeOut(requestTimeout);
                }
            }
        }

        public string CurrentComPortName
        {
            get
            {
                return dataProvider.PortName;
            }
            set
            {
                dataProvider.PortName = value;
            }
        }

        #region Overrides

        public const string NameCommunicator = "MC01Communicator";

        public override string Name
        {
            get { return NameCommunicator; }
        }

        public sealed override int MaxReadWriteByteLength { get; set; }

        [Localizable(true)]
        protected override void DoConnection()
        {
            // The port must be open before any request can go out, so a failed open stops here
            // before the mode requests.
            logger.Debug(Resources.ComPortOpening);
            dataProvider.InitOrReconnect();
            if (!dataProvider.IsConnected)
            {
                throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);
            }

            logger.Debug(Resources.ResetMode);
            // The mode is reset, set to Protocol and read back before the module is addressed; a
            // failure in any step throws and skips the later ones.
            var result = ExecuteRequestWithRepeat(MC01Requests.GetResetModeRequest());
            if (!result.IsSuccess)
            {
                throw new InvalidOperationException(Resources.ResetModeError);
            }

            logger.Debug(Resources.SetMode);
            result = ExecuteRequestWithRepeat(MC01Requests.GetSetModeRequest(Protocol));
            if (!result.IsSuccess)
            {
                throw new InvalidOperationException(Resources.SetModeError);
            }

            logger.Debug(Resources.ReadMode);
            result = ExecuteRequestWithRepeat(MC01Requests.GetReadModeRequest());
            if (!result.IsSuccess)
            {
                throw new InvalidOperationException(Resources.ReadModeError);
            }

            logger.Debug(Resources.TestModuleConnection);
            result = ExecuteRequestWithRepeat(MC01Requests.GetTestConnectionRequest(BusAddress));
            if (!result.IsSuccess)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError);
            }

            // BusAddress prints as bare hex, so address 16 logs as 10.
            logger.Info($"{Resources.ConnectedTo} {BusAddress:X}. ");
        }

        protected override void DoDisconnection()
        {
            // Closing only an open provider makes a repeated disconnect do nothing.
            if (dataProvider.IsConnected)
                dataProvider.Close();
        }

        protected override void DoTestConnection()
        {
            // The test does not reopen the port; it fails at once when the provider is not
            // connected.
            if (!dataProvider.IsConnected)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionError);
            }

            var result = ExecuteRequestWithRepeat(MC01Requests.GetTestConnectionRequest(BusAddress));
            if (!result.IsSuccess)
            {
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". " + Resources.TestConnectionRepeatError);
            }
        }

        /// <summary>
        /// A reply counts as a success when its first byte equals the request's command byte. Any
        /// other first byte is read as an adapter error report, whose code sits at response[1].
        /// </summary>
        [Localizable(true)]
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            if (response == null || request == null)
            {
                // A missing request or reply gets an empty message but still asks for a repeat.
                requestResult.ErrorMessage = string.Empty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }
            // Fewer than three bytes cannot hold the command byte, the error code read at
            // response[1] and a CRC, so such a reply is treated as no answer.
            if (response.Length < 3)
            {
                requestResult.ErrorMessage = Resources.Mc01IsNotConnected;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }
            if (!Crc8Calculator.CheckCrc8(response))
            {
                requestResult.ErrorMessage = Resources.Crc8NotCorrect;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }
            // Only the Read command carries a payload; other matching replies succeed without
            // touching ReadData.
            if (request[0] == response[0])
            {
                if (response[0] == (byte)EMC01RequestCode.Read)
                {
                    try
                    {
                        // With I2C1 the payload starts at index 4, otherwise at index 5, and in
                        // both cases the last byte is left out: a 10-byte reply gives 5 bytes from
                        // indices 4 to 8 under I2C1 and 4 bytes from indices 5 to 8 otherwise.
                        if (Protocol == EMC01Mode.I2C1)
                        {
                            requestResult.ReadData = new byte[response.Length - 5];
                            Array.Copy(response, 4, requestResult.ReadData, 0, response.Length - 5);
                        }
                        else
                        {
                            requestResult.ReadData = new byte[response.Length - 6];
                            Array.Copy(response, 5, requestResult.ReadData, 0, response.Length - 6);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A reply too short for its header, such as 4 bytes under I2C1, makes the
                        // array size negative and lands here; the state asks for a repeat with no
                        // message set.
                        logger.Error(ex.Message);
                        requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                        return;
                    }
                }
                requestResult.State = ParseResult.EParseResultState.IsSuccess;
                return;
            }
            requestResult.ErrorMessage = GetErrorMessageByResponse(request, response);
            requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
        }

        protected override byte[] ExecuteSimpleRequest(ICommunicatorRequest request)
        {
            // A request that is not an MC01Request reaches the provider as null.
            return dataProvider.ExecuteCommand(request as MC01Request);
        }

        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            // The casts keep the low 16 bits of address and the low 8 of size, so address 0x12345
            // becomes 0x2345 and size 256 becomes 0.
            return MC01Requests.GetReadRequest(BusAddress, (ushort) address, (byte) size, Protocol);
        }

        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] requestData, bool isCommand)
        {
            // The address is cut to 16 bits as for reads, and the current Protocol and BusAddress
            // are taken at call time.
            return MC01Requests.GetWriteRequest(BusAddress, (ushort)address, requestData, Protocol);
        }

        #endregion

        /// <summary>
        /// Parses text of the form "Protocol=I2C2;BusAddress=16;RequestTimeout=500". Key case is
        /// ignored, unknown keys are skipped, and keys that are absent leave their out value null.
        /// BusAddress is decimal here. Empty entries (a trailing ';') are skipped; an entry without
        /// '=' throws IndexOutOfRangeException, and a bad value throws from the parse call.
        /// </summary>
        public static void InitializeModuleSettingsFromString(string settings, out EMC01Mode? protocol, out byte? busAddress, out int? requestTimeout)
        {
            // A null settings string throws NullReferenceException here.
            var splittedSettings = settings.Split(';');
            // All three start as null, so a key that appears twice keeps its last value.
            protocol = null;
            busAddress = null;
            requestTimeout = null;
            foreach (var setting in splittedSettings)
            {
                if (string.IsNullOrEmpty(setting))
                    continue;
                var settingName = setting.Split('=')[0];
                // Only the text between the first and second '=' is taken, so RequestTimeout=5=0
                // yields 5.
                var settingValue = setting.Split('=')[1];
                switch (settingName.ToUpper())
                {
                    case "PROTOCOL":
                        // Enum.Parse is used here without ignoring case, so the value must match a
                        // member name with its case, unlike the key; a numeric string is also
                        // accepted.
                        protocol = (EMC01Mode)Enum.Parse(typeof(EMC01Mode), settingValue);
                        break;
                    case "BUSADDRESS":
                        // Values above 255 throw OverflowException.
                        busAddress = byte.Parse(settingValue);
                        break;
                    case "REQUESTTIMEOUT":
                        requestTimeout = int.Parse(settingValue);
                        break;
                }
            }
        }

        [Localizable(true)]
        private static string GetErrorMessageByResponse(IList<byte> request, IList<byte> response)
        {
            var sb = new StringBuilder();
            sb.Append(Resources.ErrorMessageWhenRequesting);
            switch (request[0])
            {
                case (byte) EMC01RequestCode.Service:
                    sb.Append(Resources.ErrorMessageServiceCommand);
                    break;
                case (byte) EMC01RequestCode.TestConnection:
                    sb.Append(Resources.ErrorMessageConnectionTest);
                    break;
                case (byte)EMC01RequestCode.Write:
                    sb.Append(Resources.ErrorMessageWriting);
                    break;
                case (byte) EMC01RequestCode.Read:
                    sb.Append(Resources.ErrorMessageReading);
                    break;
                default:
                    sb.Append(Resources.ErrorMessageUnknownCommand);
                    break;
            }
            sb.Append(Resources.ErrorMessageAccured);
            sb.Append(GetMessageByErrorCode(response[1]));
            sb.Append($"{Resources.ModuleAddress}: {request[1]}.");
            return sb.ToString();
        }

        private static string GetMessageByErrorCode(byte errorCode)
        {
            // Codes outside the known set map to (UNKNOWN).
            switch (errorCode)
            {
                case (byte)EMC01AnswerErrorCode.Crc:
                    return "CRC. ";
                case (byte)EMC01AnswerErrorCode.CommandCode:
                    return "COMMAND CODE. ";
                case (byte)EMC01AnswerErrorCode.Length:
                    return "LENGTH. ";
                case (byte)EMC01AnswerErrorCode.CommandArgument:
                    return "COMMAND ARGUMENT. ";
                case (byte)EMC01AnswerErrorCode.CommandNotCarryOut:
                    return ". COMMAND NOT CARRY OUT. ";
                case (byte)EMC01AnswerErrorCode.UnknownMode:
                    return ". UNKNOWN MODE. ";
                case (byte)EMC01AnswerErrorCode.NoModuleAcknowledge:
                    return "NO MODULE ACKNOWLEDGE. ";
                default:
                    return "(UNKNOWN). ";
            }
        }
    }
}

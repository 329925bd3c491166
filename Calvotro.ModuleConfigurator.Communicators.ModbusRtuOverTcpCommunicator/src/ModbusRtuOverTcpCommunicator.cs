using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using NLog;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModbusCommon;
using Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator.Properties;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator
{
    /// <summary>
    /// Взаимодействует с модулями при помощи интерфейса TCP/IP.
    /// Протокол подключения – Modbus RTU поверх TCP.
    /// Для работы с портом используется экземпляр класса TcpPortController.
    /// </summary>
    public sealed class ModbusRtuOverTcpCommunicator : BaseCommunicator
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <inheritdoc />
        public ModbusRtuOverTcpCommunicator()
        {
            // These defaults are placeholders until the widget loads saved settings. 502 is the
            // standard Modbus TCP port; the last two arguments are passed as 5000 each.
            PortController = new TcpPortController("127.0.0.1", 502, 5000, 5000);
            // This is the per-transaction limit on data bytes, set once here.
            MaxReadWriteByteLength = 240;
        }

        /// <summary>
        /// Количество данных считываемых/записываемых за одну транзакцию для одного модуля.
        /// Задается конструктором однократно.
        /// </summary>
        public override int MaxReadWriteByteLength { get; set; }

        /// <summary>
        /// Подключение к модулю
        /// </summary>
        public TcpPortController PortController { get; set; }
        
        /// <summary>
        /// Адрес модуля в сети.
        /// </summary>
        public byte ModuleAddress { get; set; }

        /// <summary>
        /// IP адрес.
        /// </summary>
        public string IpAddress
        {
            get { return PortController.IpAddress; }
            set { PortController.IpAddress = value; }
        }

        /// <summary>
        /// Номер порта.
        /// </summary>
        public int IpPort
        {
            get { return PortController.IpPort; }
            set { PortController.IpPort = value; }
        }

        /// <inheritdoc />
        public override string Name
        {
            get { return typeof(ModbusRtuOverTcpCommunicator).Name; }
        }

        /// <summary>
        /// Инициирует подключение к TCP-порту, который был назначен указанному коммуникатору.
        /// Если подключение не установлено, выбрасывает InvalidOperationException.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        protected override void DoConnection()
        {
            logger.Debug(Resources.ComPortOpening);
            PortController.InitOrReconnect();
            if (!PortController.IsConnected)
                throw new InvalidOperationException(Resources.ErrorWhenConnectingToComPort);
            logger.Debug(Resources.TestModuleConnection);
            // The socket alone does not prove a module is there; the link test confirms that one
            // answers at ModuleAddress.
            if (!ExecuteRequestWithRepeat(ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress)).IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError);
            logger.Info(string.Format("{0} {1}. ", Resources.ConnectedTo, ModuleAddress));
        }

        /// <summary>
        /// Устанавливает безопасное закрытия порта и отключения за модуля.
        /// Последующие обращения к модулю невозможны.
        /// </summary>
        protected override void DoDisconnection()
        {
            // Closing is skipped when not connected, so calling disconnect twice is harmless.
            if (PortController.IsConnected)
                PortController.Close();
        }

        /// <summary>
        /// Подтверждает, что коммуникатор подключен к устройству. Проверяется подключение к указанному адресу.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// Ошибка тестового подключения: 
        /// 1) Порт Modbus не открыт; 
        /// 2) По указанному адресу не установлен модуль.
        /// </exception>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        protected override void DoTestConnection()
        {
            // The test request needs an open socket, so connect first.
            if (!PortController.IsConnected)
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". Тестовый запрос к модулю может быть послан только при ICommunicator.IsConnected=true.");
            var testRequest = ModbusRtuRequests.GetTestConnectionRequest(ModuleAddress);
            // The test goes through the base retry logic, so one dropped reply does not fail the
            // connection check.
            var testResult = ExecuteRequestWithRepeat(testRequest);
            if (!testResult.IsSuccess)
                throw new InvalidOperationException(Resources.TestModuleConnectionError + ". Модуль не отвечает на тестовый запрос.");
        }

        /// <summary>
        /// Разбирает ответ, полученный от порта.
        /// Если ответ получен, то записывает данные ответа в свойство requestResult.ReadData и сигнализирует об успехе.
        /// При любых ошибках формирует в requestResult корректное сообщение о ошибке и устанавливает статус операции в ERROR.
        /// </summary>
        protected override void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult)
        {
            if (response == null || request == null)
            {
                requestResult.ErrorMessage = Resources.RequestOrResponseIsEmpty;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }
            // Минимальная длина ответа 5 байт.
            if (response.Length < 5)
            {
                requestResult.ErrorMessage = Resources.ResponseLengthError;
                requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                return;
            }

            // A Modbus exception reply sets the high bit of the function code, so a differing code
            // means the module returned an error, and response[2] then holds the exception code.
            if (request[1] == response[1])
            {
                // Если ответ содержит данные (инструкция - чтение),
                // то выделить полезные данные и сгруппировать с правильным порядком байт
                try
                {
                    // Only function 3 (read holding registers) carries data; for writes and the
                    // test request the echoed function code alone counts as success.
                    if (response[1] == 3) // чтение регистров
                    {
                        // Выделение полезных данных и их группировка.
                        // Порядок байт: MSB + LSB.
                        requestResult.ReadData = new byte[response.Length - 5];
                        // Each register arrives high byte first and is stored low byte first.
                        // Response bytes 3,4 become ReadData[1],[0]. An odd data length would
                        // index past the array, which the catch turns into an Error state.
                        for (int i = 0; i < requestResult.ReadData.Length; i += 2)
                        {
                            // ReadData[i] gets the low byte, which sits one position after the
                            // high byte at i + 3.
                            requestResult.ReadData[i] = response[i + 4];
                            requestResult.ReadData[i + 1] = response[i + 3];
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error message is left unset here, so callers see only the Error state.
                    logger.Error(ex.Message);
                    requestResult.State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat;
                    return;
                }
                // Формирование положительного результата.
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
            // A request of any other type yields null, which ParseResponseData reports as an empty
            // request or response.
            if (modbusRtuRequest == null) return null;

            return PortController.ExecuteCommand(modbusRtuRequest);
        }

        /// <summary>
        /// Преобразует аргументы в запрос операции чтения.
        /// </summary>
        protected override ICommunicatorRequest GetReadRequest(int address, int size)
        {
            return ModbusRtuRequests.GetReadRequest(ModuleAddress, address, size);
        }

        /// <summary>
        /// Преобразует аргументы в запрос операции записи.
        /// </summary>
        /// <param name="address">Адрес памяти в конкретном модуле.</param>
        /// <param name="writeData">Блок данных, который требуется записать в модуль.</param>
        /// <param name="isCommand">Данные являются командой или значением памяти?</param>
        protected override ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand)
        {
            // Command codes are passed unchanged. Only memory writes are padded to whole 16-bit
            // registers.
            return ModbusRtuRequests.GetWriteRequest(ModuleAddress, address, isCommand ? writeData : GetMissingByteWriteData(address, writeData), isCommand);
        }

        ///<remarks>Если записывается код команды, то дополнение срабатывать не должно!</remarks>
        private byte[] GetMissingByteWriteData(int address, byte[] sourceWriteData)
        {
            byte[] readWriteData = sourceWriteData;
            // Registers are two bytes wide, so an odd-length write would leave the last register
            // half filled. The missing byte is read back from the module so its current value is
            // kept.
            if (sourceWriteData.Length%2 > 0)
            {
                // Процесс дополнения данных до корректной команды.
                int lastAddress = address + sourceWriteData.Length - 1;
                // This reads the register holding the last byte. It goes straight to
                // PortController, without the retry used by ExecuteRequestWithRepeat.
                var readLastRequest = (ModbusRtuRequest) GetReadRequest(lastAddress, 1);
                var readLastResponse = PortController.ExecuteCommand(readLastRequest);
                var lastResult = new ParseResult();
                this.ParseResponseData(readLastResponse, readLastRequest.Data, lastResult);
                if (lastResult.IsSuccess && lastResult.ReadData != null && lastResult.ReadData.Length > 1)
                {
                    // Правильное извлечение данных вычитанных регистров из их содержимого.
                    readWriteData = new byte[sourceWriteData.Length + 1];
                    Array.Copy(sourceWriteData, readWriteData, sourceWriteData.Length);
                    // ReadData[1] is the register's high byte after the swap in ParseResponseData,
                    // and it is appended as the last byte of the written data.
                    readWriteData[readWriteData.Length - 1] = lastResult.ReadData[1];
                }
                else
                {
                    // В случае, если чтение не прошло, возврат исходных данных для записи.
                    return readWriteData;
                }
            }
            return readWriteData;
        }

        // Формирует сообщение об ошибки в ответе (response) на основе запроса (request).
        [SuppressMessage("ReSharper", "LocalizableElement")]
        [Localizable(true)]
        private static string GetErrorMessageByResponse(System.Collections.Generic.IList<byte> request, System.Collections.Generic.IList<byte> response)
        {
            var sb = new StringBuilder();
            sb.Append(Resources.ErrorMessageWhenRequesting);
            // The request's function code selects the text: 8 diagnostics/test, 16 write multiple,
            // 3 read, 6 write single register.
            if (request[1] == 8)
                sb.Append(Resources.ErrorMessageConnectionTest);
            else if (request[1] == 16)
                sb.Append(Resources.ErrorMessageWriting);
            else if (request[1] == 3)
                sb.Append(Resources.ErrorMessageReading);
            else if (request[1] == 6)
                sb.Append(Resources.ErrorMessageCommand);
            else
                sb.Append(Resources.ErrorMessageUnknownCommand);
            sb.Append(Resources.ErrorMessageAccured);
            // This assumes an exception reply, where byte 2 is the exception code.
            // ParseResponseData has already ensured at least 5 bytes.
            sb.Append(GetMessageByErrorCode(response[2]));
            sb.Append(string.Format("{0} {1}.", Resources.ModuleAddress, request[0]));

            return sb.ToString();
        }

        //Получают текст ошибок, при получении кода ошибки
        [SuppressMessage("ReSharper", "LocalizableElement")]
        private static string GetMessageByErrorCode(byte errorCode)
        {
            // These are standard Modbus exception codes. Any other value is shown as unknown.
            switch (errorCode)
            {
                case 1:
                    return "ILLEGAL FUNCTION. ";
                case 2:
                    return "ILLEGAL DATA ADDRESS. ";
                case 3:
                    return "ILLEGAL DATA VALUE. ";
                case 7:
                    return "NEGATIVE ACKNOWLEDGE. ";  //Отрицательное подтверждение операции.
                case 9:
                    return "ILLEGAL SIZE COMMAND. ";
                default:
                    return "(UNKNOWN). ";//(неизвестно).
            }
        }
    }
}

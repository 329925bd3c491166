/*
 * Runs a priority queue of register read and write tasks on one background thread and talks to a
 * device through abstract hooks that a subclass fills in. BeginConnect opens the link on its own
 * thread. BeginRead and BeginWrite split the registers into packets, enqueue a task and wake the
 * queue thread, which sends each packet with retries and copies the replies into the registers.
 * Each task reports its state, progress and per-packet outcome through its
 * CommunicatorRequestCallback, and Read and Write wait on that state for up to
 * ReadWriteTimeoutSec. While the queue is idle and the link is up, the queue thread tests the link
 * every TestConnectionPeriodMs and disconnects when the test throws; Disconnect cancels queued
 * tasks, and Dispose also ends the queue thread.
 */
namespace Calvotro.ModuleConfigurator.Communicators.CommunicatorBase
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Interfaces.Communicators;
    using Interfaces.Configurations;
    using NLog;
    using Properties;
    using Splitter;

    public abstract class BaseCommunicator : ICommunicator
    {
        /// <summary>
        /// Upper bound on how long Read and Write wait; once it passes they return without knowing
        /// how the task ended.
        /// </summary>
        private const int ReadWriteTimeoutSec = 15;

        /// <summary>
        /// Held by the connection thread for a whole connect attempt, so attempts run one at a
        /// time; BeginRead and BeginWrite also take it when logging a not-connected error.
        /// </summary>
        private readonly object connectionLocker = new object();
        /// <summary>
        /// Serialises ExecuteRequestWithRepeat, because every request resets and shares
        /// currentRequestNum.
        /// </summary>
        private readonly object executeRequestLocker = new object();
        /// <summary>
        /// Lets only one Read wait at a time; Write does not take it.
        /// </summary>
        private readonly object syncReadWriteLocker = new object();
        /// <summary>
        /// BeginRead, BeginWrite and Dispose set it to wake the queue thread early; it is
        /// auto-reset, so each Set releases one WaitOne.
        /// </summary>
        private readonly EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Tasks are compared through CommunicatorQueueTask.CompareTo, which looks at Priority
        /// only.
        /// </summary>
        private readonly SyncPriorityQueue<CommunicatorQueueTask> syncPriorityTaskQueue = new SyncPriorityQueue<CommunicatorQueueTask>();
        /// <summary>
        /// Dispose clears it to end the queue thread's loop; it is volatile so that thread sees the
        /// change.
        /// </summary>
        private volatile bool isHandleQueue = true;
        private Thread connectingThread;
        /// <summary>
        /// Attempts made for the current request; it is reset to 0 for each request and compared
        /// with MaxCountRepeatRequest.
        /// </summary>
        private int currentRequestNum;
        private bool isConnected;
        private string stateMessage;

        [Localizable(true)]
        protected BaseCommunicator()
        {
            // The queue consumer starts at construction, before any connection exists; as a
            // background thread it does not keep the process alive.
            var handleQueueThread = new Thread(HandleQueue) { IsBackground = true };
            handleQueueThread.Start();
        }

        /// <summary>
        /// Total sends per request, the first try included: with 5, a request whose replies keep
        /// asking for a repeat is sent five times.
        /// </summary>
        protected virtual int MaxCountRepeatRequest => 5;

        public abstract int MaxReadWriteByteLength { get; set; }

        /// <summary>
        /// Idle time in milliseconds after which the queue thread tests the link.
        /// </summary>
        protected virtual int TestConnectionPeriodMs => 1000;

        /// <summary>
        ///     Операция блокирующая поток
        /// </summary>
        /// <param name="registers"></param>
        public void Read(IEnumerable<IRegister> registers)
        {
            // A second Read blocks here until the first one finishes or times out.
            lock (syncReadWriteLocker)
            {
                var isCompleted = false;
                // The callback fires on every property change of the task state, so only the final
                // states end the wait: success, error and Canceled.
                BeginRead(registers, ECommunicatorRequestPriority.Normal, f =>
                {
                    if (f.State == ECommunicatorRequestState.CompletedWithSuccess ||
                        f.State == ECommunicatorRequestState.CompleteWithError ||
                        f.State == ECommunicatorRequestState.Canceled)
                        isCompleted = true;
                });

                //Гарантированно снимаем блокировку с потока если операция выполняется больше ReadWriteTimeoutSec
                var stopwatch = Stopwatch.StartNew();

                // Spins until a final state arrives; if BeginRead returned a task that had already
                // failed, the flag is set before this loop and the loop is skipped.
                while (!isCompleted)
                {
                    // After 15 seconds it returns even if the task is still queued or running; the
                    // caller is not told the result.
                    if (stopwatch.Elapsed > TimeSpan.FromSeconds(ReadWriteTimeoutSec)) return;
                }
            }
        }

        /// <summary>
        ///     Операция блокирующая поток
        /// </summary>
        /// <param name="registers"></param>
        /// <param name="isCommand">Является ли это командой</param>
        public void Write(IEnumerable<IRegister> registers, bool isCommand = false)
        {
            // No lock is taken here, so several Write calls can wait at the same time.
            var isCompleted = false;

            // High priority, so it is queued ahead of pending Normal reads.
            BeginWrite(registers, ECommunicatorRequestPriority.High, isCommand, f =>
            {
                if (f.State == ECommunicatorRequestState.CompletedWithSuccess || f.State == ECommunicatorRequestState.CompleteWithError
                    || f.State == ECommunicatorRequestState.Canceled)
                    isCompleted = true;
            });

            //Гарантированно снимаем блокировку с потока если операция выполняется больше ReadWriteTimeoutSec
            var stopwatch = Stopwatch.StartNew();
            // Ends on a final state, or after ReadWriteTimeoutSec without reporting the outcome,
            // as in Read.
            while (!isCompleted)
            {
                if (stopwatch.Elapsed > TimeSpan.FromSeconds(ReadWriteTimeoutSec)) return;
            }
        }

        /// <summary>
        ///     Событие, извещающие об изменении состояния подключения
        /// </summary>
        public event EventHandler<CommunicatorConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        ///     Событие, извещающие о сообщении состояния
        /// </summary>
        public event EventHandler<CommunicatorStateChangedEventArgs> StateMessageChanged;

        /// <summary>
        ///     Событие, извещающие об ошибки
        /// </summary>
        public event EventHandler<CommunicatorErrorEventArgs> ErrorEvent;

        /// <summary>
        ///     Событие, извещающие об обмене запись/чтение
        /// </summary>
        public event EventHandler<CommunicationStateEventArgs> CommunicationStateEvent;

        /// <summary>
        ///     Выполняет запрос несколько раз, если есть необходимость
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <returns>Результат операции</returns>
        protected ParseResult ExecuteRequestWithRepeat(ICommunicatorRequest request)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            lock (executeRequestLocker)
            {
                // The attempt counter is shared, so it is reset inside the lock before each
                // request.
                currentRequestNum = 0;
                // A new ParseResult starts with State IsSuccess, the enum's zero member. The same
                // instance is passed to every attempt, so a value set by one attempt stays unless
                // a later attempt overwrites it.
                var requestResult = new ParseResult();
                HandleRepeatRequest(request, requestResult);

                // Copied from the request, so the event and the log show whether this was a
                // connection test.
                requestResult.IsTestRequest = request.IsTestRequest;
                // Raises CommunicationStateEvent once per request, after all attempts, on the
                // calling thread.
                LogCommunicationStatus(requestResult);
                if (requestResult.IsTestRequest)
                    logger.Debug("Test request received");

                logger.Debug(requestResult.ToString());
                return requestResult;
            }
        }

        /// <summary>
        ///     Отправляет события состояния обмена
        /// </summary>
        /// <param name="requestResult">Результат обмена</param>
        private void LogCommunicationStatus(ParseResult requestResult)
        {
            OnCommunicationStateEvent(requestResult);
        }

        /// <summary>
        ///     Обработчик входящей очереди
        /// </summary>
        private void HandleQueue()
        {
            // Each pass empties the queue, then waits for a wake-up or for the test period to run
            // out.
            while (isHandleQueue)
            {
                try
                {
                    // A task enqueued while the queue is being emptied is picked up in the same
                    // pass.
                    while (syncPriorityTaskQueue.Count > 0)
                    {
                        var task = syncPriorityTaskQueue.Dequeue();

                        //Количество всего данных в очереди для опроса или записи
                        var requestCount = task.Operations.Count();
                        // Error texts of all failed packets collect here; a failed packet does not
                        // stop the packets after it.
                        var isError = false;

                        var errorMessage = new StringBuilder();

                        var currentNumberOfProcessedRequests = 0;
                        foreach (var packet in task.Operations)
                        {
                            // Checked before each packet, so a cancellation or a lost link stops
                            // the task between packets, never in the middle of one.
                            if (task.StateInfo.IsCancellationRequest || !IsConnected)
                            {
                                task.StateInfo.State = ECommunicatorRequestState.Canceled;
                                break;
                            }

                            ParseResult requestResult;
                            try
                            {
                                // An exception ends the retries for this packet and is handled
                                // below as a failed packet.
                                requestResult = ExecuteRequestWithRepeat(packet.Request);
                            }
                            catch (Exception e)
                            {
                                // An exchange that throws counts as a failed packet.
                                logger.Error(e);
                                requestResult = new ParseResult { ErrorMessage = e.Message, State = ParseResult.EParseResultState.IsErrorAndRequiredRepeat };
                            }

                            if (requestResult.IsSuccess)
                            {
                                //Выполняем все возможные действия по регистрам которые были обозначены
                                foreach (var registerCompletedActionsInfo in packet.RegisterCompletedActionsInfos)
                                {
                                    // Counts this packet for the register; a register split over
                                    // several packets reaches IsAllActionsCompleted on its last
                                    // packet.
                                    registerCompletedActionsInfo.PerformAction();
                                    //Если это чтение
                                    if (requestResult.ReadData != null)
                                    {
                                        // On a read the reply is copied for every packet at the
                                        // packet's address; the last flag tells the register
                                        // whether this was its final part.
                                        var isLastAction = registerCompletedActionsInfo.IsAllActionsCompleted;
                                        registerCompletedActionsInfo.Register.CopyToContent(packet.DataAddress,
                                            requestResult.ReadData, isLastAction);
                                    }
                                    else if (registerCompletedActionsInfo.IsAllActionsCompleted) //Если это запись
                                    {
                                        //При записи, копируем по полному адресу регистра. Потому, что сплиттер может несколько регистров объединить.
                                        registerCompletedActionsInfo.Register.CopyToContent(
                                            registerCompletedActionsInfo.Register.Address,
                                            registerCompletedActionsInfo.Register.Content, true);
                                    }
                                }
                            }
                            else
                            {
                                // ParseResult.ToString adds the error text and the request and
                                // reply bytes in hex.
                                errorMessage.Append(requestResult);
                                errorMessage.AppendLine();
                                isError = true;
                            }
                            // Для конкретного пакета операций определяем регистры которые принимали участие при выполнении операции
                            var registers = new List<IRegister>();
                            // A register listed twice in one packet is reported only once.
                            foreach (var register in packet.RegisterCompletedActionsInfos.Select(x => x.Register))
                                if (!registers.Contains(register))
                                    registers.Add(register);

                            // A packet with no tracked registers, such as a write packet holding
                            // only WriteOnly registers, leaves the previous per-packet info in
                            // place.
                            if (registers.Count > 0)
                            {
                                var registerOperationInfo = new RegistersOperationInfo
                                {
                                    Registers = registers,
                                    IsSuccess = requestResult.IsSuccess,
                                    Message = requestResult.ErrorMessage
                                };

                                // Holds only the latest packet's outcome; each following packet
                                // overwrites it.
                                task.StateInfo.CurrentFinishedRegistersOperationsInfo = registerOperationInfo;
                            }

                            // Progress is rounded up. With 8 packets, 100/8 = 12.5, so the first
                            // packet reports 13, the third 38 (37.5 rounded up) and the last 100.
                            task.StateInfo.PercentageProgress = (int) Math.Ceiling(100d / requestCount * ++currentNumberOfProcessedRequests);
                        }

                        // A cancellation, or a lost link that stopped the task early, overrides errors
                        // already collected.
                        if (task.StateInfo.IsCancellationRequest || task.StateInfo.State == ECommunicatorRequestState.Canceled)
                        {
                            task.StateInfo.State = ECommunicatorRequestState.Canceled;
                        }
                        else if (isError)
                        {
                            task.StateInfo.ErrorMessage = errorMessage.ToString();
                            task.StateInfo.State = ECommunicatorRequestState.CompleteWithError;
                            logger.Error(task.StateInfo.ErrorMessage);
                            //Проверяем соединение после ошибки
                            try
                            {
                                // After a failed task the link is tested at once; a test that
                                // throws calls Disconnect, which cancels the rest of the queue and
                                // ends the inner loop.
                                DoTestConnection();
                            }
                            catch (Exception e)
                            {
                                logger.Error(e);
                                Disconnect();
                            }
                        }
                        else
                        {
                            task.StateInfo.State = ECommunicatorRequestState.CompletedWithSuccess;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Logs any exception from a task and keeps the thread alive.
                    logger.Error(e);
                }

                // Если ничего не было совершено и очередь пуста заводим поток с большим таймаутом
                if (!eventWaitHandle.WaitOne(TestConnectionPeriodMs) && IsConnected)
                    try
                    {
                        // Reached only when the wait timed out, meaning nothing was enqueued for
                        // TestConnectionPeriodMs, and the link is up.
                        DoTestConnection();
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                        // A failed periodic test marks the link down and raises ConnectionChanged.
                        Disconnect();
                    }
            }
        }

        /// <summary>
        /// Sends the request until the parsed State is not IsErrorAndRequiredRepeat or
        /// MaxCountRepeatRequest sends have been made; the response keeps the last attempt's
        /// request and reply bytes. An exception from ExecuteSimpleRequest or ParseResponseData
        /// leaves the loop at once.
        /// </summary>
        private void HandleRepeatRequest(ICommunicatorRequest request, ParseResult response)
        {
            while (true)
            {
                var responseData = ExecuteSimpleRequest(request);
                // The subclass parser decides through State whether another attempt is made.
                ParseResponseData(responseData, request.Data, response);
                response.RequestData = request.Data;
                response.ResponseData = responseData;
                currentRequestNum++;

                if (response.State != ParseResult.EParseResultState.IsErrorAndRequiredRepeat)
                    break;
                // Checked after the increment, so with 5 the fifth failed attempt ends the loop; a
                // value of 0 or below still allows one attempt.
                if (currentRequestNum >= MaxCountRepeatRequest)
                    break;
            }
        }

        /// <summary>
        /// Called on the connection thread under connectionLocker; if it throws, the attempt counts
        /// as failed and DoDisconnection follows.
        /// </summary>
        protected abstract void DoConnection();

        /// <summary>
        /// Called after a failed connect and on every Disconnect, including when no link was open.
        /// </summary>
        protected abstract void DoDisconnection();

        /// <summary>
        /// Called from the queue thread after an idle period or a failed task; it reports failure
        /// by throwing, which leads to Disconnect.
        /// </summary>
        protected abstract void DoTestConnection();

        /// <summary>
        /// Receives the reply, the sent bytes and the result to fill; a State left unset keeps its
        /// earlier value, which is IsSuccess on the first attempt.
        /// </summary>
        protected abstract void ParseResponseData(byte[] response, byte[] request, ParseResult requestResult);

        /// <summary>
        /// Returns the raw reply; called once per attempt, on the queue thread, under
        /// executeRequestLocker.
        /// </summary>
        protected abstract byte[] ExecuteSimpleRequest(ICommunicatorRequest request);

        /// <summary>
        /// Builds the request for one split packet from its start address and byte size.
        /// </summary>
        protected abstract ICommunicatorRequest GetReadRequest(int address, int size);

        /// <summary>
        /// isCommand is true only for tasks started by BeginWrite with isCommand set.
        /// </summary>
        protected abstract ICommunicatorRequest GetWriteRequest(int address, byte[] writeData, bool isCommand);

        /// <summary>
        ///     Вызывает событие обмена
        /// </summary>
        /// <param name="parseResult">Сервисная информация запроса</param>
        protected void OnCommunicationStateEvent(ParseResult parseResult)
        {
            // Raised on whichever thread ran the request, usually the queue thread, so handlers
            // run there.
            CommunicationStateEvent?.Invoke(this,
                new CommunicationStateEventArgs(parseResult.RequestData, parseResult.ResponseData, parseResult.IsSuccess,
                    parseResult.IsTestRequest));
        }

        /// <summary>
        ///     Вызывает событие 'Изменение состояния подключения'
        /// </summary>
        /// <param name="isConnect">Подключен ли контроллер</param>
        protected void OnConnectionChanged(bool isConnect)
        {
            ConnectionChanged?.Invoke(this, new CommunicatorConnectionChangedEventArgs(isConnect));
        }

        /// <summary>
        ///     Вызывает событие 'Изменение состояния'
        /// </summary>
        /// <param name="stateMessage">Сообщение состояния</param>
        protected void OnStateMessageChanged(string stateMessage)
        {
            StateMessageChanged?.Invoke(this, new CommunicatorStateChangedEventArgs(stateMessage));
        }

        /// <summary>
        ///     Вызывает событие 'Ошибка'
        /// </summary>
        protected void OnErrorEvent(string errorMessage)
        {
            ErrorEvent?.Invoke(this, new CommunicatorErrorEventArgs(errorMessage));
        }

        /// <summary>
        ///     Сообщение показывающие состояния во время подключения или отключения
        /// </summary>
        public string StateMessage
        {
            get => stateMessage;
            // Each set raises StateMessageChanged, even when the text has not changed.
            protected set
            {
                stateMessage = value;
                OnStateMessageChanged(stateMessage);
            }
        }

        /// <summary>
        ///     Получает состояние подключения
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            private set
            {
                var oldIsConnect = isConnected;
                isConnected = value;
                // ConnectionChanged fires only on a real change, so repeated Disconnect calls
                // raise it once.
                if (oldIsConnect == isConnected) return;
                OnConnectionChanged(isConnected);
            }
        }

        [Localizable(true)]
        public void BeginConnect(Action connectionFinishedCallback)
        {
            // Already connected: the callback runs synchronously on the caller's thread and no
            // thread is started.
            if (IsConnected) connectionFinishedCallback();
            else
            {
                // Each call made while disconnected starts a new thread and overwrites
                // connectingThread; the attempts run one at a time because of connectionLocker.
                connectingThread = new Thread(() =>
                {
                    lock (connectionLocker)
                    {
                        try
                        {
                            try
                            {
                                DoConnection();
                                // BeginRead and BeginWrite reject requests until this point.
                                IsConnected = true;
                                StateMessage = Resources.BeginConnectMessage;
                            }
                            catch (Exception e)
                            {
                                // Lets the subclass release a half-open link before the error is
                                // reported.
                                DoDisconnection();
                                logger.Error(e);
                                OnErrorEvent(Resources.ConnectionError + ". " + e.Message);
                            }
                        }
                        finally
                        {
                            try
                            {
                                // Runs on success and on failure, on the connection thread;
                                // exceptions from the callback are swallowed.
                                connectionFinishedCallback.Invoke();
                            }
                            catch
                            {
                            }
                        }
                    }
                }) { IsBackground = true, Name = "Connection thread" };
                connectingThread.Start();
            }
        }

        [Localizable(true)]
        public void Disconnect()
        {
            // Marked down first so the queue thread cancels its running task at the next packet
            // and new Begin calls fail at once.
            IsConnected = false;
            // Pending tasks are dropped as canceled, so their callers learn of it at once.
            CommunicatorQueueTask pendingTask;
            // Dequeues until the queue yields null and cancels each task; Clear then empties
            // whatever is left.
            while ((pendingTask = syncPriorityTaskQueue.Dequeue()) != null)
                pendingTask.StateInfo.State = ECommunicatorRequestState.Canceled;
            syncPriorityTaskQueue.Clear();

            // Stops a connect attempt that is still running.
            if (connectingThread != null && connectingThread.IsAlive)
            {
                try
                {
                    connectingThread.Abort();
                }
                catch
                {
                }
            }

            try
            {
                DoDisconnection();
            }
            finally
            {
                // Set even when DoDisconnection throws; the exception still reaches the caller.
                StateMessage = Resources.InterruptedConnection;
            }
        }

        [Localizable(true)]
        public CommunicatorRequestCallback BeginRead(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority,
            Action<CommunicatorRequestCallback> readCallbackAction = null)
        {
            var feedBack = new CommunicatorRequestCallback(ECommunicatorRequestType.OnRead);
            //Двойной лямбда метод. Для того, чтобы получать NotifyPropertyChange та пользователь подписался на событие при создании запроса на запись
            if (readCallbackAction != null)
                feedBack.PropertyChanged += (s, e) => readCallbackAction(feedBack);

            // When not connected, the task fails at once and never enters the queue; the returned
            // callback is already in CompleteWithError.
            if (!IsConnected)
            {
                feedBack.ErrorMessage = Resources.BeginReadError;
                lock (connectionLocker)
                    logger.Error(Resources.BeginReadError);

                feedBack.State = ECommunicatorRequestState.CompleteWithError;
                return feedBack;
            }

            //First filter none Read input registers
            var registerList = registers.ToList();
            // WriteOnly registers are dropped, so they are never read.
            var readRegisters =
                registerList.Where(
                    register =>
                        register.AccessMode == ERegisterAccessMode.ReadWrite ||
                        register.AccessMode == ERegisterAccessMode.ReadOnly).ToList();
            var requestOperationDatas = CreateOperations(readRegisters, ECommunicatorRequestType.OnRead);

            // Enqueue comes before Set, so the woken queue thread finds the task.
            syncPriorityTaskQueue.Enqueue(new CommunicatorQueueTask(requestOperationDatas, feedBack, priority));
            eventWaitHandle.Set();

            return feedBack;
        }

        /// <summary>
        /// Turns registers into packets. RegistersSplitter groups their address, size and content,
        /// and each packet gets a request plus the trackers of the registers it covers. A register
        /// split over several packets shares one tracker among them, created with its number of
        /// parts, so its content is finished on the last part.
        /// </summary>
        private IEnumerable<CommunicatorQueueTaskOperationData> CreateOperations(IEnumerable<IRegister> registers, ECommunicatorRequestType requestType)
        {
            var requestDataList = new List<CommunicatorQueueTaskOperationData>();
            var registerList = registers.ToList();
            // Only registers not marked WriteOnly get trackers; a WriteOnly register is still sent
            // on a write but never gets its content copied afterwards.
            var writingRegisters = registerList.FindAll(x => x.AccessMode != ERegisterAccessMode.WriteOnly);

            var registersInfos =
                registerList.Select(
                    register => new RegisterInfo(register.Address, register.Size, register.Content)).ToList();

            // Rejects unknown request types before any splitting or request building.
            switch (requestType)
            {
                case ECommunicatorRequestType.OnWrite:
                case ECommunicatorRequestType.OnWriteCommand:
                    break;
                case ECommunicatorRequestType.OnRead:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
            }

            var registerGroups = RegistersSplitter.SplitRegisters(registersInfos, MaxReadWriteByteLength, false);

            var registerCompletedActionsInfos = new List<RegisterCompletedActionsInfo>();

            foreach (var packet in registerGroups)
            {
                var curPacketCompletedActionsInfos = new List<RegisterCompletedActionsInfo>();

                foreach (var registerInfo in packet.RegisterInfos)
                {
                    // Курсорим регистры у которых адрес и размер равен информации описывающую регистр
                    var foundRegisters =
                        writingRegisters.FindAll(x => x.Address == registerInfo.Address && x.Size == registerInfo.Size);

                    foreach (var foundRegister in foundRegisters)
                    {
                        // One tracker per register across all packets; Find by reference keeps a
                        // register from getting a second tracker in a later packet.
                        var foundInfo =
                            registerCompletedActionsInfos.Find(x => x.Register == foundRegister);

                        if (foundInfo == null)
                        {
                            var registerCompletedActionsInfo = new RegisterCompletedActionsInfo(foundRegister,
                                registerInfo.AmountSplitParts);
                            curPacketCompletedActionsInfos.Add(registerCompletedActionsInfo);
                            registerCompletedActionsInfos.Add(registerCompletedActionsInfo);
                        }
                        else
                        {
                            //Достаточно добавить уже найденный регистр.
                            if (!curPacketCompletedActionsInfos.Contains(foundInfo))
                            {
                                // Added once per packet, so PerformAction runs once per packet for
                                // that register.
                                curPacketCompletedActionsInfos.Add(foundInfo);
                            }
                        }
                    }
                }

                ICommunicatorRequest request;
                switch (requestType)
                {
                    case ECommunicatorRequestType.OnWrite:
                        request = GetWriteRequest(packet.Address, packet.Content, false);
                        break;
                    case ECommunicatorRequestType.OnWriteCommand:
                        request = GetWriteRequest(packet.Address, packet.Content, true);
                        break;
                    case ECommunicatorRequestType.OnRead:
                        request = GetReadRequest(packet.Address, packet.Size);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(requestType), requestType, null);
                }
                // packet.Address is kept so read replies are copied using the packet's start
                // address.
                requestDataList.Add(new CommunicatorQueueTaskOperationData(request, curPacketCompletedActionsInfos, packet.Address));
            }

            return requestDataList;
        }

        [Localizable(true)]
        public CommunicatorRequestCallback BeginWrite(IEnumerable<IRegister> registers, ECommunicatorRequestPriority priority, bool isCommand = false,
            Action<CommunicatorRequestCallback> writeStateChanged = null)
        {
            var requestType = isCommand ? ECommunicatorRequestType.OnWriteCommand : ECommunicatorRequestType.OnWrite;

            var feedBack = new CommunicatorRequestCallback(requestType);

            //Двойной лямбда метод. Для того, чтобы получать NotifyPropertyChange та пользователь подписался на событие при создании запроса на запись
            if (writeStateChanged != null)
                feedBack.PropertyChanged += (s, e) => writeStateChanged(feedBack);

            if (!IsConnected)
            {
                feedBack.ErrorMessage = Resources.BeginWriteError;
                lock (connectionLocker)
                    logger.Error(Resources.BeginWriteError);

                feedBack.State = ECommunicatorRequestState.CompleteWithError;
                return feedBack;
            }

            // Unlike BeginRead, no access-mode filter is applied here, so every register is split
            // and written.
            var requestOperationDatas = CreateOperations(registers, requestType);

            syncPriorityTaskQueue.Enqueue(new CommunicatorQueueTask(requestOperationDatas, feedBack, priority));
            eventWaitHandle.Set();

            return feedBack;
        }

        public void Dispose()
        {
            // Cancels queued tasks and closes the link before the queue thread is stopped.
            if (IsConnected) Disconnect();
            //Закрыть поток обработчика queue
            isHandleQueue = false;
            // Wakes the queue thread so it sees the cleared flag without waiting out the test
            // period.
            eventWaitHandle.Set();
        }

        public abstract string Name { get; }
    }
}

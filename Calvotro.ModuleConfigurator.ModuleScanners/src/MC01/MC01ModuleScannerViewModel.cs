/*
 * Searches the checked serial ports for MC01/03 adapters and, behind each adapter, for a module
 * whose exchange mode and bus address match a registered module layout. The constructor reduces
 * the registered layouts to distinct protocol and bus address pairs and offers every filtered port
 * with its box checked. BeginScan runs Scanning on a background task that reports through one
 * ScanningState. For each checked port, Scanning connects, confirms the adapter by an echoed
 * reset, then tries each pair in turn with reset, set mode, read mode and a connection test. The
 * first pair that answers and names a registered layout becomes that port's scan result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using NLog;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.ModuleScanner;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.ModuleScanners.MC01
{
    /// <summary>
    /// Вью модель для сканирования устройства
    /// </summary>
    public class MC01ModuleScannerViewModel : ViewModelBase, IModuleScanner
    {
        /// <summary>
        /// One distinct protocol and bus address pair to probe, with the names of all registered
        /// layouts that share it. ComPortName is filled only when a module is found, and ToString
        /// uses it for the result description.
        /// </summary>
        private class MC01ScanModuleInfo
        {
            public EMC01Mode Protocol { get; set; }
            public byte BusAddress { get; set; }
            public List<string> ModuleNames { get; set; }
            public string ComPortName { get; set; }
            public override string ToString()
            {
                return string.Format("Com port: {0}, Bus: {1}, Protocol: {2}", ComPortName, BusAddress, Protocol);
            }
        }

        /// <summary>
        /// Wraps the state so it can pass through the single object parameter that Task accepts.
        /// </summary>
        private class ScanningTaskArgs
        {
            public ScanningState ScanningState { get; set; }
        }

        public MC01ModuleScannerViewModel(IModuleLayoutsProvider configurationsProvider)
        {
            this.configurationsProvider = configurationsProvider;
            // moduleInfos is built from the provider only here, so the list of pairs probed by
            // this instance is fixed when it is constructed.
            moduleInfos = GetModuleInfos();
            UpdateComportNames();
        }

        /// <summary>
        /// Отмечаемые по имени com-порты
        /// </summary>
        public List<CheckableComport> CheckedComPortNames { get; set; }

        /// <summary>
        /// Начать сканирование устройства
        /// </summary>
        /// <param name="callbackState">делегат оповещения о статусе и ошибках</param>
        public void BeginScan(Action<ScanningState> callbackState)
        {
            // A new state is created on each call and starts as InProcess. The same object is
            // later updated both by Scanning and by the fault continuation.
            var scanningState = new ScanningState(callbackState){State = EScanState.InProcess};
            if (scanningState.IsCancellationRequest)
            {
                scanningState.State = EScanState.IsCanceled;
                return;
            }
            var scanningTaskArgs = new ScanningTaskArgs() { ScanningState = scanningState };
            // Scanning runs on a started task, so BeginScan returns at once and the outcome is
            // seen only through scanningState.
            scanningTask = new Task(Scanning, scanningTaskArgs);
            scanningTask.Start();
            // An exception in the scan ends it with an error instead of leaving it in process.
            scanningTask.ContinueWith(t =>
            {
                // InnerException is read because a faulted task wraps the thrown exception in an
                // AggregateException.
                scanningState.ErrorMessage = t.Exception.InnerException.Message;
                scanningState.State = EScanState.IsError;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Виждет модуля
        /// </summary>
        public Visual ScanSettingsWidget
        {
            // A new widget is built on every read, each one given this view model.
            get { return new MC01ModuleScannerSettingsWidget(this); }
        }

        /// <summary>
        /// Обновление имен com-портов
        /// </summary>
        private void UpdateComportNames()
        {
            // Replaces the list rather than clearing it. Every port from the controller's filtered
            // set starts checked, so a scan covers all of them unless some are unchecked.
            CheckedComPortNames = new List<CheckableComport>();
            foreach (var filteredComPort in SerialPortController.FilteredComPort)
            {
                CheckedComPortNames.Add(new CheckableComport { Name = filteredComPort.Name, IsChecked = true });
            }
        }

        private void Scanning(object scanningTaskArgs)
        {
            var scanningArgs = (ScanningTaskArgs) scanningTaskArgs;
            var scanningState = scanningArgs.ScanningState;
            // The count of checked ports is taken once before the loop and is the divisor for
            // Progress. With no checked port the loop is skipped, nothing is divided, and the scan
            // ends as IsSuccess.
            var portsCount = CheckedComPortNames.Count(x => x.IsChecked);
            var progress = 0;

            foreach (
                var comPortName in CheckedComPortNames.FindAll(x => x.IsChecked).Select(x => x.Name))
            {
                if (scanningState.IsCancellationRequest)
                {
                    scanningState.State = EScanState.IsCanceled;
                    return;
                }
                using (var controller = new SerialPortController(comPortName, 19200, 500, 500))
                {
                    // InitOrReconnect runs on its own task so that a port that hangs can be
                    // abandoned after 3000 ms instead of blocking the whole scan.
                    Task connectionStateTask = Task.Factory.StartNew(() => controller.InitOrReconnect());
                    try
                    {
                        if (!connectionStateTask.Wait(3000))
                        {
                            try
                            {
                                // Disposing a task that has not completed throws, which is why
                                // this call is wrapped and its error dropped.
                                connectionStateTask.Dispose();
                            }
                            catch
                            {
                                // ignored
                            }
                            throw new Exception("Время ожидания подключения к порту " + comPortName +
                                                " истекло, порт не будет сканирован.");
                        }
                        if (!controller.IsConnected)
                        {
                            throw new Exception(comPortName + " не был открыт по неизвестным причинам.");
                        }
                    }
                    catch (Exception excp)
                    {
                        // A port that times out or does not open reports its message and IsError,
                        // then the loop moves on to the next port without advancing Progress.
                        scanningState.ErrorMessage = excp.Message;
                        scanningState.State = EScanState.IsError;
                        continue;
                    }

                    var request = MC01Requests.GetResetModeRequest();
                    var response = controller.ExecuteCommand(request);
                    // An adapter counts as present when the first byte of the reply equals the
                    // first byte of the request. Otherwise the port is counted as done and only a
                    // message is set, leaving the state unchanged.
                    if ((response == null) || (response[0] != request.Data[0]))
                    {
                        scanningState.Progress = (int)Math.Ceiling(100.0 / portsCount * ++progress);
                        scanningState.ErrorMessage = "MC01/03 на " + comPortName + " не найден.";
                        continue;
                    }

                    // Получение списка зарегистрированных модулей в конфигураторе
                    IEnumerable<IModuleLayoutInfo> registeredModules = configurationsProvider.GetModuleLayoutInfos();
                    // Для каждого возможного вида MC01 пытаемся определить его с учетом режима обмена
                    foreach (MC01ScanModuleInfo moduleInfo in moduleInfos)
                    {
                        if (scanningState.IsCancellationRequest)
                        {
                            scanningState.State = EScanState.IsCanceled;
                            return;
                        }
                        // Сброс режима модуля
                        controller.ExecuteCommand(MC01Requests.GetResetModeRequest());

                        // Установка режима обмена
                        request = MC01Requests.GetSetModeRequest(moduleInfo.Protocol);
                        // The reset reply before this is not checked. Only the echo of the
                        // set-mode request decides whether this pair is tried further.
                        response = controller.ExecuteCommand(request);
                        if ((response == null) || (response[0] != request.Data[0]))
                        {
                            continue;
                        }

                        if (scanningState.IsCancellationRequest)
                        {
                            scanningState.State = EScanState.IsCanceled;
                            return;
                        }

                        // Reading the mode back is a second echo check before the bus is
                        // addressed. A null reply or a mismatch skips to the next pair.
                        request = MC01Requests.GetReadModeRequest();
                        response = controller.ExecuteCommand(request);
                        if ((response == null) || (response[0] != request.Data[0]))
                        {
                            continue;
                        }

                        if (scanningState.IsCancellationRequest)
                        {
                            scanningState.State = EScanState.IsCanceled;
                            return;
                        }

                        // Проверка связи с модулем по адресу на шине
                        request = MC01Requests.GetTestConnectionRequest(moduleInfo.BusAddress);
                        response = controller.ExecuteCommand(request);
                        // Only a reply that echoes the first byte counts as a module at
                        // BusAddress. Silence or a mismatch moves on to the next pair.
                        if ((response != null) && (response[0] == request.Data[0]))
                        {
                            // Names are matched against layouts re-read from the provider for this
                            // port, and names with no current layout are dropped. For example,
                            // names A and B with only B registered give a single layout.
                            var foundRegisteredModuleLayouts =
                                moduleInfo.ModuleNames.Select(
                                    moduleName => registeredModules.FirstOrDefault(x => x.Name == moduleName))
                                    .Where(moduleLayoutInfo => moduleLayoutInfo != null)
                                    .ToList();
                            // Если зарегистрированные модули не найдены, переходим к следующему
                            if (foundRegisteredModuleLayouts.Count <= 0)
                            {
                                continue;
                            }
                            // Если на проводе bluetooth модуль то игнорируем его
                            if (moduleInfo.BusAddress == mc03BlueToothAddress && moduleInfo.Protocol == mc03BlueToothProtocol)
                            {
                                continue;
                            }
                            // ComPortName is written into the shared moduleInfos entry. The
                            // description and the settings string copy it at this point, so a
                            // later port overwriting it does not change this result.
                            moduleInfo.ComPortName = comPortName;
                            scanningState.FoundModules.Add(new ScanResult(foundRegisteredModuleLayouts, moduleInfo.ToString(),
                                                      new CommunicationInfo{CommunicatorName = MC01Communicator.NameCommunicator,
                                                       Settings = string.Format("CurrentComPortName={0};Protocol={1};BusAddress={2};SelectedProtocol={3};",
                                                                                moduleInfo.ComPortName, moduleInfo.Protocol,
                                                                                moduleInfo.BusAddress, moduleInfo.Protocol)}));
                            // Stops after the first match, so at most one result is added per port
                            // even if several pairs would answer.
                            break;
                        }
                    }
                }
                // Worked example with 3 checked ports: 100.0 / 3 × 1 = 33.3, which rounds up to
                // 34, then 66.7 rounds up to 67, then 100. Rounding up means the last port always
                // reaches 100.
                scanningState.Progress = (int)Math.Ceiling(100.0 / portsCount * ++progress);
            }
            // Reached after every checked port has been tried, including ports that ended in
            // IsError, so an earlier IsError is replaced by IsSuccess here.
            scanningState.State = EScanState.IsSuccess;
        }

        private List<MC01ScanModuleInfo> GetModuleInfos()
        {
            var moduleInfos = new List<MC01ScanModuleInfo>();
            // Every registered layout is examined once, and only those with usable MC01 settings
            // contribute a pair.
            foreach (var moduleLayout in configurationsProvider.GetModuleLayoutInfos())
            {
                var communicationInfo =
                    moduleLayout.Communications.ToList().Find(
                        x => x.CommunicatorName == MC01Communicator.NameCommunicator);
                // A layout without an MC01 communication, or whose settings lack a protocol or bus
                // address, is sent to the catch by an empty exception. It is then only logged and
                // left out of the probe list. Any exception from parsing the settings ends the
                // same way.
                try
                {
                    if (communicationInfo == null)
                    {
                        throw new Exception();
                    }
                    EMC01Mode? protocol;
                    byte? busAddress;
                    int? additionalSetting;
                    MC01Communicator.InitializeModuleSettingsFromString(
                        communicationInfo.Settings, out protocol, out busAddress, out additionalSetting);
                    if (busAddress != null && protocol != null)
                    {
                        // Layouts are grouped by protocol and address. For example, two layouts at
                        // bus 5 with the same protocol become one entry holding both names, so
                        // that bus is probed once. A repeated name is not added twice.
                        var existModuleInfo =
                            moduleInfos.Find(x => x.BusAddress == busAddress && x.Protocol == protocol);
                        if (existModuleInfo == null)
                        {
                            moduleInfos.Add(new MC01ScanModuleInfo
                                {
                                    Protocol = protocol.Value,
                                    BusAddress = busAddress.Value,
                                    ModuleNames = new List<string> {moduleLayout.Name}
                                });
                        }
                        else
                        {
                            if (!existModuleInfo.ModuleNames.Contains(moduleLayout.Name))
                            {
                                existModuleInfo.ModuleNames.Add(moduleLayout.Name);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    logger.Error("Информация для сканирования модуля {0} не доступна", moduleLayout.Name);
                }
            }
            return moduleInfos;
        }

        #region Поля

        private readonly IModuleLayoutsProvider configurationsProvider;
        private readonly List<MC01ScanModuleInfo> moduleInfos;
        /// <summary>
        /// Holds the most recently started scan task.
        /// </summary>
        private Task scanningTask;
        /// <summary>
        /// Address and protocol of the MC03 Bluetooth module, which Scanning skips when reporting
        /// results.
        /// </summary>
        private readonly byte mc03BlueToothAddress = 0x7F;
        private readonly EMC01Mode mc03BlueToothProtocol = EMC01Mode.Modbus;
        /// <summary>
        /// Регистратор
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();


        #endregion

        #region IModuleScanner

        /// <summary>
        /// Имя сканера
        /// </summary>
        public string Name
        {
            // Fixed name reported through IModuleScanner.
            get { return "MC01/03"; }
        }

        #endregion

        /// <summary>
        /// Отмечаемый КОМ порт
        /// </summary>
        public class CheckableComport
        {
            /// <summary>
            /// Имя
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// Отмечен ли
            /// </summary>
            public bool IsChecked { get; set; }
        }
    }
}

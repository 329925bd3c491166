/*
 * Scans one serial port for Modbus devices at a chosen speed. The port and speed are restored from
 * the saved settings and saved again on each change. BeginScan runs Scanning on a background task,
 * and Scanning reports everything through the ScanningState. That pass opens the port with a
 * half-second limit, then sends an identity request to each address in turn and matches each
 * identifier against the known module layouts. Subclasses supply the communicator name, the
 * request and the two reply readers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.ModuleScanner;
using Calvotro.ModuleConfigurator.ModuleScanners.Properties;
using Calvotro.ModuleConfigurator.PortControllers;

namespace Calvotro.ModuleConfigurator.ModuleScanners
{
    public abstract class ModbusScannerBase : ViewModelBase, IModuleScanner
    {
        private readonly IModuleLayoutsProvider configurationsProvider;
        private string selectedComPortName;
        private int selectedSpeed;

        protected ModbusScannerBase(IModuleLayoutsProvider configurationsProvider)
        {
            this.configurationsProvider = configurationsProvider;
            this.ComPortInfos = new ObservableCollection<ComPortInfo>();
            // A missing or unparsable saved speed falls back to 4800. A parsed value is used even
            // if it is not one of SpeedSource's rates.
            this.selectedSpeed = int.TryParse(Settings.Default.LastSpeed, out int parsedSpeed) ? parsedSpeed : 4800;

            UpdateComPortNames();
            // The saved port is selected only if it is still in the freshly read list; otherwise
            // no port is selected.
            foreach (var comPort in ComPortInfos)
            {
                if (comPort.Name != Settings.Default.LastComPort)
                {
                    continue;
                }
                this.SelectedComPortName = comPort;
                break;
            }
        }

        public IEnumerable<int> SpeedSource
        {
            get
            {
                yield return 4800;
                yield return 9600;
                yield return 19200;
                yield return 38400;
                yield return 57600;
                yield return 115200;
                yield return 230400;
            }
        }
        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }
        public ComPortInfo SelectedComPortName
        {
            // The selection is stored as a name and looked up in the current collection. After
            // UpdateComPortNames replaces the list, the getter returns the matching new entry, or
            // null if that port is gone.
            get { return this.ComPortInfos.FirstOrDefault(c => c.Name == this.selectedComPortName); }
            set
            {
                // A null is ignored, so the stored name and the saved setting keep the last real
                // choice.
                if (value == null)
                {
                    return;
                }
                this.selectedComPortName = value.Name;
                Properties.Settings.Default.LastComPort = this.selectedComPortName;
                Properties.Settings.Default.Save();
            }
        }
        public int SelectedSpeed
        {
            get { return this.selectedSpeed; }
            set
            {
                this.selectedSpeed = value;
                Properties.Settings.Default.LastSpeed = this.selectedSpeed.ToString();
                Properties.Settings.Default.Save();
            }
        }
        protected abstract string CommunicatorName { get; }

        public abstract string Name { get; }

        public void BeginScan(Action<ScanningState> callbackState)
        {
            var scanningState = new ScanningState(callbackState)
            {
                State = EScanState.InProcess
            };
            // The scan runs on a background task; progress and results reach the caller only
            // through the ScanningState, an exception in it as an error.
            Task.Factory.StartNew(() => Scanning(scanningState)).ContinueWith(t =>
            {
                // t.Exception is an AggregateException, so the message shown comes from the
                // exception that Scanning threw.
                scanningState.ErrorMessage = t.Exception.InnerException.Message;
                scanningState.State = EScanState.IsError;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public Visual ScanSettingsWidget => new ModbusRTUScannerView(this);

        public void UpdateComPortNames()
        {
            // GetFilteredComPort has to run first, because it fills the FilteredComPort list that
            // is copied on the next line.
            SerialPortController.GetFilteredComPort();
            // The collection is replaced rather than refilled, so its change is raised for the view.
            this.ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.FilteredComPort);
            this.RaisePropertyChanged(nameof(this.ComPortInfos));
        }

        private void Scanning(ScanningState callbackState)
        {
            var layouts = configurationsProvider.GetModuleLayoutInfos();
            // The timeout shrinks as the speed rises: 9600 gives 4 + ceil(8.33) = 13, 4800 gives
            // 21 and 115200 gives 5.
            var timeout = 4 + (int)Math.Ceiling(80000d / selectedSpeed);
            using (var serialPortController = new SerialPortController(this.selectedComPortName, this.selectedSpeed, 500, timeout))
            {
                try
                {
                    // If the port cannot be opened, the error is reported and no address is
                    // probed.
                    TryOpenComPort(serialPortController);
                }
                catch (Exception ex)
                {
                    callbackState.ErrorMessage = ex.Message;
                    callbackState.State = EScanState.IsError;
                    return;
                }
                // Probes addresses 0 to 254. With a byte counter, a bound of <= 255 would wrap
                // back to 0 and never end.
                for (byte i = 0; i < 255; ++i)
                {
                    // Cancellation is checked only between addresses, so a request already sent
                    // finishes first.
                    if (callbackState.IsCancellationRequest)
                    {
                        callbackState.State = EScanState.IsCanceled;
                        return;
                    }
                    var request = GetIdentityInfoRequest(i);
                    var response = serialPortController.ExecuteCommand(request);
                    // In a Modbus RTU frame byte 1 is the function code. A reply counts only if it
                    // echoes the request's code; an exception reply sets its high bit and is
                    // skipped.
                    if (response != null && response[1] == request.Data[1])
                    {
                        string identifier;
                        try
                        {
                            // A reply that is too short for either reader still lists the module,
                            // with "--" in place of the missing value.
                            identifier = ExtractIdentifier(response);
                        }
                        catch (Exception)
                        {
                            identifier = "--";
                        }
                        string firmwareVersion;
                        try
                        {
                            firmwareVersion = ExtractFirmwareVersion(response);
                        }
                        catch (Exception)
                        {
                            firmwareVersion = "--";
                        }
                        // Matching is a substring test: identifier "12" also matches a layout
                        // named "112". A "--" identifier is matched the same way.
                        var foundLayouts = layouts.Where(x => x.Name.Contains(identifier)).ToArray();
                        var transport = new CommunicationInfo()
                        {
                            CommunicatorName = CommunicatorName,
                            Settings = $"ComPortSpeed={this.SelectedSpeed};ModuleAddress={i};ComPortName={this.selectedComPortName}"
                        };
                        var hardware = $"{Resources.Address}: {i} (0x{i:X2}), Ver: {firmwareVersion}";
                        // The raw identifier is shown only when no layout explains the module.
                        if (!foundLayouts.Any())
                        {
                            hardware += $", {Resources.ModuleIdentificator}: {identifier}";
                        }
                        callbackState.FoundModules.Add(new ScanResult(foundLayouts, hardware, transport));
                    }
                    // Progress is taken after each address: i=127 gives about 49.8, and the last
                    // address gives about 99.6. The success state that follows marks completion.
                    callbackState.Progress = 100.0 / 255 * i;
                }
                callbackState.State = EScanState.IsSuccess;
            }
        }

        private void TryOpenComPort(IPortController serialPortController)
        {
            // InitOrReconnect runs on its own thread so that a hanging open can be cut off after
            // 500 ms rather than blocking the scan.
            var thread = new Thread(serialPortController.InitOrReconnect);
            thread.Start();
            if (!thread.Join(500))
            {
                try
                {
                    // Any failure to abort is swallowed, so the timeout exception below is the
                    // error reported.
                    thread.Abort();
                }
                catch
                {
                    // ignored
                }
                throw new Exception(this.selectedComPortName + " не был открыт за пол секунды, порт не будет сканирован.");
            }
            // An open that returned in time but left the port disconnected is reported as the port
            // being busy.
            if (!serialPortController.IsConnected)
            {
                throw new Exception(this.selectedComPortName + " занят.");
            }
        }

        protected abstract PortControllerRequestBase GetIdentityInfoRequest(byte busAddress);

        /// <summary>
        /// Each reader may throw on a short reply; Scanning catches this and shows "--".
        /// </summary>
        protected abstract string ExtractIdentifier(byte[] response);

        protected abstract string ExtractFirmwareVersion(byte[] response);
    }
}

/*
 * Provides the Modbus RTU settings panel: it owns a ModbusRtuCommunicator, offers port, speed and
 * address lists for binding, and passes each selection to the communicator and to saved
 * application settings. The constructor fills the port list before restoring saved choices,
 * because the saved port name is matched against that list. The address and port setters save
 * settings at once, so restoring them at startup writes the same values back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator.Properties;
using Calvotro.ModuleConfigurator.PortControllers;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator
{
    /// <summary>
    /// Exporting as IPlugin lets MEF composition discover this widget.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class ModbusRtuCommunicatorWidget : CommunicatorWidgetBase
    {
        public ModbusRtuCommunicatorWidget()
        {
            // The communicator must exist before SetLastSettings, which writes every restored
            // value through it.
            communicator = new ModbusRtuCommunicator();
            ComPortInfos = new ObservableCollection<ComPortInfo>();
            UpdateComPortNames();
            SetLastSettings();
        }


        /// <summary>
        /// Sets default and application's settings from ModbusRtuCommunicatorWidget.settings file
        /// </summary>
        private void SetLastSettings()
        {
            // Only an exact match with the saved port name is selected; assigning through the
            // setter saves that name again.
            foreach (var portInfo in ComPortInfos)
            {
                if (portInfo.Name != Settings.Default.LastComPort)
                    continue;

                SelectedComPortName = portInfo;
                break;
            }

            // Falls back to the first listed port only when the communicator has no port name;
            // with an empty list nothing is chosen.
            if (string.IsNullOrEmpty(communicator.ComPortName) && ComPortInfos.Any())
                SelectedComPortName = ComPortInfos[0];

            //Get last address from settings
            SelectedAddress = ParseAddress(Settings.Default.LastAddress) != null ? Settings.Default.LastAddress : "1 (0x01)";

            // Speed goes to the communicator directly rather than through SelectedSpeed, so
            // restoring it does not save settings.
            int speed;
            if (Settings.Default.LastSpeed != null && int.TryParse(Settings.Default.LastSpeed, out speed))
                communicator.ComPortSpeed = speed;
            else
                communicator.ComPortSpeed = 19200;
        }

        /// <summary>
        /// Gets number value from string formatted: "{0} (0x{1:X2})" from widget's settings key
        /// </summary>
        /// <returns>byte? - number if fine and null if there is some errors</returns>
        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                // Empty text or text without "0x" yields address 1 rather than null, so only a
                // malformed hex part makes the result null.
                if (string.IsNullOrEmpty(strAddress) || !strAddress.Contains("0x"))
                    return 1;

                // Takes the two characters after "0x" as hex: "14 (0x0E)" gives "0E", which parses
                // to 14.
                return byte.Parse(strAddress.Substring(strAddress.IndexOf("0x", StringComparison.Ordinal) + 2, 2), NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                return null;
            }
        }

        public static System.Collections.Generic.IEnumerable<int> SpeedSource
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

        public int SelectedSpeed
        {
            get => communicator.ComPortSpeed;
            set
            {
                communicator.ComPortSpeed = value;
                Settings.Default.LastSpeed = communicator.ComPortSpeed.ToString();
                Settings.Default.Save();
            }
        }

        public override ICommunicator Communicator => communicator;

        public static System.Collections.Generic.IEnumerable<string> AddressesSource
        {
            get
            {
                // Entries use the format ParseAddress expects, from "1 (0x01)" to "255 (0xFF)", so
                // any choice parses back to its byte.
                for (int i = 1; i <= 0xFF; i++)
                    yield return $"{i} (0x{i:X2})";
            }
        }

        private string selectedAddress;

        /// <summary>
        /// Address settings string in format: "{0} (0x{1:X2})", where {0} is a decimal address value, {1} - hexadecimal, ex. "14 (0x0E)"
        /// </summary>
        public string SelectedAddress
        {
            get => selectedAddress;
            set
            {
                selectedAddress = value;
                var address = ParseAddress(selectedAddress);
                // A null parse keeps the previous module address, while the text itself is still
                // stored and saved.
                communicator.ModuleAddress = address ?? communicator.ModuleAddress;
                RaisePropertyChanged(nameof(SelectedAddress));

                Settings.Default.LastAddress = selectedAddress;
                Settings.Default.Save();
            }
        }

        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }

        public ComPortInfo SelectedComPortName
        {
            // Derived from the communicator's port name, so it is null when that port is absent
            // from the current list.
            get => ComPortInfos.FirstOrDefault(c => c.Name == communicator.ComPortName);
            set
            {
                // Null is ignored, so a cleared selection leaves the communicator's port
                // unchanged.
                if (value == null)
                    return;

                communicator.ComPortName = value.Name;

                Settings.Default.LastComPort = communicator.ComPortName;
                Settings.Default.Save();
            }
        }

        private readonly ModbusRtuCommunicator communicator;

        public void UpdateComPortNames()
        {
            SerialPortController.GetFilteredComPort();
            // The collection is replaced rather than refilled, so this notification is what lets
            // bindings see the new instance.
            ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.FilteredComPort);
            RaisePropertyChanged(nameof(ComPortInfos));
        }

        public override void UpdateView()
        {
            RaisePropertyChanged(nameof(SelectedComPortName));
            RaisePropertyChanged(nameof(SelectedSpeed));
            // Rebuilds the address text from the communicator's value in the list format; the
            // setter also saves it.
            SelectedAddress = $"{communicator.ModuleAddress} (0x{communicator.ModuleAddress:X2})";
        }

        public override string Name => Communicator.Name;

        public override string Title => "Modbus RTU";

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new ModbusRtuSettingsView();
        }
    }
}

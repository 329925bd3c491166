/*
 * Exported as an IPlugin, this settings widget owns one ModbusRtuCalvotroCommunicator and exposes
 * its port, speed and module address as bindable properties. Each setter passes the value to the
 * communicator and saves it to application settings at once. The constructor restores the saved
 * values, so choices carry over between runs. The port list comes from
 * SerialPortController.FilteredComPort and is rebuilt when the settings view's handlers ask for
 * it.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator.Properties;
    using Calvotro.ModuleConfigurator.Interfaces.Communicators;
    using Calvotro.ModuleConfigurator.Interfaces.Plugins;
    using Calvotro.ModuleConfigurator.PortControllers;

    [Export(typeof(IPlugin))]
    public class ModbusRtuCalvotroCommunicatorWidget : CommunicatorWidgetBase
    {
        private readonly ModbusRtuCalvotroCommunicator communicator;
        private string selectedAddress;

        public ModbusRtuCalvotroCommunicatorWidget()
        {
            this.communicator = new ModbusRtuCalvotroCommunicator();
            this.ComPortInfos = new ObservableCollection<ComPortInfo>();

            // The port list must be filled before SetLastSettings, which looks up the saved port
            // in it.
            this.UpdateComPortNames();
            this.SetLastSettings();
        }

        private void SetLastSettings()
        {
            int lastSpeed;

            foreach (var com in this.ComPortInfos)
            {
                if (com.Name == Settings.Default.LastComPort)
                {
                    this.SelectedComPortName = com;
                    break;
                }
            }

            // Falls back to the first listed port only when the communicator has no port name and
            // at least one port was found.
            if (string.IsNullOrEmpty(this.communicator.ComPortName) && this.ComPortInfos.Any())
            {
                this.SelectedComPortName = this.ComPortInfos[0];
            }
            
            // A saved address that ParseAddress can't read is replaced by module 1, written in the
            // form AddressesSource produces; the setter saves it again.
            this.SelectedAddress = ParseAddress(Settings.Default.LastAddress).HasValue ? Settings.Default.LastAddress : "1 (0x01)";
            // A missing or non-numeric saved speed falls back to 19200.
            if (Settings.Default.LastSpeed != null && int.TryParse(Settings.Default.LastSpeed, out lastSpeed))
            {
                this.communicator.ComPortSpeed = lastSpeed;
            }
            else
            {
                this.communicator.ComPortSpeed = 19200;
            }
        }

        /// <summary>
        /// Parses the two hex digits after the first "0x": "17 (0x11)" gives 17. Any exception,
        /// including one from a null string or too few characters, gives null.
        /// </summary>
        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                return byte.Parse(
                    strAddress.Substring(strAddress.IndexOf("0x", StringComparison.Ordinal) + 2, 2),
                    System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                return null;
            }
        }

        public static IEnumerable<int> SpeedSource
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
            get { return this.communicator.ComPortSpeed; }
            set
            {
                this.communicator.ComPortSpeed = value;

                // Saves the speed read back from the communicator, not the value that was passed
                // in.
                Settings.Default.LastSpeed = this.communicator.ComPortSpeed.ToString();
                Settings.Default.Save();
            }
        }

        public override ICommunicator Communicator
        {
            get { return this.communicator; }
        }

        public static IEnumerable<string> AddressesSource
        {
            get
            {
                for (var i = 1; i <= 255; i++)
                {
                    // Decimal then hex, e.g. 10 becomes "10 (0x0A)"; ParseAddress depends on this
                    // form.
                    yield return string.Format("{0} (0x{1:X2})", i, i);
                }
            }
        }

        public string SelectedAddress
        {
            get { return this.selectedAddress; }
            set
            {
                this.selectedAddress = value;
                // An unparsable string keeps the previous module address, but it is still stored
                // and saved.
                this.communicator.ModuleAddress = ParseAddress(this.selectedAddress) ?? this.communicator.ModuleAddress;
                this.RaisePropertyChanged("SelectedAddress");

                Settings.Default.LastAddress = this.selectedAddress;
                Settings.Default.Save();
            }
        }

        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }

        public ComPortInfo SelectedComPortName
        {
            // Found by name in the current list, so it is null when the communicator's port is not
            // listed.
            get { return this.ComPortInfos.FirstOrDefault(c => c.Name == this.communicator.ComPortName); }
            set
            {
                if (value == null)
                {
                    return;
                }

                this.communicator.ComPortName = value.Name;

                Settings.Default.LastComPort = this.communicator.ComPortName;
                Settings.Default.Save();
            }
        }

        public void UpdateComPortNames()
        {
            // Replaces the collection instead of refilling it, so the notification below is what
            // makes bindings show the new list.
            this.ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.FilteredComPort);
            this.RaisePropertyChanged("ComPortInfos");
        }

        public override void UpdateView()
        {
            this.RaisePropertyChanged("SelectedSpeed");
            this.RaisePropertyChanged("SelectedComPortName");
            // Setting it through the setter reformats the communicator's address, e.g. 17 becomes
            // "17 (0x11)", raises the change and saves it.
            this.SelectedAddress = string.Format("{0} (0x{1:X2})", this.communicator.ModuleAddress, this.communicator.ModuleAddress);
        }

        public override string Name
        {
            get { return this.Communicator.Name; }
        }

        public override string Title
        {
            get { return "Calvotro Modbus RTU"; }
        }

        public override ECommunicatorWidgetMode DisplayMode { get; set; }

        protected override ResourceDictionary GetResourceDictionary()
        {
            return new ModbusRTUCalvotroSettingsView();
        }
    }
}

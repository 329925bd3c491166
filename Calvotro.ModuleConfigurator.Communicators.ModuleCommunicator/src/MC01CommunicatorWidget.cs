/*
 * Exposes one MC01Communicator to a WPF view as an exported plugin, with bindable COM port, bus
 * address and protocol choices. Each choice is written into the communicator and saved to the user
 * settings as soon as it is set. The constructor restores the last saved choices through the same
 * setters. DisplayMode switches between editable protocol and address fields in Connect mode and a
 * read-only summary otherwise, raising change notifications for visibility properties that have
 * none of their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Calvotro.ModuleConfigurator.Communicators.CommunicatorBase;
using Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Enums;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.PortControllers;
using Resources = Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Properties.Resources;
using Settings = Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator.Properties.Settings;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    [Export(typeof(IPlugin))]
    public class MC01CommunicatorWidget : CommunicatorWidgetBase
    {
        private readonly MC01Communicator communicator;

        private ECommunicatorWidgetMode displayMode;

        private EMC01Mode selectedProtocol;
        private string selectedBusAddress;

        public MC01CommunicatorWidget()
        {
            // Starts at I2C1 and address 0; the settings restore below overwrites the address and,
            // when a saved protocol parses, the protocol.
            communicator = new MC01Communicator(EMC01Mode.I2C1, 0x00);
            ComPortInfos = new ObservableCollection<ComPortInfo>();
            // The port list must be loaded before the saved port can be matched against it.
            UpdateComPortNames();
            foreach (var currentComPortInfo in ComPortInfos)
            {
                if (currentComPortInfo.Name == Settings.Default.LastComPort)
                {
                    SelectedComPortName = currentComPortInfo;
                    break;
                }
            }
            // The first listed port is used only when no saved port matched; going through the
            // setter also saves it as the last port.
            if (string.IsNullOrEmpty(communicator.CurrentComPortName) && ComPortInfos.Any())
            {
                SelectedComPortName = ComPortInfos[0];
            }
            // A saved address must be longer than three characters and hex after its first two:
            // 0x1F passes, while 0x1 and 0x100 fall back to 0x01.
            if (!string.IsNullOrEmpty(Settings.Default.LastBusAddress) && Settings.Default.LastBusAddress.Length > 3 && byte.TryParse(Settings.Default.LastBusAddress.Substring(2), NumberStyles.AllowHexSpecifier, null, out _))
            {
                SelectedBusAddress = Settings.Default.LastBusAddress;
            }
            else
            {
                SelectedBusAddress = "0x01";
            }
            EMC01Mode eMc01Mode;
            // When no saved protocol parses, the setter is not called and the communicator keeps
            // I2C1.
            if (!string.IsNullOrEmpty(Settings.Default.LastProtocol) && Enum.TryParse(Settings.Default.LastProtocol, out eMc01Mode))
            {
                SelectedProtocol = eMc01Mode;
            }
            DisplayMode = ECommunicatorWidgetMode.Disconnect;
        }

        #region Overrides

        public override ICommunicator Communicator
        {
            get { return communicator; }
        }

        public override string Name
        {
            get { return Communicator.Name; }
        }

        public ObservableCollection<ComPortInfo> ComPortInfos { get; private set; }

        public ComPortInfo SelectedComPortName
        {
            // Nothing is stored here; the selection is found by the communicator's port name and
            // is null when that name is not listed.
            get { return ComPortInfos.FirstOrDefault(c => c.Name == communicator.CurrentComPortName); }
            set
            {
                // A null selection leaves the port and the saved setting unchanged.
                if (value == null) return;
                communicator.CurrentComPortName = value.Name;
                Settings.Default.LastComPort = communicator.CurrentComPortName;
                Settings.Default.Save();
            }
        }

        public void UpdateComPortNames()
        {
            SerialPortController.GetFilteredComPort();
            // The collection is replaced rather than refilled, and the property setter raises
            // nothing, so the change is announced by hand.
            ComPortInfos = new ObservableCollection<ComPortInfo>(SerialPortController.FilteredComPort);
            RaisePropertyChanged("ComPortInfos");
        }

        [Localizable(true)]
        public string AdditionalInfo
        {
            get
            {
                var stringBuilder = new StringBuilder();
                // Formatted with two hex digits, so address 5 shows as 0x05.
                stringBuilder.Append($"{Resources.AddressOnBus}: 0x{communicator.BusAddress:X2}");
                stringBuilder.AppendLine();
                stringBuilder.Append($"{Resources.Protocol}: {communicator.Protocol}");
                return stringBuilder.ToString();
            }
        }

        public override void UpdateView()
        {
            RaisePropertyChanged("SelectedComPortName");
            // Through the setters, so the view shows what the settings wrote into the communicator.
            SelectedBusAddress = $"0x{communicator.BusAddress:X2}";
            SelectedProtocol = communicator.Protocol;
        }

        public override string Title
        {
            get { return "MC01/MC03"; }
        }

        public static IEnumerable<EMC01Mode> ProtocolSource
        {
            get
            {
                yield return EMC01Mode.I2C1;
                yield return EMC01Mode.I2C2;
                yield return EMC01Mode.SPI;
            }
        }

        public EMC01Mode SelectedProtocol
        {
            get
            {
                return selectedProtocol;
            }
            set
            {
                selectedProtocol = value;
                communicator.Protocol = selectedProtocol;
                RaisePropertyChanged("SelectedProtocol");
                // AdditionalInfo is computed from the communicator, so it is refreshed whenever
                // protocol or address changes.
                RaisePropertyChanged("AdditionalInfo");
                Settings.Default.LastProtocol = selectedProtocol.ToString();
                Settings.Default.Save();
            }
        }

        public static IEnumerable<string> BusAddressesSource
        {
            get
            {
                // Offers 0x01 through 0xFF; 0x00 is not listed.
                for (var i = 1; i < 256; i++)
                    yield return $"0x{i:X2}";
            }
        }

        public string SelectedBusAddress
        {
            get
            {
                return selectedBusAddress;
            }
            set
            {
                selectedBusAddress = value;
                // The value needs a two-character prefix followed by hex: 0x1F parses to 31, a
                // bare 0x gives an empty string and FormatException, and 0x100 throws
                // OverflowException.
                communicator.BusAddress = byte.Parse(selectedBusAddress.Substring(2), NumberStyles.AllowHexSpecifier);
                RaisePropertyChanged("SelectedBusAddress");
                RaisePropertyChanged("AdditionalInfo");
                Settings.Default.LastBusAddress = selectedBusAddress;
                Settings.Default.Save();
            }
        }

        public Visibility BusAddressSettingVisibility { get; private set; }

        public Visibility ProtocolSettingVisibility { get; private set; }

        public Visibility AdditionalInfoVisibility { get; private set; }

        public sealed override ECommunicatorWidgetMode DisplayMode
        {
            get { return displayMode; }
            set
            {
                displayMode = value;
                // Connect shows the editable protocol and address; every other mode hides them and
                // shows the summary.
                switch (displayMode)
                {
                    case ECommunicatorWidgetMode.Connect:
                        ProtocolSettingVisibility = Visibility.Visible;
                        BusAddressSettingVisibility = Visibility.Visible;
                        AdditionalInfoVisibility = Visibility.Collapsed;
                        break;
                    default:
                        ProtocolSettingVisibility = Visibility.Collapsed;
                        BusAddressSettingVisibility = Visibility.Collapsed;
                        AdditionalInfoVisibility = Visibility.Visible;
                        break;
                }
                // The visibility properties have private setters without notification, so each one
                // is announced here.
                RaisePropertyChanged("ProtocolSettingVisibility");
                RaisePropertyChanged("BusAddressSettingVisibility");
                RaisePropertyChanged("AdditionalInfoVisibility");
            }
        }

        protected override ResourceDictionary GetResourceDictionary()
        {
            // A new view instance is created on each call.
            return new MC01CommunicatorWidgetView();
        }

        #endregion
    }
}

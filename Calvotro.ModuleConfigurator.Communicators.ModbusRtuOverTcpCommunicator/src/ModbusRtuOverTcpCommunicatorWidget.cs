using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator.Properties;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRtuOverTcpCommunicator
{
    /// <summary>
    /// Представляет компонент пользовательского интерфейса, который позволяет настроить
    /// канал связи Modbus RTU поверх TCP с модулями.
    /// </summary>
    [Export(typeof(IPlugin))]
    public class ModbusRtuOverTcpCommunicatorWidget : CommunicatorWidgetBase
    {
        private readonly ModbusRtuOverTcpCommunicator communicator;
        private string selectedAddress;

        /// <summary>
        /// .ctor. Определяет коммуникатор и инициализатор.
        /// </summary>
        public ModbusRtuOverTcpCommunicatorWidget()
        {
            communicator = new ModbusRtuOverTcpCommunicator();
            // This must run after the communicator is created, because the property setters
            // forward to it.
            SetLastSettings();
        }

        private void SetLastSettings()
        {
            // A missing saved IP falls back to loopback. The port is taken as stored, with no
            // check.
            communicator.IpAddress = Settings.Default.LastIpAddress ?? "127.0.0.1";
            communicator.IpPort = Settings.Default.LastIpPort;
            // Установка последнего использованного адреса модуля.
            SelectedAddress = ParseAddress(Settings.Default.LastAddress) != null
                                  ? Settings.Default.LastAddress
                                  : "1 (0x01)"; // Адрес модуля по умолчанию;
        }

        #region Selection

        ///<summary> Выбранный IP-адрес устройства </summary>
        public string SelectedIpAddress
        {
            get { return communicator.IpAddress; }
            set
            {
                communicator.IpAddress = value;
                Settings.Default.LastIpAddress = value;
                Settings.Default.Save();
            }
        }

        ///<summary> Выбранный IP-порт устройства </summary>
        public int SelectedIpPort
        {
            get { return communicator.IpPort; }
            set
            {
                communicator.IpPort = value;
                Settings.Default.LastIpPort = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Выбранный адрес модуля.
        /// </summary>
        public string SelectedAddress
        {
            get { return selectedAddress; }
            set
            {
                selectedAddress = value;
                // If the string cannot be parsed, the previous module address is kept, while the
                // text is still stored and saved.
                communicator.ModuleAddress = ParseAddress(selectedAddress) ?? communicator.ModuleAddress;
                RaisePropertyChanged("SelectedAddress");

                // Every change is written to user settings at once, so the last choice survives a
                // restart.
                Settings.Default.LastAddress = selectedAddress;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Источник данных выбора адреса устройства (1, 2,.. 255).
        /// </summary>
        public static IEnumerable<string> AddressesSource
        {
            get
            {
                // Addresses are listed from 1 to 255. Broadcast address 0 is never offered.
                for (int i = 1; i <= 255; i++)
                    yield return string.Format("{0} (0x{1:X2})", i, i);
            }
        }

        /// <inheritdoc/>
        public override void UpdateView()
        {
            RaisePropertyChanged("SelectedIpAddress");
            RaisePropertyChanged("SelectedIpPort");
            // This reformats the communicator's address into the same "N (0xHH)" form as
            // AddressesSource, so the list selection matches.
            SelectedAddress = string.Format("{0} (0x{1:X2})", communicator.ModuleAddress, communicator.ModuleAddress);
        }

        #endregion

        /// <inheritdoc />
        public override string Name
        {
            get { return Communicator.Name; }
        }

        /// <inheritdoc/>
        public override ICommunicator Communicator
        {
            get { return communicator; }
        }

        /// <inheritdoc/>
        public override string Title
        {
            get { return "Modbus RTU over TCP"; }
        }

        /// <summary>
        /// Извлекает из строки strAddress значение адреса устройства.
        /// </summary>
        /// <param name="strAddress">Строка, которая может содержать адрес устройства в 16-ричном формате.</param>
        /// <returns>Адрес устройства; 1, если строка пуста или не содержит "0x"; null при ошибке разбора.</returns>
        private static byte? ParseAddress(string strAddress)
        {
            try
            {
                // Empty text, or text without "0x", is treated as address 1, not as an error.
                if (string.IsNullOrEmpty(strAddress) || !strAddress.Contains("0x"))
                    return 1;
                int x = strAddress.IndexOf("0x", StringComparison.Ordinal);
                // Exactly two hex digits after "0x" are read. "1 (0x01)" gives 1; a shorter tail
                // throws and yields null.
                return byte.Parse(strAddress.Substring(x + 2, 2), NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                return null;
            }
        }

        /// <inheritdoc/>
        protected override ResourceDictionary GetResourceDictionary()
        {
            // A new dictionary is built on each call, holding the settings view's XAML resources.
            return new ModbusRtuOverTcpSettingsView();
        }
    }
}

/*
 * Code-behind for the settings resource dictionary: opening the port drop-down or clicking the
 * button both refresh the widget's port list.
 */
using System.Windows;
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCommunicator
{
    /// <summary>
    /// Interaction logic for ModbusRtuSettingsView.xaml
    /// </summary>
    public partial class ModbusRtuSettingsView : ResourceDictionary
    {
        public ModbusRtuSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender's Tag must hold the ModbusRtuCommunicatorWidget, or the cast fails.
        /// </summary>
        private void ComboBox_OnDropDownOpened(object sender, System.EventArgs e)
        {
            ((ModbusRtuCommunicatorWidget)((ComboBox)sender).Tag).UpdateComPortNames();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            ((ModbusRtuCommunicatorWidget)((Button)sender).Tag).UpdateComPortNames();
        }
    }
}

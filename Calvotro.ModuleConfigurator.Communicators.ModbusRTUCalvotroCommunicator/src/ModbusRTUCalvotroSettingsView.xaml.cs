/*
 * Code-behind for a WPF resource dictionary whose two handlers both refresh the serial port list.
 * Each handler reads the widget from the sender's Tag, so the templates must set Tag on the
 * ComboBox and on the button to a ModbusRtuCalvotroCommunicatorWidget, or the cast throws.
 */
namespace Calvotro.ModuleConfigurator.Communicators.ModbusRTUCalvotroCommunicator
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public partial class ModbusRTUCalvotroSettingsView : ResourceDictionary
    {
        public ModbusRTUCalvotroSettingsView()
        {
            this.InitializeComponent();
        }

        private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            var widget = (ModbusRtuCalvotroCommunicatorWidget)((ComboBox)sender).Tag;

            widget.UpdateComPortNames();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var widget = (ModbusRtuCalvotroCommunicatorWidget)((ButtonBase)sender).Tag;

            widget.UpdateComPortNames();
        }
    }
}

/*
 * Reloads the widget's COM port list when the port drop-down opens or a button is clicked, through
 * the widget held in the sender's Tag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Calvotro.ModuleConfigurator.Communicators.ModuleCommunicator
{
    public partial class MC01CommunicatorWidgetView
    {
        public MC01CommunicatorWidgetView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender's Tag must hold the MC01CommunicatorWidget, or the cast throws.
        /// </summary>
        private void ComboBox_OnDropDownOpened(object sender, System.EventArgs e)
        {
            ((MC01CommunicatorWidget)((ComboBox)sender).Tag).UpdateComPortNames();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            ((MC01CommunicatorWidget)((ButtonBase)sender).Tag).UpdateComPortNames();
        }
    }
}

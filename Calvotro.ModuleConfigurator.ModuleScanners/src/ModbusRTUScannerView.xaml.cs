/*
 * Code-behind for the port and speed settings view shared by every ModbusScannerBase scanner.
 */
using System;
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.ModuleScanners.MC01;

namespace Calvotro.ModuleConfigurator.ModuleScanners
{
    /// <summary>
    /// Interaction logic for ModbusRTUScannerView.xaml
    /// </summary>
    public partial class ModbusRTUScannerView : UserControl
    {
        public ModbusRTUScannerView(ModbusScannerBase model)
        {
            this.ViewModel = model;
            InitializeComponent();
        }

        public ModbusScannerBase ViewModel { get; }

        /// <summary>
        /// The port list is rebuilt each time the drop-down opens, so ports that appeared or
        /// disappeared since the last refresh are reflected.
        /// </summary>
        private void ComboBox_OnDropDownOpened(object sender, EventArgs e)
        {
            ViewModel.UpdateComPortNames();
        }
    }
}

/*
 * Hosts the calibration form and keeps the view model it was given, so the markup can reach it.
 */
using Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationDC.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationDC
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MK32CalibrationDCView.xaml
    /// </summary>
    public partial class Mk32CalibrationDcView : UserControl
    {
        public Mk32CalibrationDcView(Mk32CalibrationDcViewModel viewModel)
        {
            // The view model is stored before InitializeComponent, so it is already set when the
            // markup loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Mk32CalibrationDcViewModel ViewModel { get; }
    }
}

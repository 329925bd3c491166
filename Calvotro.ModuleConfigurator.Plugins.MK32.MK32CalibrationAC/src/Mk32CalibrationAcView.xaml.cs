/*
 * WPF user control for the calibration page that holds the view model passed to it; ViewModel is
 * assigned before InitializeComponent, so it is already set while the XAML content is built.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationAC
{
    /// <summary>
    /// Interaction logic for Mk32CalibrationAcView.xaml
    /// </summary>
    public partial class Mk32CalibrationAcView : UserControl
    {
        public Mk32CalibrationAcView(Mk32CalibrationAcViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Mk32CalibrationAcViewModel ViewModel { get; }
    }
}

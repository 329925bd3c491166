/*
 * Hosts the measurement-results markup and exposes the injected view model as a property, assigned
 * before InitializeComponent so it is already set while the markup loads.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22MeasurementResults
{
    /// <summary>
    /// Interaction logic for MK22MeasurementResultsView.xaml
    /// </summary>
    public partial class MK22MeasurementResultsView : UserControl
    {
        public MK22MeasurementResultsView(MK22MeasurementResultsViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MK22MeasurementResultsViewModel ViewModel { get; }
    }
}

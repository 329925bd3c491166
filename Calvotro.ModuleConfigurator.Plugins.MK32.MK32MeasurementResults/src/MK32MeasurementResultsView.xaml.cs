/*
 * Code-behind for a user control that takes its view model through the constructor, stores it
 * before InitializeComponent loads the markup, and exposes it as a read-only property.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32MeasurementResults
{
    /// <summary>
    /// Interaction logic for MK32MeasurementResultsView.xaml
    /// </summary>
    public partial class MK32MeasurementResultsView : UserControl
    {
        public MK32MeasurementResultsView( MK32MeasurementResultsViewModel viewModel )
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MK32MeasurementResultsViewModel ViewModel { get; }
    }
}

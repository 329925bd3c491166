using System.Windows;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Templates of the measurement browser and its items.
    /// </summary>
    public partial class MeasurementsBrowserView : ResourceDictionary
    {
        public MeasurementsBrowserView(MeasurementBrowserViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MeasurementBrowserViewModel ViewModel { get; }
    }
}

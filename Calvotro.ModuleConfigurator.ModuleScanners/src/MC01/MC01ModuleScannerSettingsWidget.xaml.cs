/*
 * Code-behind for the MC01 scanner settings control, which exposes the view model it was given.
 */
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.ModuleScanners.MC01
{
    /// <summary>
    ///     Interaction logic for MC01ModuleScannerSettingsWidget.xaml
    /// </summary>
    public partial class MC01ModuleScannerSettingsWidget : UserControl
    {
        public MC01ModuleScannerSettingsWidget(MC01ModuleScannerViewModel model)
        {
            // ViewModel is assigned before InitializeComponent, so it is already set while the
            // XAML loads.
            ViewModel = model;
            InitializeComponent();
        }

        public MC01ModuleScannerViewModel ViewModel { get; }
    }
}

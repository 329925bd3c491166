/*
 * Hosts the WPF user control for the measurement results screen, built around a view model passed
 * in by the caller.
 */
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults.Properties;
using Calvotro.ModuleConfigurator.Common.Styles;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults
{
    /// <summary>
    /// Interaction logic for Mk11MeasurementResultsview.xaml
    /// </summary>
    public partial class Mk11MeasurementResultsView : UserControl
    {
        #region Constructor
        public Mk11MeasurementResultsView(Mk11MeasurementResultsViewModel viewModel)
        {
            // Set before InitializeComponent because ViewModel is get-only and raises no change
            // notice, so XAML that reads it must find it already set.
            ViewModel = viewModel;
            InitializeComponent();
        }


        #endregion 


        #region Properties

        public Mk11MeasurementResultsViewModel ViewModel { get; }
        #endregion
    }
}

/*
 * Code-behind for the user control that shows the analysis-and-spectrum view. Its constructor
 * receives the view model, which builds a new instance of this control each time its View property
 * is read.
 */
#region Using Directives

using System.Windows.Controls;
using JetBrains.Annotations;

#endregion

namespace Calvotro.ModuleConfigurator.Plugins.Common.MK20МК30МК32AnalysisAndSpectrum
{
    /// <summary>
    ///     Interaction logic for MK20MK30MK32AnalysisAndSpectrumView.xaml
    /// </summary>
    public partial class MK20MK30MK32AnalysisAndSpectrumView : UserControl
    {

        public Mk20Mk30Mk32AnalysisAndSpectrumViewModel ViewModel { get; }

        public MK20MK30MK32AnalysisAndSpectrumView(Mk20Mk30Mk32AnalysisAndSpectrumViewModel viewModel)
        {
            // ViewModel is assigned before InitializeComponent, so it already holds the instance
            // while the markup loads.
            ViewModel = viewModel;
            InitializeComponent();
        }
    }
}

/*
 * Runs a multi-page calibration wizard and decides what happens as the user moves between its
 * pages. On a forward move, the handler looks at the title of the page being left. Depending on
 * that title, it either blocks the move, refreshes the view model's step descriptions, or stores
 * the live ADC reading as the minimum or maximum ADC value. Finishing the wizard hands control to
 * the view model, which writes the collected values back.
 */
using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs
{
    /// <summary>
    /// Interaction logic for BM61CalibrationInputsView.xaml
    /// </summary>
    public partial class BM61CalibrationInputsView
    {
        public BM61CalibrationInputsView(Bm61CalibrationInputsViewModel viewModel)
        {
            // The view model is assigned before InitializeComponent, so anything the XAML reads
            // from ViewModel while loading already finds it set.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Bm61CalibrationInputsViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var wizard = (Wizard) sender;
            var viewModel = (Bm61CalibrationInputsViewModel) wizard.DataContext;
            // Pages are identified by comparing their title with resource strings rather than by
            // index, so changing a title or its resource entry changes which branch runs.
            var pageTitle = wizard.WizardPages[e.OldIndex].Title;
            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                if (pageTitle == Properties.Resources.TitleStepOne)
                {
                    if (!viewModel.CurrMinMaxCalibrIsValid)
                    {
                        // Cancelling keeps the wizard on the first measurement page; the validity
                        // check that failed has already shown its warning text.
                        e.Canceled = true;
                    }
                    else
                    {
                        viewModel.UpdateDescriptions();
                    }
                }
                if (pageTitle == Properties.Resources.TitleStepTwo)
                {
                    viewModel.AdcInMinValue = viewModel.CurrentAdcData;
                }
                if (pageTitle == Properties.Resources.TitleStepThree)
                {
                    viewModel.AdcInMaxValue = viewModel.CurrentAdcData;
                }
            }
            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                viewModel.DoFinishActions();
            }
        }
    }
}

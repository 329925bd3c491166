using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs
{
    /// <summary>
    /// Interaction logic for BM61CalibrationInputsView.xaml
    /// </summary>
    public partial class BM61CalibrationInputsView
    {
        public BM61CalibrationInputsView(Bm61CalibrationInputsViewModel view_model)
        {
            ViewModel = view_model;
            InitializeComponent();
        }

        public Bm61CalibrationInputsViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            // Page titles, not indexes, identify the step being left, so reordering pages keeps
            // this logic working but renaming a title resource breaks it.
            var wizzard = (Wizard) sender;
            var behvr = (Bm61CalibrationInputsViewModel) wizzard.DataContext;
            var pageTitle = wizzard.WizardPages[e.OldIndex].Title;
            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                if (pageTitle == Properties.Resources.TitleStepOne)
                {
                    // Leaving the range step is refused until the minimum calibration current lies
                    // inside the range; the descriptions are refreshed only on success so later
                    // pages show the accepted values.
                    if (!behvr.CurrMinMaxCalibrIsValid)
                    {
                        e.Canceled = true;
                    }
                    else
                    {
                        behvr.UpdateDescriptions();
                    }
                }
                if (pageTitle == Properties.Resources.TitleStepTwo)
                {
                    // The reading live at the moment of leaving the page is captured, so the user
                    // must advance only once the converter value has settled.
                    behvr.AdcInMinValue = behvr.CurrentAdcData;
                }
                if (pageTitle == Properties.Resources.TitleStepThree)
                {
                    behvr.AdcInMaxValue = behvr.CurrentAdcData;
                }
            }
            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                // Finish writes the collected values into the device settings; nothing is written
                // when the wizard is left earlier.
                behvr.DoFinishActions();
            }
        }
    }
}

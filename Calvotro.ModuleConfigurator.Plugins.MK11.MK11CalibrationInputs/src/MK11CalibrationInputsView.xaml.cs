/*
 * Code-behind for the calibration wizard: the constructor sets the view model as DataContext
 * before InitializeComponent so XAML bindings resolve against it. The page-change handler then
 * drives the view model according to which page is being left. Next from step zero switches test
 * mode off, from step one validates the range, from steps two and three captures the live ADC
 * reading, and Finish writes the results back.
 */
using System.Windows;
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationInputs
{
    /// <summary>
    /// Interaction logic for MK11CalibrationInputsView.xaml
    /// </summary>
    public partial class MK11CalibrationInputsView
    {
        public MK11CalibrationInputsView(MK11CalibrationInputsViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }
        public MK11CalibrationInputsViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var wizard = (Wizard)sender;
            var dataContext = (MK11CalibrationInputsViewModel)wizard.DataContext;
            // Pages are matched by their resource title, so a page whose title equals none of
            // these strings triggers no action.
            var title = wizard.WizardPages[e.OldIndex].Title;

            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                if (title == Properties.Resources.TitleStepZero)
                {
                    dataContext.ModeTestOff();
                }

                if (title == Properties.Resources.TitleStepOne)
                {
                    if (!dataContext.CurrMinMaxCalibrIsValid)
                    {
                        // Cancelling keeps the wizard on step one; the validity check has already
                        // shown the warning text.
                        e.Canceled = true;
                    }
                    else
                    {
                        dataContext.UpdateDescriptions();
                    }
                }
                if (title == Properties.Resources.TitleStepTwo)
                {
                    dataContext.AdcInMinValue = dataContext.CurrentAdcData;
                }

                if (title == Properties.Resources.TitleStepThree)
                {
                    dataContext.AdcInMaxValue = dataContext.CurrentAdcData;
                }
            }

            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                dataContext.DoFinishActions();
            }
        }
    }
}

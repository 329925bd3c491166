/*
 * Code-behind for the output calibration wizard: it keeps the view model it is given and, each
 * time the wizard page changes, calls that view model according to the page being left.
 */
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationOutputs
{
    /// <summary>
    /// Interaction logic for BM61CalibrationOutsView.xaml
    /// </summary>
    public partial class BM61CalibrationOutsView : UserControl
    {
        public BM61CalibrationOutsView(Bm61CalibrationOutsViewModel viewModel)
        {
            // Assigned before InitializeComponent, so ViewModel already holds the instance while
            // the XAML is built.
            this.ViewModel = viewModel;
            InitializeComponent();
        }

        public Bm61CalibrationOutsViewModel ViewModel { get; }

        /// <summary>
        /// Pages are matched by the title of the page being left (OldIndex) against resource
        /// strings, so wizard page titles must equal those resources for any action to run.
        /// </summary>
        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var wizard = (Wizard) sender;
            var dataContext = (Bm61CalibrationOutsViewModel) wizard.DataContext;
            var title = wizard.WizardPages[e.OldIndex].Title;
            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                // Leaving step one switches the channel's output on before the converter values
                // are adjusted; leaving step five switches it off again.
                if (title == Properties.Resources.TitleStepOne)
                {
                    dataContext.CalibrOutsOnOff(true);
                }
                if (title == Properties.Resources.TitleStepFive)
                {
                    dataContext.CalibrOutsOnOff(false);
                }
                if (title == Properties.Resources.TitleStepTwo)
                {
                    // The validity getter also shows the warning text briefly; setting Canceled
                    // keeps the wizard on step two, and the return skips the converter write
                    // below.
                    if (!dataContext.CurrMinMaxCalibrIsValid)
                    {
                        e.Canceled = true;
                        return;
                    }
                    // Re-sends the stored minimum converter value to the output; leaving step
                    // three sends the maximum the same way.
                    dataContext.WriteDacDirectData(dataContext.MinCapValue);
                
                }
                if (title == Properties.Resources.TitleStepThree)
                {
                    dataContext.WriteDacDirectData(dataContext.MaxCapValue);
                }
            }
            // Checked apart from Next, so DoFinishActions runs only when the Finish move is
            // reported.
            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                dataContext.DoFinishActions();
            } 
        }
    }
}

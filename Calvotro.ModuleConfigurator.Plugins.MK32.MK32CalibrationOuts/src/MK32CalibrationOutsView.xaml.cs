/*
 * Code-behind for the calibration wizard view. It keeps the view model it is given, and when the
 * wizard moves it tells that view model to validate, drive the DAC or finish, depending on the
 * title of the page being left.
 */
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationOuts
{
    /// <summary>
    /// Представление
    /// </summary>
    public partial class Mk32CalibrationOutsView : UserControl
	{
		/// <summary>
		/// ctor
		/// </summary>
		public Mk32CalibrationOutsView(Mk32CalibrationOutsViewModel viewModel)
		{
			// Assigned before InitializeComponent, so the property already holds the view model
			// while the markup is being built.
			ViewModel = viewModel;
			InitializeComponent();
		}

		/// <summary>
		/// ViewModel
		/// </summary>
		public Mk32CalibrationOutsViewModel ViewModel { get; private set; }

		/// <summary>
		/// Страница мастера изменилась
		/// </summary>
	    private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
		{
			var wizard = (Wizard)sender;
			// The view model is taken from the wizard's DataContext, not from the ViewModel
			// property, so the two must refer to the same object.
			var viewModel = (Mk32CalibrationOutsViewModel)wizard.DataContext;

		    // OldIndex is the page being left, so each check below acts on leaving a page, not on
		    // arriving at one.
		    string title = wizard.WizardPages[e.OldIndex].Title;
		    
			if (e.MovePageIndexType == EMovePageIndexType.Next)
			{
                if (title == Constants.TitleStepOne)
			    {
			        if (!viewModel.CurrMinMaxCalibrIsValid)
			        {
			            // Cancelling keeps the wizard on step one while the current range is
			            // invalid.
			            e.Canceled = true;
			        }
			        else
			        {
			            // Entering the minimum-current step, the output is set to the stored
			            // minimum DAC value so that adjustment starts from it.
			            viewModel.WriteDacDirectData(viewModel.MinCapValue);
                        viewModel.UpdateDescriptions();
			        }
			    }

                if (title == Constants.TitleStepTwo)
                {
                    viewModel.WriteDacDirectData(viewModel.MaxCapValue);
                }
                
                if (title == Constants.TitleStepFour)
                {
                    // Leaving step four writes zero to the DAC.
                    viewModel.WriteDacDirectData(0);
                }
			}

            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                // Finish is handled apart from Next, so it runs whatever page is being left.
                viewModel.DoFinishActions();
            }
			
		}
	}
}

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
		public Mk32CalibrationOutsView(Mk32CalibrationOutsViewModel view_model)
		{
			// ViewModel must be set before InitializeComponent, because the XAML binds the
			// wizard's DataContext to this property.
			ViewModel = view_model;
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
			var view_model = (Mk32CalibrationOutsViewModel)wizard.DataContext;

		    // The title of the page being left decides what happens, so page titles must match the
		    // Constants strings exactly.
		    string title = wizard.WizardPages[e.OldIndex].Title;
		    
			if (e.MovePageIndexType == EMovePageIndexType.Next)
			{
                if (title == Constants.TitleStepOne)
			    {
			        // The step-one check both blocks the move and briefly shows the warning text
			        // when the minimum current is not below the maximum.
			        if (!view_model.CurrMinMaxCalibrIsValid)
			        {
			            e.Canceled = true;
			        }
			        else
			        {
			            // Before the minimum-current page opens, the saved minimum converter value
			            // is sent to the device.
			            view_model.WriteDacDirectData(view_model.MinCapValue);
                        view_model.UpdateDescriptions();
			        }
			    }

                if (title == Constants.TitleStepTwo)
                {
                    // Leaving the minimum page drives the output with the maximum converter value
                    // for the next step.
                    view_model.WriteDacDirectData(view_model.MaxCapValue);
                }
                
                if (title == Constants.TitleStepFour)
                {
                    // Writing 0 on leaving the disable page stops driving the output directly.
                    view_model.WriteDacDirectData(0);
                }
			}

            if (e.MovePageIndexType == EMovePageIndexType.Finish)
            {
                view_model.DoFinishActions();
            }
			
		}
	}
}

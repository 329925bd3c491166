/*
 * Hosts the calibration wizard for the given view model and, when the wizard changes page,
 * switches the test sensor and commits captured calibration values through that view model.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationAC
{
    public partial class MK22CalibrationAcView : UserControl, IComponentConnector
    {
        public MK22CalibrationAcView(MK22CalibrationAcViewModel viewModel)
        {
            // The view model is set before InitializeComponent, so it is already in place when the
            // XAML loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MK22CalibrationAcViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var viewModel = (MK22CalibrationAcViewModel) e.Wizard.DataContext;
            var pageTitle = e.Wizard.WizardPages[e.OldIndex].Title;
            if (e.MovePageIndexType == EMovePageIndexType.Back)
            {
                // Only going back from the TitleStepZero page switches the sensor off.
                if (pageTitle == Properties.Resources.TitleStepZero)
                {
                    viewModel.TestSensorOnOff(false);
                }
            }

            // Every forward move, from any page, switches the sensor on and runs DoFinishAction,
            // so its message box appears on each Next.
            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                viewModel.TestSensorOnOff(true);
                viewModel.DoFinishAction();
            }
        }
    }
}

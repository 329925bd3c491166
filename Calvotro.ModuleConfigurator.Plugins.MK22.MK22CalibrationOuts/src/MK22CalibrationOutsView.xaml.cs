/*
 * Handles page changes in the calibration wizard and passes them to the view model the view was
 * built with. Moving forward off a page sends that step's value to the device. Leaving the first
 * step is blocked until the current range is valid. Finishing commits the calibration values, and
 * moving back does nothing.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts
{
    /// <summary>
    /// Логика взаимодействия для MK22CalibrationOutsView.xaml
    /// </summary>
    public partial class MK22CalibrationOutsView
    {
        public MK22CalibrationOutsView(Mk22CalibrationOutsViewModel viewModel)
        {
            // ViewModel is assigned before InitializeComponent, so it is already set while the
            // XAML is loaded.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Mk22CalibrationOutsViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var wizard = (Wizard)sender;
            var viewModel = (Mk22CalibrationOutsViewModel)wizard.DataContext;
            // The title of the page being left decides the action. Titles are compared with
            // resource strings, so a page is recognised only while its title matches that resource
            // exactly.
            var pageTitle = wizard.WizardPages[e.OldIndex].Title;
            switch (e.MovePageIndexType)
            {
                case EMovePageIndexType.Next:
                    if (pageTitle == Properties.Resources.TitleStepOne)
                    {
                        if (!viewModel.CurrMinMaxCalibrIsValid)
                        {
                            // Cancelling keeps the wizard on step one; the validity getter has
                            // already shown the invalid-range hint.
                            e.Canceled = true;
                        }
                        else
                        {
                            viewModel.WriteDacDirectData(viewModel.MinCapValue);                        
                            viewModel.UpdateDescriptions();
                        }
                    }

                    if (pageTitle == Properties.Resources.TitleStepTwo)
                        viewModel.WriteDacDirectData(viewModel.MaxCapValue);

                    if (pageTitle == Properties.Resources.TitleStepFour)
                        viewModel.WriteDacDirectData(0);

                    break;
                case EMovePageIndexType.Finish:
                    viewModel.DoFinishActions();
                    break;
                case EMovePageIndexType.Back:
                case EMovePageIndexType.BackAfterFinish:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

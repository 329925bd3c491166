/*
 * Runs a wizard that calibrates a current output on one module channel. The view passes page moves
 * to the view model. The view model switches the channel's output on and off through module
 * commands and sends raw DAC values to the module while the user adjusts them. It checks the
 * entered current limits and, on finish, stores the calibration values in the module's parameters.
 * Values are read from the module when parameters are set and on each reconnect, and the form is
 * enabled only while connected with alarm logic locked.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;


using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationOuts.Properties;
using Calvotro.ModuleConfigurator.Common.Styles;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationOuts
{
    /// <summary>
    /// Interaction logic for MK11CalibrationOutsView.xaml
    /// </summary>
    public partial class MK11CalibrationOutsView
    {
        public MK11CalibrationOutsView(MK11CalibrationOutsViewModel viewModel) 
        {
            // ViewModel is assigned before InitializeComponent so that XAML bindings that read it
            // during initialization find it set.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public MK11CalibrationOutsViewModel ViewModel { get; }

        private void Wizard_OnSelectedPageChanged(object sender, SelectedPageChangedEventArgs e)
        {
            var wizard = (Wizard)sender;
            var viewModel = (MK11CalibrationOutsViewModel)wizard.DataContext;
            // The page being left is identified by its localized title, so these checks depend on
            // the page titles matching the resource strings exactly.
            var currPageTitle = wizard.WizardPages[e.OldIndex].Title;

            if (e.MovePageIndexType == EMovePageIndexType.Next)
            {
                // Leaving step one switches the channel's output on, so the later steps drive a
                // live output.
                if (currPageTitle == Properties.Resources.TitleStepOne) viewModel.CalibrOutsOnOff(true);

                if (currPageTitle == Properties.Resources.TitleStepTwo)
                {
                    // Cancelling keeps the wizard on step two. The validity getter also shows the
                    // warning text briefly.
                    if (!viewModel.CurrMinMaxCalibrIsValid) e.Canceled = true;
                    else viewModel.WriteDacDirectData(viewModel.MinCapValue);
                }

                // Leaving step three sends the max DAC value. Leaving step two sends the min
                // value, so each following step starts from the value just set.
                if (currPageTitle == Properties.Resources.TitleStepThree) viewModel.WriteDacDirectData(viewModel.MaxCapValue);

                // Leaving step five switches the outputs off before the final page.
                if (currPageTitle == Properties.Resources.TitleStepFive) viewModel.CalibrOutsOnOff(false);
            }

            if (e.MovePageIndexType == EMovePageIndexType.Finish) viewModel.DoFinishActions();
        }
    }

    [Export(typeof(IPlugin))]
    public class MK11CalibrationOutsViewModel : NodeEditorBase
    {
        private System.Windows.Visibility _currMinMaxCalibrNotValidTextVisibility;
        private IParameter currMaxParam;

        private double currMaxValue;
        private IParameter currMinParam;

        private ushort maxCapValue;
        private IParameter maxCapValueParam;
        private IParameter minCalibrParam;
        private ushort minCapValue;
        private IParameter minCapValueParam;

        /// <summary>
        /// The warning text starts hidden. It appears only after a failed validity check.
        /// </summary>
        public MK11CalibrationOutsViewModel() => _currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;

        public double MinCalibrValue { get; set; }

        public double CurrMinValue { get; set; }

        public double CurrMaxValue
        {
            get => currMaxValue;

            set
            {
                currMaxValue = value;
                // MinCalibrValue is recalculated as 20% of the new maximum, rounded to two
                // decimals. For example, a maximum of 20 gives 4, and 12.34 gives 2.468, stored as
                // 2.47.
                MinCalibrValue = Math.Round(currMaxValue * 0.2, 2);
                RaisePropertyChanged("MinCalibrValue");
            }
        }

        public ushort MinCapValue
        {
            get => minCapValue;

            set
            {
                minCapValue = value;
                // Every change, including one made through a binding, is sent to the module at
                // once. The output therefore follows the value as the user edits it.
                WriteDacDirectData(minCapValue);
                RaisePropertyChanged("MinCapValue");
            }
        }

        public ushort MaxCapValue
        {
            get => maxCapValue;

            set
            {
                maxCapValue = value;
                WriteDacDirectData(maxCapValue);
                RaisePropertyChanged("MaxCapValue");
            }
        }

        public bool IsCalibrationEnable { get; private set; }

        public string StartPageInstruction
        {
            get
            {
                // Uses the same condition as SetEnableCalibrationForm. A null IsLockedAlarmLogic
                // counts as not locked.
                if (Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true)
                {
                    return Resources.SubTitleStepOne;
                }

                return Resources.CalibrIsNotUnable;
            }
        }

        public int ChannelNumber { get; private set; }

        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                // Valid when CurrMinValue ≤ MinCalibrValue < CurrMaxValue. For example, with min 4
                // and max 20, a value of 4 passes and 20 fails.
                if (MinCalibrValue < CurrMaxValue && MinCalibrValue >= CurrMinValue) return true;

                // The getter has a side effect: each failed read shows the warning, and a
                // background task hides it again after 1.5 seconds.
                CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;

                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(1500);
                    CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
                });
                return false;
            }
        }

        public Visibility CurrMinMaxCalibrNotValidTextVisibility
        {
            get => _currMinMaxCalibrNotValidTextVisibility;

            set
            {
                _currMinMaxCalibrNotValidTextVisibility = value;
                RaisePropertyChanged("CurrMinMaxCalibrNotValidTextVisibility");
            }
        }

        public void WriteDacDirectData(ushort value)
        {
            // Looks the parameter up by tag on each call. If no parameter carries the tag, nothing
            // is written.
            var dacDirectDataParam = Parameters.Find(x => x.Tag == "DacDirectData");
            if (dacDirectDataParam == null) return;

            dacDirectDataParam.CurrentValue = value;
            // The parameter's value is set first, so the register write sends the new value.
            Host.Communicator.Write(new[] { dacDirectDataParam.Register }.ToList(), false);
        }

        public void CalibrOutsOnOff(bool isOn)
        {
            IModuleCommand cmdToExec;

            // The command tag is built from the channel number. For example, channel 2 turns on
            // with "OutOnChannel2" and turns off with "OutsOffAllChannel2".
            if (isOn) cmdToExec = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == "OutOnChannel" + ChannelNumber);
            else cmdToExec = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == "OutsOffAllChannel" + ChannelNumber);

            Host.Communicator.Write(new[] { cmdToExec.Register }.ToList(), true);
        }

        private void DownloadStaticValues()
        {
            if (!Host.Communicator.IsConnected) return;

            // Tags combine the channel number, the channel number plus 5, and a fixed suffix. For
            // example, channel 1 gives "CurrOutMin10618" and channel 2 gives "CurrOutMin20718".
            var paramTag = $"CurrOutMin{ChannelNumber}0{ChannelNumber + 5}18";
            currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(paramTag);

            paramTag = $"CurrOutMax{ChannelNumber}0{ChannelNumber + 5}1C";
            currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(paramTag);

            paramTag = $"CurrOutMinCalibr{ChannelNumber}0{ChannelNumber + 5}20";
            minCalibrParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(paramTag);

            paramTag = $"DacOutMin{ChannelNumber}0{ChannelNumber + 5}34";
            minCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(paramTag);

            paramTag = $"DacOutMax{ChannelNumber}0{ChannelNumber + 5}36";
            maxCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(paramTag);

            // Only parameters whose value is still null are read from the module. Values already
            // loaded are reused.
            var regs = new[]
            {
                currMinParam, currMaxParam, minCalibrParam,
                minCapValueParam, maxCapValueParam
            }.ToList().FindAll(x => x.CurrentValue == null).Select(x => x.Register);
            Host.Communicator.Read(regs);

            CurrMinValue = Convert.ToDouble(currMinParam.CurrentValue);
            // The backing fields are assigned directly, without the setters. This keeps
            // MinCalibrValue from being recalculated and stops any DAC write during loading. The
            // notifications below then refresh the bindings.
            currMaxValue = Convert.ToDouble(currMaxParam.CurrentValue);
            MinCalibrValue = Convert.ToDouble(minCalibrParam.CurrentValue);
            minCapValue = Convert.ToUInt16(minCapValueParam.CurrentValue);
            maxCapValue = Convert.ToUInt16(maxCapValueParam.CurrentValue);

            RaisePropertyChanged("CurrMinValue");
            RaisePropertyChanged("CurrMaxValue");
            RaisePropertyChanged("MinCalibrValue");

            RaisePropertyChanged("MinCapValue");
            RaisePropertyChanged("MaxCapValue");
        }

        public void DoFinishActions()
        {
            // The currents are stored as floats rounded to two decimals. The DAC values are stored
            // as they are.
            minCalibrParam.CurrentValue = (float)Math.Round(MinCalibrValue, 2);
            currMinParam.CurrentValue = (float)Math.Round(CurrMinValue, 2);
            currMaxParam.CurrentValue = (float)Math.Round(CurrMaxValue, 2);

            minCapValueParam.CurrentValue = minCapValue;
            maxCapValueParam.CurrentValue = maxCapValue;

            Host.VisualController.ShowMessageBox(Resources.CalibrationDataChanged, MessageBoxButton.OK, MessageBoxIcon.Asterisk, null);
        }

        private void SetEnableCalibrationForm()
        {
            if (Host.Communicator.IsConnected)
            {
                // Calibration is enabled only when connected and alarm logic is locked (true, not
                // null).
                IsCalibrationEnable = Host.ModuleConfiguration.IsLockedAlarmLogic == true;
            }
            else
            {
                IsCalibrationEnable = false;
            }

            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }

        #region Overrides of NodeEditorBase

        public override string Name => "MK11CalibrationOuts";

        protected override void ConnectionChanged(bool isConnected)
        {
            // Values are loaded again on each connect, because reading needs a live connection.
            if (isConnected) DownloadStaticValues();
            SetEnableCalibrationForm();
        }

        protected override void AlarmLogicChanged(bool? isLocked)
        {
            SetEnableCalibrationForm();
        }

        /// <summary>
        /// Each access creates a new view bound to this view model.
        /// </summary>
        public override System.Windows.Media.Visual View => new MK11CalibrationOutsView(this);

        public override void SetParameters(System.Collections.Generic.IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // The channel is taken from the first parameter's tag path: 1 if it contains
            // "Channel1", otherwise 2. Parameters must not be empty here.
            ChannelNumber = Parameters[0].TagsPath.Contains("Channel1") ? 1 : 2;
            RaisePropertyChanged("ChannelNumber");
            // Loading runs after ChannelNumber is set, because the parameter tags depend on it.
            DownloadStaticValues();
        }

        public override void Refresh()
        {
            
        }

        #endregion
    }
}

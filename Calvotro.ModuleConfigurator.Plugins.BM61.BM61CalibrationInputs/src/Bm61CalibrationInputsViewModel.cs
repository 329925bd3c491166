/*
 * Calibrates one current input channel of a connected module and is exported as a plugin.
 * SetParameters picks the channel and loads four range and ADC parameters by tag, reading from the
 * device any that have no value yet. Refresh keeps CurrentAdcData current; the wizard code-behind
 * copies it into the ADC minimum and maximum at the matching steps. DoFinishActions then writes
 * all four values into those parameters. Connection and alarm-logic events decide whether the form
 * is enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationInputs
{
    [Export(typeof(IPlugin))]
    public class Bm61CalibrationInputsViewModel : NodeEditorBase
    {
        private IParameter _adcInMaxParam;
        private object _adcInMaxValue;
        private IParameter _adcInMinParam;
        private object _adcInMinValue;
        private IParameter _currMaxParam;
        private double _currMaxValue;
        private Visibility _currMinMaxCalibrNotValidTextVisibility;
        private IParameter _currMinParam;

        public Bm61CalibrationInputsViewModel()
        {
            _currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
        }

        public Visibility CurrMinMaxCalibrNotValidTextVisibility
        {
            get { return _currMinMaxCalibrNotValidTextVisibility; }
            set
            {
                _currMinMaxCalibrNotValidTextVisibility = value;
                RaisePropertyChanged(nameof(CurrMinMaxCalibrNotValidTextVisibility));
            }
        }

        /// <summary>
        /// The getter has a side effect: on failure it shows the warning text and starts a
        /// background task that hides it again after 1.5 s, and each failing read starts a new
        /// timer. Example: range 4 to 20 gives MinCalibrValue 4, and 4 &lt; 20 with 4 &gt;= 4 is
        /// valid.
        /// </summary>
        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                if (MinCalibrValue >= CurrMaxValue || MinCalibrValue < CurrMinValue)
                {
                    CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(1500);
                        CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
                    });
                    return false;
                }
                return true;
            }
        }

        public string StepTwoDescription
            =>
                string.Format(Resources.OnInputMin, ChannelNumber,
                    Math.Round(MinCalibrValue, 1));

        public string StepThreeDescription
            =>
                string.Format(Resources.OnInputMax, ChannelNumber, Math.Round(CurrMaxValue, 1));

        public double MinCalibrValue { get; set; }
        public double CurrMinValue { get; set; }

        public double CurrMaxValue
        {
            get { return _currMaxValue; }
            set
            {
                _currMaxValue = value;
                // The calibration minimum is 20% of the range maximum, never below the range
                // minimum: max 20 gives 4.0; max 10 gives 2.0, which is raised to 4 when
                // CurrMinValue is 4. Only this setter recomputes it, so a later change to
                // CurrMinValue leaves it stale.
                var minCalibrValue = Math.Round(_currMaxValue*0.2,2);
                MinCalibrValue = minCalibrValue < CurrMinValue ? CurrMinValue : minCalibrValue;
                RaisePropertyChanged("MinCalibrValue");
            }
        }
        public int ChannelNumber { get; private set; }
        public bool IsCalibrationEnable { get; set; }


        public object AdcInMinValue
        {
            get { return _adcInMinValue; }
            set
            {
                _adcInMinValue = value;
                RaisePropertyChanged(nameof(AdcInMinValue));
            }
        }

        public object AdcInMaxValue
        {
            get { return _adcInMaxValue; }
            set
            {
                _adcInMaxValue = value;
                RaisePropertyChanged(nameof(AdcInMaxValue));
            }
        }

        public object CurrentAdcData { get; private set; }

        /// <summary>
        /// IsLockedAlarmLogic is nullable, so a null state counts as unlocked and shows the blocked
        /// text.
        /// </summary>
        public string StartPageInstruction =>
            Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true
                ? Resources.SubTitleStepOne
                : Resources.CalibrIsNotUnable;

        internal void UpdateDescriptions()
        {
            RaisePropertyChanged("StepTwoDescription");
            RaisePropertyChanged("StepThreeDescription");
        }

        /// <summary>
        /// The four parameter fields are assigned only in DownloadStaticValues while connected, so
        /// this needs that load to have run. The currents are rounded to two decimals and stored as
        /// float, while the ADC values are stored as captured.
        /// </summary>
        internal void DoFinishActions()
        {
            _currMinParam.CurrentValue = (float) Math.Round(CurrMinValue, 2);
            _currMaxParam.CurrentValue = (float) Math.Round(CurrMaxValue, 2);
            _adcInMinParam.CurrentValue = AdcInMinValue;
            _adcInMaxParam.CurrentValue = AdcInMaxValue;
            Host.VisualController.ShowMessageBox(Resources.CalibrationDataChanged, MessageBoxButton.OK,
                System.Windows.Forms.MessageBoxIcon.Asterisk, null);
        }
        
        private void DownloadStaticValues()
        {
            if (Host.Communicator.IsConnected)
            {
                // Each tag joins a name, a digit equal to the channel plus five, and a fixed
                // suffix: channel 1 gives "RangeCurrMin0600", channel 2 gives "RangeCurrMin0700".
                var tag = $"RangeCurrMin0{ChannelNumber + 5}00";
                _currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                tag = $"RangeCurrMax0{ChannelNumber + 5}04";
                _currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                tag = $"AdcInMin0{ChannelNumber + 5}20";
                _adcInMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                tag = $"AdcInMax0{ChannelNumber + 5}22";
                _adcInMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

                var prms = new List<IParameter> { _currMinParam, _currMaxParam, _adcInMinParam, _adcInMaxParam };

                // Only parameters that still lack a cached value have their registers read, so
                // values already held are not fetched again.
                Host.Communicator.Read(prms.FindAll(x => x.CurrentValue == null).Select(x => x.Register));
                CurrMinValue = Convert.ToDouble(_currMinParam.CurrentValue);
                // The maximum goes through its setter, which derives MinCalibrValue from it and the
                // range minimum loaded above.
                CurrMaxValue = Convert.ToDouble(_currMaxParam.CurrentValue);
                AdcInMinValue = _adcInMinParam.CurrentValue;
                // The maximum is converted to ushort, while the minimum keeps whatever type the
                // parameter holds.
                AdcInMaxValue = Convert.ToUInt16(_adcInMaxParam.CurrentValue);


                // CurrMinValue and CurrMaxValue do not raise notifications themselves, so bindings
                // are told explicitly once all values are loaded.
                RaisePropertyChanged("CurrMinValue");
                RaisePropertyChanged("CurrMaxValue");
                RaisePropertyChanged("AdcInMinValue");
                RaisePropertyChanged("AdcInMaxValue");
            }
        }

        private void SetEnableCalibrationForm()
        {
            if (Host.Communicator.IsConnected)
            {
                IsCalibrationEnable = Host.ModuleConfiguration.IsLockedAlarmLogic == true;
            }
            else
            {
                IsCalibrationEnable = false;
            }
            RaisePropertyChanged(nameof(StartPageInstruction));
            RaisePropertyChanged(nameof(IsCalibrationEnable));
        }

        #region Overrides

        public override string Name
        {
            get { return "BM61CalibrationInputs"; }
        }

        /// <summary>
        /// Values are reloaded only on connect, but the enabled state and start text are updated on
        /// every change, including disconnect.
        /// </summary>
        protected override void ConnectionChanged(bool isConnected)
        {
            if (isConnected)
            {
                DownloadStaticValues();
            }
            SetEnableCalibrationForm();
        }

        protected override void AlarmLogicChanged(bool? isLocked) => SetEnableCalibrationForm();

        public override Visual View
        {
            // Each read creates a new view bound to this same view model.
            get { return new BM61CalibrationInputsView(this); }
        }

        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);
            // Channel 1 is chosen when the first parameter's TagsPath contains "Channel1"; any
            // other path means channel 2. This reads Parameters[0], so the set must not be empty,
            // and the tags loaded next depend on this number.
            ChannelNumber = Parameters[0].TagsPath.Contains("Channel1") ? 1 : 2;
            RaisePropertyChanged("ChannelNumber");
            DownloadStaticValues();
        }

        public override void Refresh()
        {
            // Reads the live "AdcData" parameter; the wizard copies this value when leaving the
            // short-circuit and maximum-current steps.
            CurrentAdcData = Parameters.Find(x => x.Tag == "AdcData").CurrentValue;
            RaisePropertyChanged("CurrentAdcData");
        }

        #endregion
    }
}

/*
 * Holds the state for calibrating one current input channel of a module and serves it to the
 * wizard view. When parameters are set or the connection comes up, DownloadStaticValues looks up
 * five channel-specific parameters by tag, reads from the device those with no value yet, and
 * loads them into the properties. Refresh keeps CurrentAdcData updated from the AdcData parameter.
 * The view calls ModeTestOff, CurrMinMaxCalibrIsValid, UpdateDescriptions and DoFinishActions as
 * pages change. DoFinishActions writes the edited values back into the parameters, so a download
 * while connected must have run first. Calibration is enabled only while connected with the alarm
 * logic locked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11CalibrationInputs
{
    [Export(typeof(IPlugin))]
    public class MK11CalibrationInputsViewModel : NodeEditorBase
    {
        /// <summary>
        /// The five IParameter fields are assigned only by DownloadStaticValues and written only in
        /// DoFinishActions; they stay null until a download has run while connected.
        /// </summary>
        private IParameter adcInMaxParam;
        private object adcInMaxValue;
        private IParameter adcInMinParam;
        private object adcInMinValue;
        private IParameter currMaxParam;
        /// <summary>
        /// Backing field that DownloadStaticValues assigns directly, so the value read from the
        /// device does not trigger the setter's recalculation of MinCalibrValue.
        /// </summary>
        private double currMaxValue;
        private Visibility currMinMaxCalibrNotValidTextVisibility;
        private IParameter currMinParam;
        private IParameter minCalibrParam;

        public MK11CalibrationInputsViewModel()
        {
            currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
        }

        public Visibility CurrMinMaxCalibrNotValidTextVisibility
        {
            get { return currMinMaxCalibrNotValidTextVisibility; }
            set
            {
                currMinMaxCalibrNotValidTextVisibility = value;
                RaisePropertyChanged("CurrMinMaxCalibrNotValidTextVisibility");
            }
        }

        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                // Valid only when CurrMinValue <= MinCalibrValue < CurrMaxValue; with min 4 and
                // max 20, a value of 4 passes while 20 or 3.9 fail.
                if (MinCalibrValue >= CurrMaxValue || MinCalibrValue < CurrMinValue)
                {
                    CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;
                    // The warning is shown at once and hidden again about 1.5 seconds later on a
                    // background task, so the getter returns without waiting.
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

        /// <summary>
        /// These descriptions have no setters, so UpdateDescriptions raises their change
        /// notifications after step one is accepted.
        /// </summary>
        public string StepTwoDescription => string.Format(Properties.Resources.OnInputMin, ChannelNumber, Math.Round(MinCalibrValue, 1));

        public string StepThreeDescription => string.Format(Properties.Resources.OnInputMax, ChannelNumber, Math.Round(CurrMaxValue, 1));

        public double MinCalibrValue { get; set; }

        public double CurrMinValue { get; set; }

        public double CurrMaxValue
        {
            get
            {
                return currMaxValue;
            }
            set
            {
                currMaxValue = value;
                // The default minimum is 20% of the maximum, rounded to two decimals and raised to
                // CurrMinValue if lower: max 20 with min 3 gives 4, while max 10 with min 4 gives
                // 2, which is raised to 4.
                var minCalibrNew = Math.Round(currMaxValue * 0.2, 2);
                MinCalibrValue = minCalibrNew < CurrMinValue ? CurrMinValue : minCalibrNew;
                RaisePropertyChanged("MinCalibrValue");
            }
        }

        public int ChannelNumber { get; private set; }

        public bool IsCalibrationEnable { get; private set; }

        public object AdcInMinValue
        {
            get
            {
                return adcInMinValue;
            }
            set
            {
                adcInMinValue = value;
                RaisePropertyChanged("AdcInMinValue");
            }
        }

        public object AdcInMaxValue
        {
            get
            {
                return adcInMaxValue;
            }
            set
            {
                adcInMaxValue = value;
                RaisePropertyChanged("AdcInMaxValue");
            }
        }

        public object CurrentAdcData { get; private set; }

        public string StartPageInstruction
        {
            get
            {
                string firstPageSummary;
                // Uses the same condition as SetEnableCalibrationForm, so the start text agrees
                // with whether calibration is enabled.
                if (Host.Communicator.IsConnected && (Host.ModuleConfiguration.IsLockedAlarmLogic == true))
                {
                    firstPageSummary = Properties.Resources.SubTitleStepOne;
                }
                else
                {
                    firstPageSummary = Properties.Resources.CalibrIsNotUnable;
                }
                return firstPageSummary;
            }
        }

        internal void UpdateDescriptions()
        {
            RaisePropertyChanged("StepTwoDescription");
            RaisePropertyChanged("StepThreeDescription");
       }

        internal void ModeTestOff()
        {
            // Each command is found by its tag with the channel number appended, for example
            // TestOffCh1 for channel 1; the test-off register is written before the outputs-off
            // register.
            IModuleCommand ioOffCmd = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == "TestOffCh" + ChannelNumber);
            Host.Communicator.Write(new List<IRegister> { ioOffCmd.Register }, true);

            ioOffCmd = Host.ModuleConfiguration.ModuleCommands.ToList().Find(x => x.Tag == "OutsOffAllChannel" + ChannelNumber);
            Host.Communicator.Write(new List<IRegister> { ioOffCmd.Register }, true);
        }

        internal void DoFinishActions()
        {
            // The numeric values are rounded to two decimals and stored as float, while the ADC
            // values are stored as captured.
            minCalibrParam.CurrentValue = (float)Math.Round(MinCalibrValue, 2);
            currMinParam.CurrentValue = (float)Math.Round(CurrMinValue, 2);
            currMaxParam.CurrentValue = (float)Math.Round(CurrMaxValue, 2);
            adcInMinParam.CurrentValue = AdcInMinValue;
            adcInMaxParam.CurrentValue = AdcInMaxValue;

            Host.VisualController.ShowMessageBox(Properties.Resources.CalibrationDataChanged, MessageBoxButton.OK, MessageBoxIcon.Information, null);
        }

        private void DownloadStaticValues()
        {
            // When disconnected, the fields and properties keep their earlier values.
            if (!Host.Communicator.IsConnected)
            {
                return;
            }
            
            //Download static current value
            string strTag = string.Format("RangeCurrMin{0}0{1}00", ChannelNumber, ChannelNumber + 5);
            // For channel 1 the tag is RangeCurrMin10600, and for channel 2 it is
            // RangeCurrMin20700; the other four tags follow the same pattern.
            currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(strTag);
            
            strTag = string.Format("RangeCurrMax{0}0{1}04", ChannelNumber, ChannelNumber + 5);
            currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(strTag);
            
            strTag = string.Format("CurrMinCalibr{0}0{1}08", ChannelNumber, ChannelNumber + 5);
            minCalibrParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(strTag);
            
            strTag = string.Format("AdcInMin{0}0{1}30", ChannelNumber, ChannelNumber + 5);
            adcInMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(strTag);
           
            strTag = string.Format("AdcInMax{0}0{1}32", ChannelNumber, ChannelNumber + 5);
            adcInMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(strTag);
 
            var paramLists = new List<IParameter> { currMinParam, currMaxParam, minCalibrParam, adcInMinParam, adcInMaxParam };
            
            // Only parameters without a value are read from the device; values already held are
            // reused.
            Host.Communicator.Read(paramLists.FindAll(x => x.CurrentValue == null).Select(x => x.Register));

            CurrMinValue = Convert.ToDouble(currMinParam.CurrentValue);
            // This sets the field rather than the property, so the MinCalibrValue loaded on the
            // next line is not overwritten by the 20% default.
            currMaxValue = Convert.ToDouble(currMaxParam.CurrentValue);
            MinCalibrValue = Convert.ToDouble(minCalibrParam.CurrentValue);
            AdcInMinValue = adcInMinParam.CurrentValue;
            AdcInMaxValue = Convert.ToUInt16(adcInMaxParam.CurrentValue);

            // CurrMinValue, CurrMaxValue and MinCalibrValue were set without notification, so
            // their changes are raised here.
            RaisePropertyChanged("CurrMinValue");
            RaisePropertyChanged("CurrMaxValue");
            RaisePropertyChanged("MinCalibrValue");
            RaisePropertyChanged("AdcInMinValue");
            RaisePropertyChanged("AdcInMaxValue");
        }

        private void SetEnableCalibrationForm()
        {
            if (Host.Communicator.IsConnected)
            {
                // Enabled only when the module reports its alarm logic as locked; disconnected
                // always means disabled.
                IsCalibrationEnable = Host.ModuleConfiguration.IsLockedAlarmLogic == true;
            }
            else
            {
                IsCalibrationEnable = false;
            }

            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }

        public override string Name => "MK11CalibrationEnters";

        /// <summary>
        /// On connect, the stored values are loaded before enablement is recomputed; on disconnect,
        /// only enablement changes.
        /// </summary>
        protected override void ConnectionChanged(bool isConnected)
        {
            if (isConnected)
            {
                DownloadStaticValues();
            }
            SetEnableCalibrationForm();
        }

        protected override void AlarmLogicChanged(bool? isLocked)
        {
            SetEnableCalibrationForm();
        }

        /// <summary>
        /// Each access creates a new view bound to this same view model.
        /// </summary>
        public override System.Windows.Media.Visual View => new MK11CalibrationInputsView(this);

        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // Parameters must be non-empty; the channel is 1 if the first parameter's TagsPath
            // contains Channel1 and 2 otherwise.
            ChannelNumber = !Parameters[0].TagsPath.Contains("Channel1") ? 2 : 1;
            RaisePropertyChanged("ChannelNumber");

            DownloadStaticValues();
        }

        public override void Refresh()
        {
            // The view copies CurrentAdcData into the minimum or maximum at steps two and three,
            // so it holds whatever the last Refresh read.
            var adcDataParam = Parameters.Find(x => x.Tag == "AdcData");
            CurrentAdcData = adcDataParam.CurrentValue;
            RaisePropertyChanged("CurrentAdcData");
        }
    }
}

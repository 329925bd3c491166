/*
 * Exported as a MEF plugin, this view model drives the wizard that calibrates one analog current
 * output channel. SetParameters takes the channel number from the first parameter's tag path, then
 * DownloadStaticValues loads four module parameters: the current minimum and maximum, and the DAC
 * minimum and maximum. While the wizard runs, the DAC value setters and the view's page handler
 * push raw values to the device through WriteDacDirectData. DoFinishActions copies the edited
 * values back into the four loaded parameters. Connection and alarm-logic changes recompute
 * whether calibration is enabled.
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
using Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts.Properties;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationOuts
{
    [Export(typeof(IPlugin))]
    public class Mk22CalibrationOutsViewModel : NodeEditorBase
    {
        /// <summary>
        /// These parameter fields are only resolved in DownloadStaticValues, so DoFinishActions
        /// depends on a load having succeeded while connected.
        /// </summary>
        IParameter currMaxParam;
        private double currMaxValue;
        private Visibility currMinMaxCalibrNotValidTextVisibility;
        IParameter currMinParam;
        IParameter maxCapParam;

        // Конфигурационные данные прибора
        private ushort maxCapValue;
        IParameter minCapParam;
        private ushort minCapValue;

        public Mk22CalibrationOutsViewModel()
        {
            currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// This setter raises no change notification; DownloadStaticValues raises it by hand after
        /// loading.
        /// </summary>
        public double CurrMinValue { get; set; }
        public double MinCalibrValue { get; set; }

        /// <summary>
        /// Every assignment sends the value straight to the device. Code that only needs to store a
        /// value sets minCapValue directly.
        /// </summary>
        public ushort MinCapValue
        {
            get { return minCapValue; }
            set
            {
                minCapValue = value;
                WriteDacDirectData(minCapValue);
                RaisePropertyChanged("MinCapValue");
            }
        }

        public ushort MaxCapValue
        {
            get { return maxCapValue; }
            set
            {
                maxCapValue = value;
                WriteDacDirectData(maxCapValue);
                RaisePropertyChanged("MaxCapValue");
            }
        }

        public double CurrMaxValue
        {
            get { return currMaxValue; }
            set
            {
                currMaxValue = value;
                // The calibration point is 20% of the maximum, rounded to two decimals: a maximum
                // of 20 gives 4, and 21.37 gives 4.27.
                MinCalibrValue = Math.Round(currMaxValue * 0.2, 2);
                RaisePropertyChanged("MinCalibrValue");
            }
        }

        public int ChannelNumber { get; private set; }

        /// <summary>
        /// Valid when the 20% point lies in [CurrMinValue, CurrMaxValue). For example, max 20 and
        /// min 4 give 4, which is valid; min 5 fails. The getter also shows the error hint as a
        /// side effect.
        /// </summary>
        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                if (MinCalibrValue < CurrMaxValue && MinCalibrValue >= CurrMinValue)
                    return true;

                CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;
                // The hint is hidden again after 1.5 seconds without blocking the caller.
                Task.Factory.StartNew(() =>
                                        {
                                            System.Threading.Thread.Sleep(1500);
                                            CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
                                        });
                return false;
            }
        }

        public bool IsCalibrationEnable { get; private set; }

        public string StepTwoDescription
        {
            get
            {
                // The value is rounded again to one decimal for display, so 4.27 shows as 4.3.
                return string.Format(Resources.PickValueMin, ChannelNumber, Math.Round(MinCalibrValue, 1));
            }
        }

        public string StepThreeDescription
        {
            get
            {
                return string.Format(Resources.PickValueMax, ChannelNumber, Math.Round(CurrMaxValue, 1));
            }
        }

        public string StartPageInstruction
        {
            get
            {
                // IsLockedAlarmLogic is nullable, so "== true" treats null as not locked.
                return Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true
                       ? Resources.SubTitleStepOne
                       : Resources.CalibrIsNotUnable;
            }
        }

        public override string Name
        {
            get { return "MK22CalibrationOuts"; }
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

        /// <summary>
        /// When the connection comes back, values are reloaded before the enable state is
        /// recomputed.
        /// </summary>
        protected override void ConnectionChanged(bool isConnected)
        {
            if (isConnected)
                DownloadStaticValues();

            SetEnableCalibrationForm();
        }

        protected override void AlarmLogicChanged(bool? isLocked)
        {
            SetEnableCalibrationForm();
        }

        public override Visual View
        {
            // Each read builds a new view bound to this instance.
            get { return new MK22CalibrationOutsView(this); }
        }

        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // Only the first parameter is checked, and it must exist. If no channel name matches,
            // ChannelNumber keeps its previous value, which starts at 0.
            if (Parameters[0].TagsPath.Contains("Channel1"))
                ChannelNumber = 1;
            else if (Parameters[0].TagsPath.Contains("Channel2"))
                ChannelNumber = 2;
            else if (Parameters[0].TagsPath.Contains("Channel3"))
                ChannelNumber = 3;
            else if (Parameters[0].TagsPath.Contains("Channel4"))
                ChannelNumber = 4;

            RaisePropertyChanged("ChannelNumber");

            DownloadStaticValues();
        }

        public void WriteDacDirectData(ushort value)
        {
            // The parameter is looked up by tag each call. Its register is written and then read
            // back so the cached value reflects the device.
            IParameter param = Parameters.Find(x => x.Tag == "AnalogDirectData");

            param.CurrentValue = value;
            Host.Communicator.Write(new List<IRegister> {param.Register}, false);

            Host.Communicator.Read(new List<IRegister> {param.Register});
        }

        private void DownloadStaticValues()
        {
            // When disconnected, the fields and displayed values keep whatever they held before.
            if (!Host.Communicator.IsConnected)
                return;

            // Получим параметры для первоначального отображения
            string tagAddress = string.Format("OutRangeCurrMin0{0}18", ChannelNumber + 5);
            // ChannelNumber + 5 gives the digit in the tag address: channel 1 yields
            // "OutRangeCurrMin0618", and channel 4 yields "OutRangeCurrMin0918".
            currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tagAddress);

            tagAddress = string.Format("OutRangeCurrMax0{0}1C", ChannelNumber + 5);
            currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tagAddress);

            tagAddress = string.Format("OutDacMin0{0}2C", ChannelNumber + 5);
            minCapParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tagAddress);

            tagAddress = string.Format("OutDacMax0{0}2E", ChannelNumber + 5);
            maxCapParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tagAddress);

            var listOfParams = new List<IParameter> { currMinParam, currMaxParam, minCapParam, maxCapParam };
            // Only parameters without a cached value are read from the device; cached ones are
            // reused as they are.
            Host.Communicator.Read(
                listOfParams.FindAll(x => x.CurrentValue == null).Select(x => x.Register));

            CurrMinValue = Convert.ToDouble(currMinParam.CurrentValue);
            // The maximum goes through its setter, which derives MinCalibrValue from it. The
            // converter values are set through their backing fields, because their setters would
            // write them to the device during loading.
            CurrMaxValue = Convert.ToDouble(currMaxParam.CurrentValue);

            minCapValue = Convert.ToUInt16(minCapParam.CurrentValue);
            maxCapValue = Convert.ToUInt16(maxCapParam.CurrentValue);

            RaisePropertyChanged("CurrMinValue");
            RaisePropertyChanged("CurrMaxValue");
            RaisePropertyChanged("MinCapValue");
            RaisePropertyChanged("MaxCapValue");
        }

        internal void UpdateDescriptions()
        {
            // The descriptions have no setters. Raising these notifications makes the bindings
            // reread them from the current minimum and maximum.
            RaisePropertyChanged("StepTwoDescription");
            RaisePropertyChanged("StepThreeDescription");
        }

        public void DoFinishActions()
        {
            // The currents are stored as floats rounded to two decimals, and the DAC values are
            // stored unchanged. This method updates the parameter objects and issues no
            // Communicator write itself.
            currMinParam.CurrentValue = (float) Math.Round(CurrMinValue, 2);
            currMaxParam.CurrentValue = (float) Math.Round(CurrMaxValue, 2);
            minCapParam.CurrentValue = MinCapValue;
            maxCapParam.CurrentValue = MaxCapValue;
            
            Host.VisualController.ShowMessageBox("Калибровочные данные изменены!", MessageBoxButton.OK,
                System.Windows.Forms.MessageBoxIcon.Asterisk, null);
        }

        private void SetEnableCalibrationForm()
        {
            // Calibration is enabled only while connected and while the alarm logic reports locked
            // as true.
            if (Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true)
                IsCalibrationEnable = true;
            else
                IsCalibrationEnable = false;

            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }

        public override void Refresh()
        {
        }
    }
}

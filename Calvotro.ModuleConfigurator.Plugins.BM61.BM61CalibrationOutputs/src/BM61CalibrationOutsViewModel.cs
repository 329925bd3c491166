/*
 * Exported through MEF as a plugin that calibrates one of two current outputs of a module.
 * SetParameters picks the channel from the first parameter's tag path and loads that channel's
 * stored current range and converter limits, and ConnectionChanged reloads them on reconnect. The
 * wizard view then calls CalibrOutsOnOff, CurrMinMaxCalibrIsValid and WriteDacDirectData as pages
 * change, and each assignment to MinCapValue or MaxCapValue is sent straight to the
 * "DacDirectData" register. DoFinishActions copies the edited values back into the four cached
 * parameters. Calibration is enabled only while connected and the alarm logic is reported locked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using MessageBox = System.Windows.MessageBox;

namespace Calvotro.ModuleConfigurator.Plugins.BM61.BM61CalibrationOutputs
{
    [Export(typeof(IPlugin))]
    public class Bm61CalibrationOutsViewModel : NodeEditorBase
    {
        /// <summary>
        /// These four parameters are located by DownloadStaticValues; DoFinishActions writes into
        /// them, so loading must have run first.
        /// </summary>
        private IParameter _currMaxParam;
        private double _currMaxValue;
        private Visibility _currMinMaxCalibrNotValidTextVisibility;
        private IParameter _currMinParam;
        private ushort _maxCapValue;
        private IParameter _maxCapValueParam;
        private ushort _minCapValue;
        private IParameter _minCapValueParam;

        public Bm61CalibrationOutsViewModel()
        {
            // The range warning starts hidden and is shown only by a failed validity check.
            _currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
        }


        public double MinCalibrValue { get; set; }
        public double CurrMinValue { get; set; }

        public double CurrMaxValue
        {
            get { return _currMaxValue; }
            set
            {
                _currMaxValue = value;
                // The minimum is derived as 20% of the maximum, rounded to two places: 20.0 gives
                // 4.0, and 21.37 gives 4.274, stored as 4.27.
                MinCalibrValue = Math.Round(_currMaxValue*0.2, 2);
                RaisePropertyChanged("MinCalibrValue");
            }
        }

        public ushort MinCapValue
        {
            get { return _minCapValue; }
            set
            {
                _minCapValue = value;
                // Every assignment sends the value to the device at once, so the output follows
                // the user's edits live.
                WriteDacDirectData(_minCapValue);
                RaisePropertyChanged("MinCapValue");
            }
        }

        public ushort MaxCapValue
        {
            get { return _maxCapValue; }
            set
            {
                _maxCapValue = value;
                WriteDacDirectData(_maxCapValue);
                RaisePropertyChanged("MaxCapValue");
            }
        }

        public bool IsCalibrationEnable { get; private set; }

        public string StartPageInstruction
        {
            get
            {
                // The step-one subtitle is returned only when connected and the alarm logic is
                // locked; a null lock state counts as unlocked, the same rule
                // SetEnableCalibrationForm uses.
                var result = Properties.Resources.CalibrIsNotUnable;

                if (Host.Communicator.IsConnected)
                {
                    if (Host.ModuleConfiguration.IsLockedAlarmLogic ?? false) result = Properties.Resources.SubTitleStepOne;
                }

                return result;
            }
            }

        public int ChannelNumber { get; private set; }

        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                // Valid only when CurrMinValue <= MinCalibrValue < CurrMaxValue. With a maximum of
                // 20 and a minimum of 4, MinCalibrValue is 4 and passes; a minimum of 4.5 fails.
                if ((MinCalibrValue >= CurrMaxValue) || (MinCalibrValue < CurrMinValue))
                {
                    CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;
                    // Each failed read shows the warning and starts a background task that hides
                    // it again after 1500 ms.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(1500);
                        CurrMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
                    });
                    return false;
                }
                return true;
            }
        }

        public Visibility CurrMinMaxCalibrNotValidTextVisibility
        {
            get { return _currMinMaxCalibrNotValidTextVisibility; }
            set
            {
                _currMinMaxCalibrNotValidTextVisibility = value;
                RaisePropertyChanged("CurrMinMaxCalibrNotValidTextVisibility");
            }
        }

        public void WriteDacDirectData(ushort value)
        {
            // Looks only among this plugin's own Parameters; if no parameter has the tag, nothing
            // is written.
            IParameter param = Parameters.Find(x => x.Tag == "DacDirectData");
            if (param == null) return;
            param.CurrentValue = value;
            Host.Communicator.Write(new List<IRegister> {param.Register}, false);
        }

        public void CalibrOutsOnOff(bool isOn)
        {
            IModuleCommand cmd;
                    if (isOn)
                    {
                        // The command tag gets the channel number appended, so channel 2 uses
                        // "OutOnChannel2" to switch on and "OutsOffAllChannel2" to switch off.
                        cmd = Host.ModuleConfiguration.ModuleCommands.ToList()
                            .Find(x => x.Tag == "OutOnChannel" + ChannelNumber.ToString());
                    }
                    else {
                        cmd = Host.ModuleConfiguration.ModuleCommands.ToList()
                            .Find(x => x.Tag == "OutsOffAllChannel" + ChannelNumber.ToString());
                    }
                    Host.Communicator.Write(new List<IRegister> {cmd.Register}, true);
        }

        /// <summary>
        /// The tag addresses depend on the channel, so ChannelNumber must be set first. Only
        /// registers with no cached value are read. The converter values are assigned through their
        /// backing fields so the DAC is not written while loading; the maximum current goes through
        /// its setter, which derives MinCalibrValue from it.
        /// </summary>
        private void DownloadStaticValues()
        {
            if (Host.Communicator.IsConnected)
            {
                // The channel shifted by 5 is placed in the address, so channel 1 looks up
                // "CurrOutMin0618" and channel 2 looks up "CurrOutMin0718"; the other three
                // addresses follow the same pattern.
                string address = String.Format("CurrOutMin0{0}18", ChannelNumber + 5);
                _currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(address);
                address = String.Format("CurrOutMax0{0}1C", ChannelNumber + 5);
                _currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(address);
                address = String.Format("DacOutMin0{0}24", ChannelNumber + 5);
                _minCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(address);
                address = String.Format("DacOutMax0{0}26", ChannelNumber + 5);
                _maxCapValueParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(address);
                var parameters = new List<IParameter> {_currMinParam, _currMaxParam, _minCapValueParam, _maxCapValueParam};
                Host.Communicator.Read(parameters.FindAll(x => x.CurrentValue == null).Select(x => x.Register));
                // Convert turns a value that is still null after the read into 0.
                CurrMinValue = Convert.ToDouble(_currMinParam.CurrentValue);
                CurrMaxValue = Convert.ToDouble(_currMaxParam.CurrentValue);
                _minCapValue = Convert.ToUInt16(_minCapValueParam.CurrentValue);
                _maxCapValue = Convert.ToUInt16(_maxCapValueParam.CurrentValue);
                // All five are raised because the converter fields and the CurrMinValue
                // auto-property give no notification of their own.
                RaisePropertyChanged("CurrMinValue");
                RaisePropertyChanged("CurrMaxValue");
                RaisePropertyChanged("MinCalibrValue");
                RaisePropertyChanged("MinCapValue");
                RaisePropertyChanged("MaxCapValue");
            }
}

        public void DoFinishActions()
        {
            // The currents are stored as floats rounded to two places, so 4.004 becomes 4.0f; the
            // converter values are taken from the fields as they are.
            _currMinParam.CurrentValue = (float) Math.Round(CurrMinValue, 2);
            _currMaxParam.CurrentValue = (float) Math.Round(CurrMaxValue, 2);
            _minCapValueParam.CurrentValue = _minCapValue;
            _maxCapValueParam.CurrentValue = _maxCapValue;
            Host.VisualController.ShowMessageBox(Properties.Resources.CalibrationDataChanged,
                            MessageBoxButton.OK, MessageBoxIcon.Asterisk, null);
        }

        private void SetEnableCalibrationForm()
        {
            if (Host.Communicator.IsConnected)
            {
                // Uses the same rule as StartPageInstruction, and both are raised together so the
                // text and the enabled state change at the same moment.
                IsCalibrationEnable = Host.ModuleConfiguration.IsLockedAlarmLogic ?? false;
            }
            else
            {
                IsCalibrationEnable = false;
            }
            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }

        public override string Name
        {
            get
            {
                return "BM61CalibrationOutputs";
            }
        }

        protected override void ConnectionChanged(bool isConnected)
        {
            // On connect, values are reloaded before the enabled state is recomputed; on
            // disconnect, only the enabled state is updated.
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


        public override Visual View
        {
            // Each read builds a new view that is bound to this same view model instance.
            get { return new BM61CalibrationOutsView(this); }
        }



        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);
            // Parameters must not be empty. Any tag path that does not contain "Channel1" selects
            // channel 2.
            if (Parameters[0].TagsPath.Contains("Channel1"))
            {
                ChannelNumber = 1;
            }
            else
            {
                ChannelNumber = 2;
            }
            RaisePropertyChanged("ChannelNumber");
            // Runs after ChannelNumber is set, because the load builds its addresses from the
            // channel number.
            DownloadStaticValues();
        }

        /// <summary>
        /// Left empty, so a host refresh does not reload the calibration values.
        /// </summary>
        public override void Refresh()
        {
        }
    }
}

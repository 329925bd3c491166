/*
 * View model for a wizard that calibrates the current output of one channel, exported through MEF
 * as an IPlugin. SetParameters works out the channel number from the first parameter's tag path.
 * It then loads four stored values from the module configuration: minimum current, maximum
 * current, minimum DAC and maximum DAC, reading from the device only those not yet holding a
 * value. While the user edits the DAC values, every assignment is written to the AnalogDirectData
 * register, so the output follows the edit. Connection and alarm-lock changes recompute whether
 * calibration is enabled, and a connection also reloads the values. DoFinishActions copies the
 * edited values back into the four parameters.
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

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationOuts
{
	/// <summary>
	/// ВидимаяМодельДанных
	/// </summary>
	[Export(typeof(IPlugin))]
	public class Mk32CalibrationOutsViewModel : NodeEditorBase
	{
        /// <summary>
        /// Assigned only by DownloadStaticValues while connected; DoFinishActions writes the edited
        /// values into these same objects.
        /// </summary>
        private IParameter _currMinParam;
        private IParameter _currMaxParam;
        private IParameter _minCapParam;
        private IParameter _maxCapParam;

        private double _currMaxValue;

        /// <summary>
        /// Backing fields that DownloadStaticValues sets directly, so loading stored values does
        /// not trigger a DAC write through the property setters.
        /// </summary>
        private ushort _maxCapValue;
        private ushort _minCapValue;

        private Visibility _currMinMaxCalibrNotValidTextVisibility;
          
        /// <summary>
        /// ctor
        /// </summary>
		public Mk32CalibrationOutsViewModel()
		{
		    _currMinMaxCalibrNotValidTextVisibility = Visibility.Collapsed;
		}

        #region Свойства
        /// <summary>
        /// Each assignment writes the value straight to the DAC, so binding an editor here changes
        /// the output live.
        /// </summary>
        public ushort MinCapValue
        {
            get { return _minCapValue; }
            set
            {
                _minCapValue = value;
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

        /// <summary>
        /// Plain auto-property that raises no notification itself; DownloadStaticValues raises
        /// CurrMinValue by hand after setting it.
        /// </summary>
        public double CurrMinValue
        {
            get;
            set;
        }

        public double CurrMaxValue
        {
            get { return _currMaxValue; }
            set
            {
                _currMaxValue = value;
                // The low calibration point is 20% of the maximum, e.g. 20 mA gives 4.0 mA; the
                // range minimum CurrMinValue stays as it is.
                MinCalibrValue = Math.Round(_currMaxValue * 0.20, 2);
                RaisePropertyChanged("MinCalibrValue");
            }
        } 

        public double MinCalibrValue { get; private set; }
        
        public int ChannelNumber { get; private set; }

        /// <summary>
        /// Reading this has a side effect: when the minimum is not below the maximum (equal values
        /// included, e.g. 20 and 20), the warning text is shown and false is returned.
        /// </summary>
        public bool CurrMinMaxCalibrIsValid
        {
            get
            {
                if (CurrMinValue >= CurrMaxValue)
                {
                    CurrMinMaxCalibrNotValidTextVisibility = Visibility.Visible;

                    // A background task hides the warning again after 1500 ms, so it shows only
                    // briefly.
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

        /// <summary>
        /// True only when connected and the alarm logic lock is exactly true; see
        /// SetEnableCalibrationForm.
        /// </summary>
        public bool IsCalibrationEnable { get; private set; }

        public string StepTwoDescription
        {
            get { return String.Format("Подберите такое значение ЦАП, чтобы на унифицированном выходе канала {0} был минимальный ток калибровки {1}mA:", ChannelNumber, Math.Round(MinCalibrValue, 1)); }
        }

        public string StepThreeDescription
        {
            get { return String.Format("Подберите такое значение ЦАП, чтобы на унифицированном выходе канала {0} был максимальный ток калибровки {1}mA:", ChannelNumber, Math.Round(CurrMaxValue, 1)); }
        }
        
        public string StartPageInstruction
        {
            get
            {
                string instruction;

                // Same condition as IsCalibrationEnable; a null lock state counts as not locked
                // because of the comparison with true.
                if (Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true)
                {
                    instruction = Constants.SubTitleStepOne;
                }
                else
                {
                    instruction = Constants.CalibrIsNotUnable;
                }

                return instruction;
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
        #endregion

        /// <summary>
        /// Записываем значение в регистр RAM
        /// </summary>
        public void WriteDacDirectData(ushort value)
        {
            // The parameter is looked up by tag on every call; Parameters must contain an entry
            // tagged AnalogDirectData.
            var analogDirectDataParameter = Parameters.Find(x => x.Tag == "AnalogDirectData");
            analogDirectDataParameter.CurrentValue = value;

            // The register is written and then read back.
            Host.Communicator.Write(new List<IRegister>{analogDirectDataParameter.Register}, false);
            Host.Communicator.Read(new List<IRegister>{analogDirectDataParameter.Register});
        }

        #region Служебные методы
        void DownloadStaticValues()
	    {
	        if (Host.Communicator.IsConnected)
	        {
                // The channel is offset by 3 inside the tag; for example, channel 2 gives
                // "OutCurrentMin0550".
                string tag = string.Format("OutCurrentMin0{0}50", ChannelNumber + 3);
                _currMinParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

                tag = string.Format("OutCurrentMax0{0}54", ChannelNumber + 3);
                _currMaxParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

                tag = string.Format("OutDacMin0{0}58", ChannelNumber + 3);
                _minCapParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

                tag = string.Format("OutDacMax0{0}5A", ChannelNumber + 3);
                _maxCapParam = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);

                var parameters = new List<IParameter> {_currMinParam, _currMaxParam, _minCapParam, _maxCapParam};
                // Only parameters whose CurrentValue is still null are read, so values already
                // held are not fetched again before the conversions below.
                Host.Communicator.Read(parameters.FindAll(x => x.CurrentValue == null).Select(x => x.Register));

                CurrMinValue =  Convert.ToDouble(_currMinParam.CurrentValue);
                // Assigning through the property also derives MinCalibrValue from the maximum.
                CurrMaxValue = Convert.ToDouble(_currMaxParam.CurrentValue);
                // Assigned to the fields rather than the properties so that loading does not drive
                // the DAC.
                _minCapValue = Convert.ToUInt16(_minCapParam.CurrentValue);
                _maxCapValue = Convert.ToUInt16(_maxCapParam.CurrentValue);

                RaisePropertyChanged("CurrMinValue");
                RaisePropertyChanged("CurrMaxValue");
                RaisePropertyChanged("MinCapValue");
                RaisePropertyChanged("MaxCapValue");
	        }
	    }

        /// <summary>
        /// Called by the view after step one, because both texts depend on MinCalibrValue and
        /// CurrMaxValue, which the user may have just changed.
        /// </summary>
        internal void UpdateDescriptions()
        {
            RaisePropertyChanged("StepTwoDescription");
            RaisePropertyChanged("StepThreeDescription");
        }

        public void DoFinishActions()
        {
            // Currents are rounded to two decimals and stored as float; DAC values are stored as
            // ushort.
            _currMinParam.CurrentValue = (float)Math.Round(CurrMinValue, 2);
            _currMaxParam.CurrentValue = (float)Math.Round(CurrMaxValue, 2);
            _minCapParam.CurrentValue = MinCapValue;
            _maxCapParam.CurrentValue = MaxCapValue;
            Host.VisualController.ShowMessageBox("Калибровочные данные изменены!", MessageBoxButton.OK, MessageBoxIcon.Information);
        }

        void SetEnableCalibrationForm()
        {
            if (Host.Communicator.IsConnected)
            {
                // Comparing the nullable lock state with true maps null to false.
                IsCalibrationEnable = Host.ModuleConfiguration.IsLockedAlarmLogic == true;
            }
            else
            {
                IsCalibrationEnable = false;
            }

            // StartPageInstruction depends on the same state, so it is refreshed together with
            // IsCalibrationEnable.
            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }
        #endregion

        #region Переопределение NodeEditorBase
        /// <summary>
        /// Имя
        /// </summary>
        public override string Name
		{
            get { return "MK32CalibrationOuts"; }
		}

        /// <summary>
        /// Values are reloaded only on connect, but enablement is recomputed on both connect and
        /// disconnect.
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
		/// Визуальное представление
		/// </summary>
		public override Visual View
		{
			// A new view is created on each access, each bound to this same view model.
			get { return new Mk32CalibrationOutsView(this); }
		}

		/// <summary>
		/// Параметры
		/// </summary>
        public override void SetParameters(IEnumerable<IParameter> parameter)
		{
			base.SetParameters(parameter);

            // Channel1 to Channel4 are tested in order and the first match wins; with no match
            // ChannelNumber keeps its earlier value, 0 on first use.
            if (Parameters[0].TagsPath.Contains("Channel1"))
		    {
                ChannelNumber = 1;
		    }
            else if (Parameters[0].TagsPath.Contains("Channel2"))
            {
                ChannelNumber = 2;
            }
            else if (Parameters[0].TagsPath.Contains("Channel3"))
            {
                ChannelNumber = 3;
            }
            else if (Parameters[0].TagsPath.Contains("Channel4"))
            {
                ChannelNumber = 4;
            }

            RaisePropertyChanged("ChannelNumber");

            // Loads the stored values at once if already connected; otherwise ConnectionChanged
            // loads them later.
            DownloadStaticValues();
		}

        /// <summary>
        /// Обновить
        /// </summary>
        public override void Refresh()
        {
        }
		#endregion
	}

    /// <summary>
    /// The view identifies pages by comparing their titles with these strings, so the wizard page
    /// titles must match them exactly.
    /// </summary>
    public static class Constants
    {
        public const string TitleStepZero = "Калибровка выходного сигнала по току";
        public const string TitleStepOne = "Введите параметры, необходимые для калибровки";
        public const string TitleStepTwo = "Калибровка на минимальном токе";
        public const string TitleStepThree = "Калибровка на максимальном токе";
        public const string TitleStepFour = "Отключение режима калибровки";
        public const string TitleStepFive = "Завершение калибровки";
        
        public const string SubTitleStepOne = "Для калибровки выходного сигнала нажмите кнопку \"Начать\"";

        public const string CalibrIsNotUnable = "Калибровка доступна только при установленном соединении с модулем и блокированной сигнализации";
    }
}

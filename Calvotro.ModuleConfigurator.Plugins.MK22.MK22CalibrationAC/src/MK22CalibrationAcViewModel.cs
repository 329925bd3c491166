/*
 * Calibration plugin, exported through MEF, that captures two live ADC readings at a low and a
 * high vibration level and writes them into four module parameters. SetHost must run first: it
 * looks up the four target parameters by tag. Refresh copies the current Adc1F and AdcPoly values
 * into the live properties. The bottom and top commands snapshot those live values. DoFinishAction
 * then writes every captured snapshot to its parameter. Calibration is enabled only while the
 * module is connected and its alarm logic is locked, and this is rechecked on each connection or
 * alarm-logic event.
 */
using System.Windows.Input;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationAC
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationAC.Properties;
    
    using MessageBoxButton = System.Windows.MessageBoxButton;
    using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

    [Export(typeof (IPlugin))]
    public class MK22CalibrationAcViewModel : NodeEditorBase
    {
        /// <summary>
        /// Filled by SetHost and null until then; DoFinishAction writes to them.
        /// </summary>
        IParameter _paramAdcVar1FMinBottom;
        IParameter _paramAdcVar1FMaxTop;
        IParameter _paramAdcVarPolyMinBottom;
        IParameter _paramAdcVarPolyMaxTop;

        public MK22CalibrationAcViewModel()
        {
            // The bottom and top properties are plain auto-properties, so each command raises
            // change notification itself after copying the live readings.
            BottomAmpCommand = new RelayCommand(() =>
                {
                    this.Adc1FCh3Bottom = this.Adc1FCh3;
                    this.AdcPolyCh3Bottom = this.AdcPolyCh3;
                    RaisePropertyChanged("Adc1FCh3Bottom");
                    RaisePropertyChanged("AdcPolyCh3Bottom");
                });
            TopAmpCommand = new RelayCommand(() =>
                {
                    this.Adc1FCh3Top = this.Adc1FCh3;
                    this.AdcPolyCh3Top = this.AdcPolyCh3;
                    RaisePropertyChanged("Adc1FCh3Top");
                    RaisePropertyChanged("AdcPolyCh3Top");
                });
        }

        /// <summary>
        /// Boxed CurrentValue of the parameter tagged Adc1F; it stays null until the first Refresh.
        /// </summary>
        public object Adc1FCh3
        {
            get;
            private set;
        }

        public object AdcPolyCh3 { get; private set; }

        /// <summary>
        /// Null means no bottom capture yet. A captured value is later unboxed as ushort, so it
        /// must hold a boxed ushort.
        /// </summary>
        public object Adc1FCh3Bottom { get; set; }

        public object Adc1FCh3Top { get; set; }

        public object AdcPolyCh3Bottom { get; set; }

        public object AdcPolyCh3Top { get; set; }

        public bool IsCalibrationEnable { get; private set; }
        
        /// <summary>
        /// Uses the same condition as IsCalibrationEnable. A null IsLockedAlarmLogic fails the ==
        /// true test and counts as unlocked.
        /// </summary>
        public string StartPageInstruction => 
            (this.Host.Communicator.IsConnected && this.Host.ModuleConfiguration.IsLockedAlarmLogic == true)
            ? Resources.SubTitleStepOne : Resources.CalibrIsNotUnable;
            
        public ICommand BottomAmpCommand { get; }

        public ICommand TopAmpCommand { get; }

        public void DoFinishAction()
        {
            if (this.Adc1FCh3Bottom != null)
            {
                // The unboxing cast succeeds only if the snapshot is a boxed ushort.
                _paramAdcVar1FMinBottom.CurrentValue = (ushort)this.Adc1FCh3Bottom;
            }

            if (this.AdcPolyCh3Bottom != null)
            {
                _paramAdcVarPolyMinBottom.CurrentValue = (ushort)this.AdcPolyCh3Bottom;
            }

            if (this.Adc1FCh3Top != null)
            {
                _paramAdcVar1FMaxTop.CurrentValue = (ushort)this.Adc1FCh3Top;
            }

            if (this.AdcPolyCh3Top != null)
            {
                _paramAdcVarPolyMaxTop.CurrentValue = (ushort)this.AdcPolyCh3Top;
            }
            
            // If at least one of the four snapshots was captured, the saved-data message is shown;
            // if none was, the not-finished message is shown.
            if (this.Adc1FCh3Bottom != null || this.AdcPolyCh3Bottom != null || this.Adc1FCh3Top != null
                || this.AdcPolyCh3Top != null)
            {
               this.Host.VisualController.ShowMessageBox(Resources.CalibrationDataChanged,
                   MessageBoxButton.OK, MessageBoxIcon.Information, null );
            }
            else
            {
               this.Host.VisualController.ShowMessageBox(Resources.CalibrationNotFinished,
                   MessageBoxButton.OK, MessageBoxIcon.Information, null);
            }
        }
        
        /// <summary>
        /// Sets the ValidCurrMinEna0608 parameter to 1 or 0 and writes only that parameter's
        /// register to the module.
        /// </summary>
        public void TestSensorOnOff(bool isOn)
        {
            IParameter parameter =
                this.Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(
                    "ValidCurrMinEna0608");

            parameter.CurrentValue = (isOn) ? (ushort)1 : (ushort)0;

            this.Host.Communicator.Write(
                new List<IRegister>(new[]{ parameter.Register }), false);
        }

        private void SetEnableCalibrationForm()
        {
            // Both conditions must hold: connected, and alarm logic reported as locked (true, not
            // null).
            this.IsCalibrationEnable = this.Host.Communicator.IsConnected && this.Host.ModuleConfiguration.IsLockedAlarmLogic == true;
            // StartPageInstruction is computed, so it has no setter to raise this notification.
            RaisePropertyChanged("StartPageInstruction");
            RaisePropertyChanged("IsCalibrationEnable");
        }

        public override string Name => "MK22CalibrationAC";

        protected override void ConnectionChanged(bool isConnected)
        {
            this.SetEnableCalibrationForm();
        }

        protected override void AlarmLogicChanged(bool? isLocked)
        {
            SetEnableCalibrationForm();
        }

        public override void SetHost(IHostSupervisor host)
        {
            base.SetHost(host);
            this._paramAdcVar1FMinBottom = this.Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress("AdcVar1fMin1A30");
            this._paramAdcVarPolyMinBottom = this.Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress("AdcVarPolyMin1A34");
            this._paramAdcVar1FMaxTop = this.Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress("AdcVar1fMax1A32");
            this._paramAdcVarPolyMaxTop = this.Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress("AdcVarPolyMax1A36");
        }

        /// <summary>
        /// Each read builds a new view bound to this instance.
        /// </summary>
        public override Visual View => new MK22CalibrationAcView(this);

        /// <summary>
        /// Expects Parameters to hold entries tagged Adc1F and AdcPoly; the first match for each
        /// tag is used.
        /// </summary>
        public override void Refresh()
        {
            this.Adc1FCh3 =
                this.Parameters.Find(x => x.Tag == "Adc1F").CurrentValue;

            this.AdcPolyCh3 =
                this.Parameters.Find(x => x.Tag == "AdcPoly").CurrentValue;

            RaisePropertyChanged("Adc1FCh3");
            RaisePropertyChanged("AdcPolyCh3");
        }
    }
}

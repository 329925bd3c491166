/*
 * Exported through MEF as an IPlugin, this view model drives the calibration of four ADC channels
 * on a connected module. Refresh reads each channel's live ADC parameter into ValueChannel1 to
 * ValueChannel4 for display. The two commands copy those live values, for every ticked channel,
 * into the module's lower or upper calibration constant and then show a confirmation. New
 * parameters, connection changes and alarm-lock changes all pass through SetEnableCalibrationForm,
 * which sets the hint texts and whether calibration is enabled.
 */
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationDC
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    [Export(typeof(IPlugin))]
    public class Mk32CalibrationDcViewModel : NodeEditorBase
    {
        public Mk32CalibrationDcViewModel()
        {

            // Both hints start hidden until SetEnableCalibrationForm first runs.
            ConnectToModuleTextVisibility = Visibility.Collapsed;
            LockAlarmTextVisibility = Visibility.Collapsed;

            // All four channels start ticked, so both commands can execute from the start.
            Channel1IsActive = true;
            Channel2IsActive = true;
            Channel3IsActive = true;
            Channel4IsActive = true;

            BottomCommand = new RelayCommand(() =>
            {
                foreach (var channel in GetActiveChannels())
                {
                    // The channel number is added to 3 before string concatenation, so channel 1
                    // gives "ConstAdcMin0420" and channel 4 gives "ConstAdcMin0720".
                    var tag = "ConstAdcMin0" + (3 + channel) + "20";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    // Copies the live ADC reading of this channel into its lower constant; no null
                    // check is made on the parameter or the reading before use.
                    parameter.CurrentValue = Parameters.Find(x => x.Tag == $"Channel{channel}_Constant_ADC").CurrentValue;
                }
                // The message is shown once, after all ticked channels are written.
                Host.VisualController.ShowMessageBox(@"Калибровочные данные изменены.", MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information, null);
            }, () => GetActiveChannels().Count > 0);

            TopCommand = new RelayCommand(() =>
            {
                foreach (var channel in GetActiveChannels())
                {
                    // This is the upper-constant counterpart of the lower-constant tag, so channel
                    // 2 gives "ConstAdcMax0524".
                    var tag = "ConstAdcMax0" + (3 + channel) + "24";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    parameter.CurrentValue = Parameters.Find(x => x.Tag == $"Channel{channel}_Constant_ADC").CurrentValue;
                }
                Host.VisualController.ShowMessageBox(@"Калибровочные данные изменены.", MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information, null);
            }, () => GetActiveChannels().Count > 0);
        }

        /// <summary>
        /// This is true only when the module is connected and the lock flag is exactly true. A null
        /// lock state keeps calibration disabled.
        /// </summary>
        public bool IsEnableCalibration
        {
            get { return Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true; }
        }

        public object ValueChannel1 { get; private set; }
        public object ValueChannel2 { get; private set; }
        public object ValueChannel3 { get; private set; }
        public object ValueChannel4 { get; private set; }
        public bool Channel1IsActive { get; set; }
        public bool Channel2IsActive { get; set; }
        public bool Channel3IsActive { get; set; }
        public bool Channel4IsActive { get; set; }
        public ICommand TopCommand { get; }
        public ICommand BottomCommand { get; }
        public Visibility LockAlarmTextVisibility { get; private set; }
        public Visibility ConnectToModuleTextVisibility { get; private set; }

        public override string Name => "MK32CalibrationDC";
        public override Visual View => new Mk32CalibrationDcView(this);

        /// <summary>
        /// If the link is down, refreshing parameters are nulled and redisplayed, so old readings
        /// are not left on screen. The lock hint appears only when connected with the flag
        /// explicitly false, so a null flag shows neither hint.
        /// </summary>
        private void SetEnableCalibrationForm()
        {
            if (!Host.Communicator.IsConnected)
            {
                Parameters.FindAll(x => x.IsRefreshing).ForEach(x => x.CurrentValue = null);
                Refresh();
            }

            ConnectToModuleTextVisibility = Host.Communicator.IsConnected ? Visibility.Collapsed : Visibility.Visible;
            LockAlarmTextVisibility = Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == false ? Visibility.Visible : Visibility.Collapsed;

            // Change notices are raised by name because these values are computed here, not
            // assigned through notifying setters.
            RaisePropertyChanged("IsEnableCalibration");
            RaisePropertyChanged("LockAlarmTextVisibility");
            RaisePropertyChanged("ConnectToModuleTextVisibility");
        }


        /// <summary>
        /// Channels are returned in ascending order, 1 to 4. An empty list disables both commands
        /// through their can-execute checks.
        /// </summary>
        private List<int> GetActiveChannels()
        {
            var result = new List<int>();
            if (Channel1IsActive) { result.Add(1); }
            if (Channel2IsActive) { result.Add(2); }
            if (Channel3IsActive) { result.Add(3); }
            if (Channel4IsActive) { result.Add(4); }

            return result;
        }

        /// <summary>
        /// The base call runs first so that Parameters is filled before the form state is
        /// evaluated.
        /// </summary>
        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);
            SetEnableCalibrationForm();
        }

        public override void Refresh()
        {
            // A parameter of the layout prints its current value formatted by its data type.
            ValueChannel1 = Parameters.Find(x => x.Tag == "Channel1_Constant_ADC").ToString();
            ValueChannel2 = Parameters.Find(x => x.Tag == "Channel2_Constant_ADC").ToString();
            ValueChannel3 = Parameters.Find(x => x.Tag == "Channel3_Constant_ADC").ToString();
            ValueChannel4 = Parameters.Find(x => x.Tag == "Channel4_Constant_ADC").ToString();
            RaisePropertyChanged("ValueChannel1");
            RaisePropertyChanged("ValueChannel2");
            RaisePropertyChanged("ValueChannel3");
            RaisePropertyChanged("ValueChannel4");

        }

        /// <summary>
        /// The base handling runs before the form is re-evaluated for the new connection state.
        /// </summary>
        protected override void ConnectionChanged(bool isConnected)
        {
            base.ConnectionChanged(isConnected);
            SetEnableCalibrationForm();
        }
        /// <summary>
        /// The form is re-evaluated because the lock state controls both the lock hint and
        /// IsEnableCalibration.
        /// </summary>
        protected override void AlarmLogicChanged(bool? isLocked)
        {
            base.AlarmLogicChanged(isLocked);
            SetEnableCalibrationForm();
        }
    }
}

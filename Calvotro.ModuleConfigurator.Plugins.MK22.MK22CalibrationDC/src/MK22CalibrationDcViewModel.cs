/*
 * Shows the current ADC readings of four channels and lets the user store a channel's reading as
 * its high or low calibration level in the module configuration, announcing each stored value in a
 * message box. It is exported to MEF as an IPlugin. SetParameters finds the four reading
 * parameters by tag. SetEnableCalibrationForm recomputes the enabled flag and the two hint texts
 * after parameters are set and whenever the connection or the alarm-logic lock changes.
 * Calibration is enabled only while connected with alarm logic locked.
 */
namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22CalibrationDC
{
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.Windows;
  using System.Windows.Input;
  using System.Windows.Media;
  using Common.MVVM;
  using Interfaces;
  using Interfaces.Configurations;
  using Interfaces.Plugins;

  [Export(typeof(IPlugin))]
  public class Mk22CalibrationDcViewModel : NodeEditorBase
  {
    #region Fields

    private IParameter paramAdcChannel1;
    private IParameter paramAdcChannel2;
    private IParameter paramAdcChannel3;
    private IParameter paramAdcChannel4;
    
    #endregion

    public Mk22CalibrationDcViewModel()
    {
      TopCommand = new RelayCommand<string>(
         channelNumber =>
            {
              // The command parameter selects a ValueChannel property by name through reflection,
              // so it must be "1" to "4".
              object value = GetType().GetProperty($"ValueChannel{channelNumber}").GetValue(this, null);

              // The target tag is built from the channel number, for example "1" gives 5+1=6 and
              // so "InAdcMax062A", and "4" gives "InAdcMax092A".
              var adcMax = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress($"InAdcMax0{5 + int.Parse(channelNumber)}2A");
              // The stored value can be null if the reading parameter was not found or was cleared
              // on disconnect.
              adcMax.CurrentValue = value;

              string text = string.Format(Properties.Resources.ValueOfADCHighLevel, channelNumber, value);
              Host.VisualController.ShowMessageBox(text, MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information, null);
            });

      BottomCommand = new RelayCommand<string>(
        channelNumber =>
        {
          object value = GetType().GetProperty($"ValueChannel{channelNumber}").GetValue(this, null);

          // Same numbering as the high level, for example "2" gives "InAdcMin0728".
          var adcMin = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress($"InAdcMin0{5 + int.Parse(channelNumber)}28");
          adcMin.CurrentValue = value;

          string text = string.Format(Properties.Resources.ValueOfADCLowLevel, channelNumber, value);
          Host.VisualController.ShowMessageBox(text, MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information, null);
        });

      // Both hints start hidden, and IsCalibrationEnable starts false until
      // SetEnableCalibrationForm runs.
      LockAlarmTextVisibility = Visibility.Collapsed;
      ConnectToModuleTextVisibility = Visibility.Collapsed;
    }
    
    public ICommand TopCommand { get; }
    public ICommand BottomCommand { get; }

    public object ValueChannel1 => paramAdcChannel1?.CurrentValue;

    public object ValueChannel2 => paramAdcChannel2?.CurrentValue;

    public object ValueChannel3 => paramAdcChannel3?.CurrentValue;

    public object ValueChannel4 => paramAdcChannel4?.CurrentValue;

    public override string Name => "MK22CalibrationDC";

    public bool IsCalibrationEnable { get; private set; }

    public Visibility LockAlarmTextVisibility { get; private set; }

    public Visibility ConnectToModuleTextVisibility { get; private set; }

    private void SetEnableCalibrationForm()
    {
      if (!Host.Communicator.IsConnected)
      {
        // On disconnect, refreshing parameters are cleared so stale readings are not shown, and
        // Refresh pushes the nulls to the view.
        Parameters.FindAll(x=>x.IsRefreshing).ForEach(x=>x.CurrentValue=null);
        Refresh();
      }

      ConnectToModuleTextVisibility = Host.Communicator.IsConnected ? Visibility.Collapsed : Visibility.Visible;
      // The warning appears only when connected and the lock is explicitly false, and calibration
      // is enabled only when it is explicitly true.
      LockAlarmTextVisibility = Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == false ? Visibility.Visible : Visibility.Collapsed;
      IsCalibrationEnable = Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true;      
      // These properties have private setters without notification, so the change is raised here.
      RaisePropertyChanged(nameof(IsCalibrationEnable));
      RaisePropertyChanged(nameof(LockAlarmTextVisibility));
      RaisePropertyChanged(nameof(ConnectToModuleTextVisibility));
    }

    protected override void ConnectionChanged(bool isConnected)
    {
      SetEnableCalibrationForm();
    }

    protected override void AlarmLogicChanged(bool? isLocked)
    {
      SetEnableCalibrationForm();
    }

    public override void SetParameters(IEnumerable<IParameter> parameter)
    {
      base.SetParameters(parameter);

      // Find yields null for a missing tag, and the matching ValueChannel getter then returns
      // null.
      paramAdcChannel1 = Parameters.Find(x => x.Tag == "Channel1_Constant_ADC");
      paramAdcChannel2 = Parameters.Find(x => x.Tag == "Channel2_Constant_ADC");
      paramAdcChannel3 = Parameters.Find(x => x.Tag == "Channel3_Constant_ADC");
      paramAdcChannel4 = Parameters.Find(x => x.Tag == "Channel4_Constant_ADC");
      SetEnableCalibrationForm();
    }

    /// <summary>
    /// A new view bound to this instance is created on every read.
    /// </summary>
    public override Visual View => new MK22CalibrationDcView(this);

    public override void Refresh()
    {
      RaisePropertyChanged(nameof(ValueChannel1));
      RaisePropertyChanged(nameof(ValueChannel2));
      RaisePropertyChanged(nameof(ValueChannel3));
      RaisePropertyChanged(nameof(ValueChannel4));
    }
  }
}

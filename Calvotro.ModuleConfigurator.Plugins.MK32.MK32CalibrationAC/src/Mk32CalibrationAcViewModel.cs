/*
 * Calibration page plugin for four channels, exported to the host through MEF as an IPlugin. The
 * constructor fills ParametersDict with per-channel value slots and active flags. It then builds
 * four commands that, for every active channel, write values from the plugin's Parameters into
 * module configuration parameters found by computed tags, then report the changed channel numbers
 * in a message box. Parameter loading, connection changes and alarm-logic lock changes all lead to
 * SetEnableCalibrationForm, which recomputes the hint visibilities and the enable flag and raises
 * their notifications. Refresh mirrors parameter values into ParametersDict by tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32CalibrationAC;

[Export(typeof(IPlugin))]
public class Mk32CalibrationAcViewModel : NodeEditorBase
{
    public Mk32CalibrationAcViewModel()
    {
        // Both hints start hidden until SetEnableCalibrationForm evaluates the host state.
        ConnectToModuleTextVisibility = Visibility.Collapsed;
        LockAlarmTextVisibility = Visibility.Collapsed;
        ParametersDict = new ObservableDictionary<string, object>();

        // Keys follow the ChannelN_ and ChannelNIsActive patterns that the commands,
        // GetActiveChannels and Refresh rebuild by string formatting, so any renaming must change
        // all of them together.
        for (var i = 1; i <= 4; i++)
        {
            ParametersDict.Add($"Channel{i}_VariableVpp", new DictValue<object>());
            ParametersDict.Add($"Channel{i}_VariableRms", new DictValue<object>());
            ParametersDict.Add($"Channel{i}_VariableRpm1F", new DictValue<object>());
            // Every channel starts active, so all four commands can execute from the start.
            ParametersDict.Add($"Channel{i}IsActive", new DictValue<object> { Value = true });
        }

        // Writes each active channel's Vpp value into its Max Vpp target and its Rpm1F value into
        // its Max Vpp1F target.
        TopAmpCommand = new RelayCommand(
            () =>
            {
                var sb = new StringBuilder();
                foreach (var channelNumber in GetActiveChannels())
                {
                    sb.Append(channelNumber + ", ");
                    // The middle digit is 3 plus the channel number, so channel 1 gives
                    // "VppAdcMax0444" and channel 4 gives "VppAdcMax0744".
                    var tag = $"VppAdcMax0{3 + channelNumber}44";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    parameter.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableVpp").CurrentValue;

                    var tag1F = $"Vpp1FAdcMax0{3 + channelNumber}4C";
                    var parameter1F = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag1F);
                    parameter1F.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRpm1F").CurrentValue;
                }

                // TrimEnd strips the trailing separator, so the list "1, 3, " is shown as "1, 3".
                Host.VisualController.ShowMessageBox("Калибровочные данные канала(ов) " + sb.ToString().TrimEnd(',', ' ') + " изменены.",
                    MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information);
            },
            () => GetActiveChannels().Count > 0);

        // Same loop as TopAmpCommand but writes the Min Vpp and Min Vpp1F targets, with tag
        // endings 40 and 48.
        BottomAmpCommand = new RelayCommand(
            () =>
            {
                var sb = new StringBuilder();
                foreach (var channelNumber in GetActiveChannels())
                {
                    sb.Append(channelNumber + ", ");
                    var tag = $"VppAdcMin0{3 + channelNumber}40";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    parameter.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableVpp").CurrentValue;

                    var tag1F = $"Vpp1FAdcMin0{3 + channelNumber}48";
                    var parameter1F = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag1F);
                    parameter1F.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRpm1F").CurrentValue;
                }

                Host.VisualController.ShowMessageBox("Калибровочные данные канала(ов) " + sb.ToString().TrimEnd(',', ' ') + " изменены.",
                    MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information);
            },
            () => GetActiveChannels().Count > 0);

        // Writes each active channel's Rms value into its Max Const target; the Rms1F target still
        // takes the Rpm1F value, as in all four commands.
        TopRmsCommand = new RelayCommand(
            () =>
            {
                var sb = new StringBuilder();
                foreach (var channelNumber in GetActiveChannels())
                {
                    sb.Append(channelNumber + ", ");
                    var tag = $"ConstAdcMax0{3 + channelNumber}34";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    parameter.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRms").CurrentValue;

                    var tag1F = $"Rms1FAdcMax0{3 + channelNumber}3C";
                    var parameter1F = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag1F);
                    parameter1F.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRpm1F").CurrentValue;
                }

                Host.VisualController.ShowMessageBox("Калибровочные данные канала(ов) " + sb.ToString().TrimEnd(',', ' ') + " изменены.",
                    MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information);
            },
            () => GetActiveChannels().Count > 0);

        // Min counterpart of TopRmsCommand, using tag endings 30 and 38.
        BottomRmsCommand = new RelayCommand(
            () =>
            {
                var sb = new StringBuilder();
                foreach (var channelNumber in GetActiveChannels())
                {
                    sb.Append(channelNumber + ", ");
                    var tag = $"ConstAdcMin0{3 + channelNumber}30";
                    var parameter = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag);
                    parameter.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRms").CurrentValue;

                    var tag1F = $"Rms1FAdcMin0{3 + channelNumber}38";
                    var parameter1F = Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag1F);
                    parameter1F.CurrentValue =
                        Parameters.Find(x => x.Tag == $"Channel{channelNumber}_VariableRpm1F").CurrentValue;
                }

                Host.VisualController.ShowMessageBox("Калибровочные данные канала(ов) " + sb.ToString().TrimEnd(',', ' ') + " изменены.",
                    MessageBoxButton.OK, System.Windows.Forms.MessageBoxIcon.Information);
            },
            () => GetActiveChannels().Count > 0);
    }


    public override string Name => "MK32CalibrationAC";
    /// <summary>
    /// Every read creates a new view bound to this same instance.
    /// </summary>
    public override Visual View => new Mk32CalibrationAcView(this);

    /// <summary>
    /// Compared with == true because the lock state is nullable; null counts as not locked and
    /// keeps calibration disabled.
    /// </summary>
    public bool IsEnableCalibration =>
        Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == true;

    public ICommand TopAmpCommand { get; }
    public ICommand BottomAmpCommand { get; }

    public ICommand TopRmsCommand { get; }
    public ICommand BottomRmsCommand { get; }

    /// <summary>
    /// These have private setters without notification; SetEnableCalibrationForm raises their
    /// change events itself.
    /// </summary>
    public Visibility LockAlarmTextVisibility { get; private set; }
    public Visibility ConnectToModuleTextVisibility { get; private set; }

    public ObservableDictionary<string, object> ParametersDict { get; }

    /// <summary>
    /// Returns channel numbers in ascending order from 1 to 4. Each ChannelNIsActive value must
    /// hold a bool, or the direct cast throws.
    /// </summary>
    private List<int> GetActiveChannels()
    {
        var result = new List<int>();
        for (var i = 1; i <= 4; i++)
        {
            if ((bool)ParametersDict[$"Channel{i}IsActive"].Value)
            {
                result.Add(i);
            }
        }

        return result;
    }

    /// <summary>
    /// Clears the values of refreshing parameters on disconnect and pushes them into ParametersDict
    /// through Refresh, so no readings remain from the lost connection.
    /// </summary>
    private void SetEnableCalibrationForm()
    {
        if (!Host.Communicator.IsConnected)
        {
            Parameters.FindAll(x => x.IsRefreshing).ForEach(x => x.CurrentValue = null);
            Refresh();
        }

        ConnectToModuleTextVisibility = Host.Communicator.IsConnected ? Visibility.Collapsed : Visibility.Visible;
        // The lock hint shows only when connected and the lock state is explicitly false; while
        // disconnected only the connect hint shows.
        LockAlarmTextVisibility = Host.Communicator.IsConnected && Host.ModuleConfiguration.IsLockedAlarmLogic == false
            ? Visibility.Visible
            : Visibility.Collapsed;
        // IsEnableCalibration is computed, so the view learns of a change only through this event.
        RaisePropertyChanged(nameof(IsEnableCalibration));
        RaisePropertyChanged(nameof(LockAlarmTextVisibility));
        RaisePropertyChanged(nameof(ConnectToModuleTextVisibility));
    }

    public override void SetParameters(IEnumerable<IParameter> parameter)
    {
        // The base call runs first so that Parameters holds the new set before the form state is
        // evaluated.
        base.SetParameters(parameter);
        SetEnableCalibrationForm();
    }

    public override void Refresh()
    {
        // Only parameters whose Tag equals a dictionary key are copied, as their string form; all
        // other parameters are skipped.
        foreach (var p in Parameters)
        {
            if (ParametersDict.ContainsKey(p.Tag))
            {
                ParametersDict[p.Tag].Value = p.ToString();
            }
        }
    }

    protected override void ConnectionChanged(bool isConnected)
    {
        // Each host state change reruns the same form update after the base handling.
        base.ConnectionChanged(isConnected);
        SetEnableCalibrationForm();
    }

    protected override void AlarmLogicChanged(bool? isLocked)
    {
        base.AlarmLogicChanged(isLocked);
        SetEnableCalibrationForm();
    }
}

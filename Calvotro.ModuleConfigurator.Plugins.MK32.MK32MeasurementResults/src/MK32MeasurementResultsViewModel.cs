/*
 * Shows live and configured values of a four-channel module as text and indicator brushes, all
 * kept in one dictionary keyed by parameter tag that the view model exposes to its view. The
 * constructor creates every entry up front, and Refresh fills them from the host's parameters. It
 * writes the static limits and bus settings first, then the logic outputs, channel values, main
 * values, currents and jump latches. Static values are read from the device when the communicator
 * is connected, and a connection change triggers either a reload or a reset. SetHost must run
 * before Refresh, since every update reads through Host. A second export at the end differs only
 * in its name and in which out-current limit tags it reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;

using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32MeasurementResults
{
    [Export(typeof(IPlugin))]
    public class MK32MeasurementResultsViewModel : NodeEditorBase
    {
        public MK32MeasurementResultsViewModel()
        {
            // The update methods assign to the Value of entries they look up by tag, so every tag
            // they write must be added here first.
            ParameterValueDict = new ObservableDictionary<string, object>();

            // i1 and i2 run from 0x8 to 0xB and i3 from 4 to 7 alongside channels 1 to 4. Channel
            // 1 yields ConstValueMin0818, ConstValueMax081C, VariableValueMax0820,
            // OutCurrentMin0450 and, since 2*1-1 = 1, OutCurrentMin0F14. Channel 4 yields
            // ConstValueMin0B18 and OutCurrentMin0F74.
            for ( int i1 = 0x8, i2 = 0x8, i3 = 0x4, channelNumber = 1; channelNumber <= 4; channelNumber++, i3++, i1++, i2++ )
            {
                ParameterValueDict.Add( $"Channel{channelNumber}_OffMode", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_ErrorSenseHigh", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_ErrorSenseLow", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_Current", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_MainValue", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_ConstantADC", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_PluginVariableRms", new DictValue<object>() );
                ParameterValueDict.Add( $"Channel{channelNumber}_PluginVariableVpp", new DictValue<object>() );
                ParameterValueDict.Add( $"ConstValueMin0{i1:X}18", new DictValue<object>() );
                ParameterValueDict.Add( $"ConstValueMax0{i1:X}1C", new DictValue<object>() );
                ParameterValueDict.Add( $"VariableValueMax0{i2:X}20", new DictValue<object>() );
                // Must stay in step with the tags from GetOutCurrentParams, the derived class's
                // OutCurrentMin0F14-style tags included.
                ParameterValueDict.Add( $"OutCurrentMin0{i3}50", new DictValue<object>() );
                ParameterValueDict.Add( $"OutCurrentMax0{i3}54", new DictValue<object>() );
                // Both sets of out-current tags are created, so the GetOutCurrentParams of either
                // class finds entries to write into.
                ParameterValueDict.Add( $"OutCurrentMin0F{2 * channelNumber - 1}4", new DictValue<object>() );
                ParameterValueDict.Add( $"OutCurrentMax0F{2 * channelNumber - 1}8", new DictValue<object>() );
            }

            // Fourteen logic outputs, Out_1 to Out_14, followed by eight jump latches and eight
            // active flags numbered 00 to 07.
            for ( int i = 1; i <= 14; i++ )
                ParameterValueDict.Add( $"Out_{i}", new DictValue<object>() );

            ParameterValueDict.Add( "WarState", new DictValue<object>() );
            ParameterValueDict.Add( "Alarm", new DictValue<object>() );

            for ( int i = 0; i <= 7; i++ )
                ParameterValueDict.Add( $"ControlJumpLatch_0{i}", new DictValue<object>() );

            for ( int i = 0; i <= 7; i++ )
                ParameterValueDict.Add( $"ControlJumpLatchActive_0{i}", new DictValue<object>() );

            ParameterValueDict.Add( "RS485Off", new DictValue<object>() );
            ParameterValueDict.Add( "Address1408", new DictValue<object>() );
            ParameterValueDict.Add( "Speed140A", new DictValue<object>() );
        }

        /// <summary>
        /// Keys are parameter tags; values are display strings or indicator brushes.
        /// </summary>
        public ObservableDictionary<string, object> ParameterValueDict { get; }

        /// <summary>
        /// Collects twelve channel limit parameters (three for each register from 0x8 to 0xB), the
        /// out-current limits from GetOutCurrentParams, and the address and speed settings, then
        /// writes their text into the dictionary.
        /// </summary>
        private void UpdateStaticValues()
        {
            var downloadingParameters = new List<IParameter>();

            string tag;

            for ( int i = 0x8; i <= 0xB; i++ )
            {
                tag = $"ConstValueMin0{i:X}18";
                downloadingParameters.Add( Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress( tag ) );
                tag = $"ConstValueMax0{i:X}1C";
                downloadingParameters.Add( Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress( tag ) );
                tag = $"VariableValueMax0{i:X}20";
                downloadingParameters.Add( Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress( tag ) );
            }

            downloadingParameters.AddRange( GetOutCurrentParams() );

            tag = "Address1408";
            downloadingParameters.Add( Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress( tag ) );

            tag = "Speed140A";
            downloadingParameters.Add( Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress( tag ) );

            // When connected, only parameters with no ModuleValue yet are read, at low priority,
            // and the dictionary is updated only if that read succeeds. When disconnected, it is
            // filled at once from whatever values the parameters already hold.
            if ( Host.Communicator.IsConnected )
            {
                var downloadingRegisters = downloadingParameters
                   .FindAll( x => x.ModuleValue == null )
                   .Select( x => x.Register ).ToList();

                Host.Communicator.BeginRead( downloadingRegisters, ECommunicatorRequestPriority.Low, callback =>
                {
                    if ( callback.State == ECommunicatorRequestState.CompletedWithSuccess )
                        UpdateDictionary();
                } );
            }
            else
                UpdateDictionary();

            // Runs either from the read callback or directly; when called off the dispatcher
            // thread it re-posts itself through BeginInvoke, so the writes happen only on that
            // thread. Keys come from GetTagAndAddressStringFromParameter and must match the tags
            // built in the constructor.
            void UpdateDictionary()
            {
                if ( Host.VisualController.Dispatcher.IsInvokeRequired )
                    Host.VisualController.Dispatcher.BeginInvoke( (Action)UpdateDictionary );
                else
                    foreach ( var parameter in downloadingParameters )
                        ParameterValueDict[parameter.GetTagAndAddressStringFromParameter()].Value = parameter.ToString();
            }
        }

        /// <summary>
        /// Returns eight out-current limits, a minimum and a maximum for each r from 4 to 7; for
        /// example, r = 4 gives OutCurrentMin0450 and OutCurrentMax0454. The derived class
        /// overrides this to read other tags.
        /// </summary>
        protected virtual List<IParameter> GetOutCurrentParams()
        {
            var parameters = new List<IParameter>();
            for (int r = 0x4; r <= 0x7; r++)
            {
                string tag = $"OutCurrentMin0{r}50";
                parameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
                tag = $"OutCurrentMax0{r}54";
                parameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
            }
            return parameters;
        }

        public void UpdateMainValue()
        {
            for ( int channelNumber = 1; channelNumber <= 4; channelNumber++ )
            {
                var mainValueParameter = Parameters.Find( x => x.Tag == $"Channel{channelNumber}_MainValue" );
                ParameterValueDict[mainValueParameter.Tag].Value = mainValueParameter.ToString();
            }
        }
        /// <summary>
        /// Parses the value's text as a double in the current culture and formats it with the
        /// pattern that matches formatMeasure. For example, 3.14159 with "##.##" gives "3.14", and
        /// 0.5 with "#.###" gives "0.500". Null input, unparsable text or an unknown pattern all
        /// yield null.
        /// </summary>
        public static string ConvertParamValue( object value, string formatMeasure )
        {
            if ( value is null )
                return null;

            if ( !double.TryParse( value.ToString(), out var convertedValue ) )
                return null;

            switch ( formatMeasure )
            {
                case "#.###":
                    return convertedValue.ToString( "0.000" );
                case "##.##":
                    return convertedValue.ToString( "#0.00" );
                case "###.#":
                    return convertedValue.ToString( "##0.0" );
                case "####":
                    return convertedValue.ToString( "###0" );
                default:
                    return null;
            }
        }

        private void UpdateCurrentValues()
        {
            for ( int channelNumber = 1; channelNumber <= 4; channelNumber++ )
            {
                string tagCurrent = $"Channel{channelNumber}_Current";
                string tagCurrentAboveCh = $"Channel{channelNumber}_ErrorSenseHigh";
                string tagCurrentBelowCh = $"Channel{channelNumber}_ErrorSenseLow";

                // The parameter object itself is passed, so its ToString supplies the text to
                // parse; the high and low error-sense flags both light red.
                ParameterValueDict[tagCurrent].Value = ConvertParamValue( Parameters.Find( x => x.Tag == tagCurrent ), "##.##" );
                ParameterValueDict[tagCurrentAboveCh].Value = ConvertToBrush( Parameters.Find( x => x.Tag == tagCurrentAboveCh ).ToString(), Colors.Red );
                ParameterValueDict[tagCurrentBelowCh].Value = ConvertToBrush( Parameters.Find( x => x.Tag == tagCurrentBelowCh ).ToString(), Colors.Red );
            }
        }
        private void UpdateCommonChannelValues()
        {
            // Off-mode flags light green. RS485Off is found by substring, and if it is not found
            // the null-conditional passes null, which shows ghost white.
            foreach ( var offMode in Parameters.FindAll( x => x.Tag.Contains( "_OffMode" ) ) )
                ParameterValueDict[offMode.Tag].Value = ConvertToBrush( offMode.ToString(), Colors.Green );

            ParameterValueDict["RS485Off"].Value = ConvertToBrush( Parameters.Find( x => x.Tag.Contains( "RS485Off" ) )?.ToString(), Colors.Red );

            // The _ConstantADC, _PluginVariableRms and _PluginVariableVpp values are shown as
            // plain parameter text, without ConvertParamValue formatting.
            var parameters = Parameters.FindAll( x => x.Tag.Contains( "_ConstantADC" ) || x.Tag.Contains( "_PluginVariableRms" ) || x.Tag.Contains( "_PluginVariableVpp" ) );

            foreach ( var param in parameters )
                ParameterValueDict[param.Tag].Value = param.ToString();
        }
        private void UpdateLogicOutsValue()
        {
            // Any tag containing Out_ matches, so each such parameter needs a dictionary entry.
            // The warning state lights orange and the alarm red.
            foreach ( var logicOut in Parameters.FindAll( x => x.Tag.Contains( "Out_" ) ) )
                ParameterValueDict[logicOut.Tag].Value = ConvertToBrush( logicOut.ToString(), Colors.Red );

            var tagWarState = "WarState";
            var tagAlarm = "Alarm";

            ParameterValueDict[tagWarState].Value = ConvertToBrush( Parameters.Find( x => x.Tag.Contains( tagWarState ) ).ToString(), Colors.Orange );
            ParameterValueDict[tagAlarm].Value = ConvertToBrush( Parameters.Find( x => x.Tag.Contains( tagAlarm ) ).ToString(), Colors.Red );
        }
        /// <summary>
        /// Maps "0" to gray, "1" to the red, green or orange brush, and any other text, null
        /// included, to ghost white; a "1" with any other color leaves the result null. The brush
        /// is created synchronously through Dispatcher.Invoke and returned once that call
        /// completes.
        /// </summary>
        private Brush ConvertToBrush( string boolOrNullValue, Color color )
        {
            Brush result = null;

            Host.VisualController.Dispatcher.Invoke( () =>
            {
                switch ( boolOrNullValue )
                {
                    case "0":
                        result = IndicatorBrushes.GetGrayRadialBrush();
                        break;
                    case "1":
                        if ( color == Colors.Red )
                            result = IndicatorBrushes.GetRedRadialBrush();
                        else if ( color == Colors.Green )
                            result = IndicatorBrushes.GetGreenRadialBrush();
                        else if ( color == Colors.Orange )
                            result = IndicatorBrushes.GetOrangeRadialBrush();
                        break;
                    default:
                        result = IndicatorBrushes.GetGhostWhiteRadialBrush();
                        break;
                }
            } );

            return result;
        }

        public override string Name => "MK32Browser";

        /// <summary>
        /// Each call adds another handler. On connect the static values are reloaded; on disconnect
        /// every refreshing parameter's CurrentValue is cleared and Refresh redraws, so the
        /// indicators fall back to their empty state.
        /// </summary>
        public override void SetHost( IHostSupervisor host )
        {
            base.SetHost( host );

            Host.Communicator.ConnectionChanged += ( s, e ) =>
            {
                if ( e.IsConnected )
                    UpdateStaticValues();
                else
                {
                    var downloadedParameters = Parameters.FindAll( x => x.IsRefreshing );
                    downloadedParameters.ForEach( x => x.CurrentValue = null );
                    Refresh();
                }
            };
        }

        /// <summary>
        /// Builds a new view on each access, each one bound to this same view model.
        /// </summary>
        public override System.Windows.Media.Visual View => new MK32MeasurementResultsView( this );

        /// <summary>
        /// Static values are requested first; each later step writes its own set of entries from
        /// parameters already held.
        /// </summary>
        public override void Refresh()
        {
            UpdateStaticValues();
            UpdateLogicOutsValue();
            UpdateCommonChannelValues();
            UpdateMainValue();
            UpdateCurrentValues();
            UpdateJumpLatch();
        }

        /// <summary>
        /// For each of the eight latches, both the latch value and its active flag are shown as
        /// indicators that light red.
        /// </summary>
        private void UpdateJumpLatch()
        {
            string currentTag;
            for ( int jumpNumber = 0; jumpNumber <= 7; jumpNumber++ )
            {
                currentTag = $"ControlJumpLatch_0{jumpNumber}";
                var parameterValue = Parameters.Find( x => x.Tag == currentTag );
                ParameterValueDict[parameterValue.Tag].Value = ConvertToBrush( parameterValue.ToString(), Colors.Red );
                currentTag = $"ControlJumpLatchActive_0{jumpNumber}";
                var parameterStatus = Parameters.Find( x => x.Tag == currentTag );
                ParameterValueDict[parameterStatus.Tag].Value = ConvertToBrush( parameterStatus.ToString(), Colors.Red );
            }
        }
        
    }

     /// <summary>
     /// The same view model exported under another name, differing only in the out-current limit
     /// tags it reads.
     /// </summary>
     [Export(typeof(IPlugin))]
    public class MK32V170MeasurementResultsViewModel : MK32MeasurementResultsViewModel
    {
        public override string Name => "MK32Browser_Gte1.7";

        /// <summary>
        /// Steps r through 1, 3, 5 and 7, giving OutCurrentMin0F14 and OutCurrentMax0F18 for r = 1
        /// up to OutCurrentMin0F74 for r = 7. These are the same tags the base constructor adds as
        /// 0F{2n-1}.
        /// </summary>
        protected override List<IParameter> GetOutCurrentParams()
        {
            var parameters = new List<IParameter>();
            for (int r = 0x1; r <= 0x7; r+=2)
            {
                string tag = $"OutCurrentMin0F{r}4";
                parameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
                tag = $"OutCurrentMax0F{r}8";
                parameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
            }
            return parameters;
        }
    }
}

/*
 * Shows live MK22 measurement results by keeping a dictionary of display values keyed by parameter
 * tag, filled in the constructor so every later update only sets Value on an entry created there.
 * Refresh runs a fixed sequence of update methods that read the plugin's Parameters, turn them
 * into formatted numbers, unit captions or indicator brushes, and write them into that dictionary.
 * Test-point and DAC limit values come from the host's module configuration instead. While
 * connected, any of those that have no module value are read from the device asynchronously, and
 * the results are copied on the UI thread once the read succeeds. SetHost ties this to connection
 * changes: a reconnect triggers that read, and a disconnect clears refreshing parameters and
 * redraws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.MK22.MK22MeasurementResults
{
    [System.ComponentModel.Composition.Export(typeof(IPlugin))]
    public class MK22MeasurementResultsViewModel : NodeEditorBase
    {
        public MK22MeasurementResultsViewModel()
        {
            // Every key used by the update methods must be added here, because they index the
            // dictionary without adding entries.
            ParameterValueDict = new ObservableDictionary<string, object>();

            // The letter and DAC number advance with the channel, so channel 1 gets keys such as
            // TestPointData_10A28 and OutDacMin062C, and channel 4 gets TestPointData_40D34 and
            // OutDacMax092E.
            char outPointLetter = 'A';
            for (int outDacNumber = 6, channelNumber = 1; channelNumber <= 4; channelNumber++, outPointLetter++, outDacNumber++)
            {
                ParameterValueDict.Add($"Channel{channelNumber}_Data", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_Current", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_OffMode", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_ModeStop", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_ErrorSenseHigh", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_ErrorSenseLow", new DictValue<object>());
                // The unit caption starts as the bare resource text, and UpdateParamUnit later
                // appends the unit once the parameter has a value.
                ParameterValueDict.Add($"Channel{channelNumber}_MeasurUnit", new DictValue<object>() { Value = Properties.Resources.Parameter});
                ParameterValueDict.Add($"Channel{channelNumber}_OutPoint_1", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_OutPoint_2", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_OutPoint_3", new DictValue<object>());
                ParameterValueDict.Add($"Channel{channelNumber}_OutPoint_4", new DictValue<object>());
                ParameterValueDict.Add($"TestPointData_10{outPointLetter}28", new DictValue<object>());
                ParameterValueDict.Add($"TestPointData_20{outPointLetter}2C", new DictValue<object>());
                ParameterValueDict.Add($"TestPointData_30{outPointLetter}30", new DictValue<object>());
                ParameterValueDict.Add($"TestPointData_40{outPointLetter}34", new DictValue<object>());
                ParameterValueDict.Add($"OutDacMin0{outDacNumber}2C", new DictValue<object>());
                ParameterValueDict.Add($"OutDacMax0{outDacNumber}2E", new DictValue<object>());
            }
            // Creates entries Out_1 through Out_12 for the logic-output indicators written by
            // UpdateLogicOutsValue.
            for (int outNumber = 1; outNumber <= 12; outNumber++)
            {
                ParameterValueDict.Add($"Out_{outNumber}", new DictValue<object>());
            }
            ParameterValueDict.Add("PluginWarState", new DictValue<object>());
            ParameterValueDict.Add("PluginAlarmState", new DictValue<object>());
        }

        public ObservableDictionary<string, object> ParameterValueDict { get; }

        /// <summary>
        /// Gathers 16 test-point parameters (4 per letter A–D) and 8 DAC min/max parameters (DACs
        /// 6–9) by tag and address, then publishes their string forms, which are keyed the same way
        /// the constructor builds them.
        /// </summary>
        private void UpdateTestPointDataAndOutDacValues()
        {
            List<IParameter> testPointDataParameters = new List<IParameter>();
            string tag;
            for (char outPointLetter = 'A'; outPointLetter <= 'D'; outPointLetter++)
            {
                tag = $"TestPointData_10{outPointLetter}28";
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = $"TestPointData_20{outPointLetter}2C";
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = $"TestPointData_30{outPointLetter}30";
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = $"TestPointData_40{outPointLetter}34";
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
            }
            List<IParameter> outDacParameters = new List<IParameter>();
            for (int outDacNumber = 6; outDacNumber < 10; outDacNumber++)
            {
                tag = $"OutDacMin0{outDacNumber}2C";
                outDacParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = $"OutDacMax0{outDacNumber}2E";
                outDacParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
            }

            // When connected, only parameters still lacking a module value are requested, so
            // values already read are not fetched again; when offline, whatever values are cached
            // are shown straight away.
            if (Host.Communicator.IsConnected)
            {
                List<IRegister> regsToRead = testPointDataParameters
                    .FindAll(x => x.ModuleValue == null)
                    .Select(x => x.Register)
                    .ToList();

                regsToRead.AddRange(
                    outDacParameters
                    .FindAll(x => x.ModuleValue == null)
                    .Select(x => x.Register)
                );

                // The callback runs when the read finishes; on failure nothing is copied and the
                // previous display stays.
                Host.Communicator.BeginRead(regsToRead, ECommunicatorRequestPriority.High,
                    f =>
                    {
                        if (f.State == ECommunicatorRequestState.CompletedWithSuccess)
                        {
                            Update();
                        }
                    }
                );
            }
            else
            {
                Update();
            }

            // The dictionary key comes from each parameter's tag-and-address string, so it must
            // match a key the constructor added.
            void Update()
            {
                // Read callbacks can arrive off the UI thread, so the copy is queued on the
                // dispatcher there; otherwise it runs inline with the same two loops.
                if (Host.VisualController.Dispatcher.IsInvokeRequired)
                {
                    Host.VisualController.Dispatcher.BeginInvoke(new Action(
                        () =>
                        {
                            foreach (var testPointDataParam in testPointDataParameters)
                            {
                                ParameterValueDict[testPointDataParam.GetTagAndAddressStringFromParameter()].Value = testPointDataParam.ToString();
                            }
                            foreach (var outDacParam in outDacParameters)
                            {
                                ParameterValueDict[outDacParam.GetTagAndAddressStringFromParameter()].Value = outDacParam.ToString();
                            }
                        })
                    );
                }
                else
                {
                    foreach (var testPointDataParam in testPointDataParameters)
                    {
                        ParameterValueDict[testPointDataParam.GetTagAndAddressStringFromParameter()].Value = testPointDataParam.ToString();
                    }
                    foreach (var outDacParam in outDacParameters)
                    {
                        ParameterValueDict[outDacParam.GetTagAndAddressStringFromParameter()].Value = outDacParam.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// For each channel the FormatOut parameter's text picks the number format applied to the
        /// Data value.
        /// </summary>
        public void UpdateParameterValue()
        {
            for (int channelNumber = 1; channelNumber <= 4; channelNumber++)
            {
                var formatMeasure = Parameters.Find(x => x.Tag == $"Channel{channelNumber}_FormatOut").ToString();
                object paramValue = Parameters.Find(x => x.Tag == $"Channel{channelNumber}_Data").CurrentValue;
                ParameterValueDict[$"Channel{channelNumber}_Data"].Value = ConvertParamValue(paramValue, formatMeasure);
            }
        }

        /// <summary>
        /// Returns null when the value is null, does not parse as a double in the current culture,
        /// or the format is none of the four known patterns. For 3.14159: "#.###" gives "3.142",
        /// "##.##" gives "3.14", "###.#" gives "3.1", and "####" gives "3".
        /// </summary>
        public string ConvertParamValue(object value, string formatMeasure)
        {
            if (value == null)
                return null;

            if (!double.TryParse(value.ToString(), out double valueAsDouble))
                return null;

            switch (formatMeasure)
            {
                case "#.###":
                    return valueAsDouble.ToString("0.000");
                case "##.##":
                    return valueAsDouble.ToString("#0.00");
                case "###.#":
                    return valueAsDouble.ToString("##0.0");
                case "####":
                    return valueAsDouble.ToString("###0");
                default:
                    return null;
            }
        }

        private void UpdateCurrentValues()
        {
            for (int channelNumber = 1; channelNumber <= 4; channelNumber++)
            {
                var tagCurrent = $"Channel{channelNumber}_Current";
                var tagCurrentAboveCh = $"Channel{channelNumber}_ErrorSenseHigh";
                var tagCurrentBelowCh = $"Channel{channelNumber}_ErrorSenseLow";

                // Passes the parameter object itself, so its ToString text is what gets parsed and
                // shown with two decimals.
                ParameterValueDict[tagCurrent].Value = ConvertParamValue(Parameters.Find(x => x.Tag == tagCurrent), "##.##");
                // High and low sense-error flags both light red when their text is "1".
                ParameterValueDict[tagCurrentAboveCh].Value = ConvertToBrush(Parameters.Find(x => x.Tag == tagCurrentAboveCh).ToString(), Colors.Red);
                ParameterValueDict[tagCurrentBelowCh].Value = ConvertToBrush(Parameters.Find(x => x.Tag == tagCurrentBelowCh).ToString(), Colors.Red);
            }
        }

        /// <summary>
        /// Matches tags like Channel1_OutPoint_3, each of which has a dictionary entry from the
        /// constructor.
        /// </summary>
        private void UpdateTestPointsValues()
        {
            foreach (var testPointParameter in Parameters.FindAll(x => x.Tag.Contains("_OutPoint")))
            {
                ParameterValueDict[testPointParameter.Tag].Value = ConvertToBrush(testPointParameter.ToString(), Colors.Red);
            }
        }

        /// <summary>
        /// Off-mode flags light red, while mode-stop flags light orange.
        /// </summary>
        private void UpdateCommonChannelValues()
        {
            foreach (var parameter in Parameters.FindAll(x => x.Tag.Contains("_OffMode")))
            {
                ParameterValueDict[parameter.Tag].Value = ConvertToBrush(parameter.ToString(), Colors.Red);
            }
            foreach (var parameter in Parameters.FindAll(x => x.Tag.Contains("_ModeStop")))
            {
                ParameterValueDict[parameter.Tag].Value = ConvertToBrush(parameter.ToString(), Colors.Orange);
            }
        }

        /// <summary>
        /// Every tag containing "Out_" needs a matching dictionary entry, or the indexer lookup
        /// fails.
        /// </summary>
        private void UpdateLogicOutsValue()
        {
            foreach (var logicOutParam in Parameters.FindAll(x => x.Tag.Contains("Out_")))
            {
                ParameterValueDict[logicOutParam.Tag].Value = ConvertToBrush(logicOutParam.ToString(), Colors.Red);
            }

            // Uses the first parameter whose tag contains the name; warning shows orange and alarm
            // shows red.
            ParameterValueDict["PluginWarState"].Value = ConvertToBrush(Parameters.Find(x => x.Tag.Contains("PluginWarState")).ToString(), Colors.Orange);
            ParameterValueDict["PluginAlarmState"].Value = ConvertToBrush(Parameters.Find(x => x.Tag.Contains("PluginAlarmState")).ToString(), Colors.Red);
        }

        /// <summary>
        /// With a value the caption becomes the resource text, a comma and the parameter's string
        /// form; without one it falls back to the bare resource text.
        /// </summary>
        private void UpdateParamUnit()
        {
            foreach (var parameter in Parameters.FindAll(x => x.Tag.Contains("_MeasurUnit")))
            {
                var unitValue = ParameterValueDict[parameter.Tag];

                unitValue.Value = parameter.CurrentValue != null ? $"{Properties.Resources.Parameter}, {parameter}" : Properties.Resources.Parameter;
            }
        }

        /// <summary>
        /// Converts string value to Brush
        /// if null or value none of "0" or "1" - returns GhostWhiteRadialBrush
        /// </summary>
        private Brush ConvertToBrush(string boolOrNullValue, Color color)
        {
            // Invoke blocks until the delegate has run on the UI thread, so brush is assigned
            // before it is returned and the brush objects are created on that thread.
            Brush brush = null;

            Host.VisualController.Dispatcher.Invoke(() =>
            {
                switch (boolOrNullValue)
                {
                    case "0":
                        brush = IndicatorBrushes.GetGrayRadialBrush();
                        break;
                    case "1":
                        // Color is a struct compared by channel values; with "1" and a color other
                        // than red, green or orange, no case matches and null is returned.
                        if (color == Colors.Red)
                        {
                            brush = IndicatorBrushes.GetRedRadialBrush();
                            break;
                        }
                        if (color == Colors.Green)
                        {
                            brush = IndicatorBrushes.GetGreenRadialBrush();
                            break;
                        }
                        if (color == Colors.Orange)
                        {
                            brush = IndicatorBrushes.GetOrangeRadialBrush();
                        }
                        break;
                    default:
                        brush = IndicatorBrushes.GetGhostWhiteRadialBrush();
                        break;
                }
            });
            return brush;
        }

        public override string Name
        {
            get => "MK22Browser";
        }

        public override void SetHost(IHostSupervisor host)
        {
            // The base call runs first so Host is available for the subscription below.
            base.SetHost(host);

            // Init communicator connection changed
            Host.Communicator.ConnectionChanged += (s, e) =>
            {
                if (e.IsConnected)
                {
                    // On reconnect only the test-point and DAC values are re-read; the other
                    // indicators update on the next Refresh.
                    UpdateTestPointDataAndOutDacValues();
                }
                else
                {
                    // Clearing the current values of refreshing parameters makes the following
                    // Refresh show ghost-white indicators and empty numbers instead of stale
                    // readings.
                    var parameters = Parameters.FindAll(x => x.IsRefreshing);
                    parameters.ForEach(x => x.CurrentValue = null);
                    Refresh();
                }
            };
        }

        /// <summary>
        /// Each access builds a new view bound to this same view model instance.
        /// </summary>
        public override Visual View => new MK22MeasurementResultsView(this);

        /// <summary>
        /// The synchronous updates run first; the last step may start an asynchronous device read
        /// that fills test-point and DAC values later.
        /// </summary>
        public override void Refresh()
        {
            UpdateLogicOutsValue();
            UpdateCommonChannelValues();
            UpdateParameterValue();
            UpdateCurrentValues();
            UpdateTestPointsValues();
            UpdateParamUnit();

            UpdateTestPointDataAndOutDacValues();
        }
    }
}

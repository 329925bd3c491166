/*
 * Fills a keyed table of display values for two measurement channels, status flags, logic outputs
 * and test point data, taking them from the host's module parameters. Refresh runs the updaters in
 * a fixed order. Flag parameters become indicator brushes through ConvertToBrush, numeric
 * parameters become formatted text through ConvertParamValue, and unit labels get the unit
 * appended. Test point data may also be read from the device first. SetHost must run before
 * Refresh or any updater, since they all reach Host. Updaters look up an entry by parameter tag
 * and set its Value, so every tag they match needs a key created in the constructor.
 */
using System.Linq;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults.Properties;
using Calvotro.ModuleConfigurator.Common.Styles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Media;

namespace Calvotro.ModuleConfigurator.Plugins.MK11.MK11MeasurementResults
{
    /// <summary>
    /// The MEF export lets a composition container discover this view model as an IPlugin.
    /// </summary>
    [Export(typeof(IPlugin))] 
	public class Mk11MeasurementResultsViewModel : NodeEditorBase
	{
		#region Constructors

        [Localizable(true)]
        public Mk11MeasurementResultsViewModel()
        {
            // One entry per displayed value, keyed by parameter tag; all start empty except the
            // two unit labels, which start with Resources.Parameter so the label shows before any
            // unit is known.
            ParameterValueDict = new ObservableDictionary<string, object>
            {
                { "Channel1_Defect", new DictValue<object>() },
                { "Channel1_Test", new DictValue<object>() },
                { "Channel1_Point1", new DictValue<object>() },
                { "Channel1_Point2", new DictValue<object>() },
                { "Channel1_Point3", new DictValue<object>() },
                { "Channel1_Point4", new DictValue<object>() },
                { "Channel1_Param", new DictValue<object>() },
                { "Channel1_Current", new DictValue<object>() },
                { "Channel1_CurrentAbove", new DictValue<object>() },
                { "Channel1_CurrentBelow", new DictValue<object>() },
                { "TestPointData_10817", new DictValue<object>() },
                { "TestPointData_2081B", new DictValue<object>() },
                { "TestPointData_3081F", new DictValue<object>() },
                { "TestPointData_40823", new DictValue<object>() },
                { "Channel2_Defect", new DictValue<object>() },
                { "Channel2_Test", new DictValue<object>() },
                { "Channel2_Point1", new DictValue<object>() },
                { "Channel2_Point2", new DictValue<object>() },
                { "Channel2_Point3", new DictValue<object>() },
                { "Channel2_Point4", new DictValue<object>() },
                { "Channel2_Param", new DictValue<object>() },
                { "Channel2_Current", new DictValue<object>() },
                { "Channel2_CurrentAbove", new DictValue<object>() },
                { "Channel2_CurrentBelow", new DictValue<object>() },
                { "TestPointData_10917", new DictValue<object>() },
                { "TestPointData_2091B", new DictValue<object>() },
                { "TestPointData_3091F", new DictValue<object>() },
                { "TestPointData_40923", new DictValue<object>() },
                { "Status_ErrLD", new DictValue<object>() },
                { "Status_ResLD", new DictValue<object>() },
                { "Status_LgOffSt", new DictValue<object>() },
                { "Status_LgOffUs", new DictValue<object>() },
                { "Status_RS_Off", new DictValue<object>() },
                { "Status_CAN_Off", new DictValue<object>() },
                { "Status_OneWr", new DictValue<object>() },
                { "Status_Calibr", new DictValue<object>() },
                { "Out_1", new DictValue<object>() },
                { "Out_2", new DictValue<object>() },
                { "Out_3", new DictValue<object>() },
                { "Out_4", new DictValue<object>() },
                { "Out_5", new DictValue<object>() },
                { "Out_6", new DictValue<object>() },
                { "Out_7", new DictValue<object>() },
                { "Out_8", new DictValue<object>() },
                { "PluginWarState", new DictValue<object>() },
                { "PluginAlarmState", new DictValue<object>() },
                { "Channel1_Unit", new DictValue<object>
                {
                    Value = Resources.Parameter,
                }},
                { "Channel2_Unit", new DictValue<object>
                {
                    Value = Resources.Parameter,
                }}
            };
        }

        #region Properties

        /// <summary>
        /// The dictionary instance never changes; only the Value of its entries is replaced.
        /// </summary>
        public ObservableDictionary<string, object> ParameterValueDict { get; }

        #endregion

        #endregion

        #region NodeEditorBase Members

        public override string Name => "MK11Browser";

        /// <summary>
        /// Представление вью модели
        /// </summary>
        public override Visual View => new Mk11MeasurementResultsView(this);


        #endregion

        #region Private Methods

        /// <summary>
        /// Обновление значений тестовых точек
        /// </summary>
        private void UpdateTestPointDataValues ()
        {
            // Collects the eight test point parameters whose tags match the TestPointData keys in
            // the constructor.
            var testPointDataParameters = new List<IParameter>();

            // For i = 8 the tags are TestPointData_10817, _2081B, _3081F and _40823; for i = 9 the
            // middle digit becomes 9, giving the other four keys.
            for (var i = 8; i <= 9; i++)
            {
                var tag = string.Format("TestPointData_10{0}17", i);
                // Each lookup result is added as returned, and the later loops use each entry
                // directly.
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = string.Format("TestPointData_20{0}1B", i);
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = string.Format("TestPointData_30{0}1F", i);
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));

                tag = string.Format("TestPointData_40{0}23", i);
                testPointDataParameters.Add(Host.ModuleConfiguration.ParametersGroup.FindParameterByTagAndAddress(tag));
            }

            // Local functions may be called before their declaration; both capture
            // testPointDataParameters.
            UpdateValuesFromHost();

            void UpdateValuesFromHost()
            {
                if (Host.Communicator.IsConnected)
                {
                    // Only parameters whose ModuleValue is still null are requested, so values
                    // already read are not requested again.
                    var registers = testPointDataParameters.FindAll(x => x.ModuleValue == null).Select(x => x.Register);
                    // The dictionary is updated only when the read succeeds; any other final state
                    // leaves the previous text in place.
                    Host.Communicator.BeginRead(registers, ECommunicatorRequestPriority.High, f =>
                    {
                        if (f.State == ECommunicatorRequestState.CompletedWithSuccess)
                        {
                            UpdateValuesFromModule();
                        }
                    });
                }
                else
                {
                    // Without a connection, the values the parameters already hold are shown as
                    // they are.
                    UpdateValuesFromModule();
                }
            }

            void UpdateValuesFromModule()
            {
                // The read callback can arrive off the UI thread. In that case the writes are
                // queued with BeginInvoke and happen later; otherwise they run at once.
                if (Host.VisualController.Dispatcher.IsInvokeRequired)
                {
                    Host.VisualController.Dispatcher.BeginInvoke((Action)delegate
                    {
                        foreach (var parameter in testPointDataParameters)
                        {
                            // The key is built from the parameter's tag and address and must equal
                            // one of the TestPointData keys.
                            ParameterValueDict[parameter.GetTagAndAddressStringFromParameter()].Value = parameter.ToString();
                        }
                    });
                }
                else
                {
                    foreach (var parameter in testPointDataParameters)
                    {
                        ParameterValueDict[parameter.GetTagAndAddressStringFromParameter()].Value = parameter.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// конверт значений
        /// </summary>
        public void UpdateParameterValue()
        {
            // Each channel's output format parameter, as text, selects one of the four patterns
            // handled by ConvertParamValue.
            var format1 = Parameters.Find(x => x.Tag == "Channel1_FormatOut").ToString();
            var format2 = Parameters.Find(x => x.Tag == "Channel2_FormatOut").ToString();

            // The raw CurrentValue is converted, so the shown text follows the channel's format
            // and not the parameter's own string form.
            var value = Parameters.Find(x => x.Tag == "Channel1_Param").CurrentValue;

            ParameterValueDict["Channel1_Param"].Value =
                ConvertParamValue(value, format1);

            value = Parameters.Find(x => x.Tag == "Channel2_Param").CurrentValue;

            ParameterValueDict["Channel2_Param"].Value =
                ConvertParamValue(value, format2);


        }

        /// <summary>
        /// конвертирование в формат
        /// </summary>
        /// <param name="value"></param>
        /// <param name="formatMeasure"></param>
        /// <returns></returns>
        public string ConvertParamValue(object value, string formatMeasure)
        {
            // Returns null in three cases: a null value, text that does not parse as a double, or
            // an unknown format. In each case the bound field shows nothing.
            if (value == null)
            {
                return null;
            }

            // The value goes through its string form, so any object whose text parses as a number
            // is accepted, using the current culture.
            if (!double.TryParse(value.ToString(), out var number))
            {
                return null;
            }

            // The device's display patterns map to .NET custom formats, where 0 forces a digit.
            // For example, 0.5 gives "0.500" for "#.###", "0.50" for "##.##", "0.5" for "###.#"
            // and "0" or "1" for "####" after rounding.
            switch (formatMeasure)
            {
                case "#.###":
                    return number.ToString("0.000");
                case "##.##":
                    return number.ToString("#0.00");
                case "###.#":
                    return number.ToString("##0.0");
                case "####":
                    return number.ToString("###0");
                // A format outside the four patterns, including null, shows no value.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Обновление токов
        /// </summary>
        private void UpdateCurrentValues()
        {
            // The parameter object itself is passed, so its ToString text is parsed; with "##.##"
            // a text of 4.2 becomes "4.20".
            ParameterValueDict["Channel1_Current"].Value =
                ConvertParamValue(Parameters.Find(x => x.Tag == "Channel1_Current"), "##.##");
            ParameterValueDict["Channel2_Current"].Value =
                ConvertParamValue(Parameters.Find(x => x.Tag == "Channel2_Current"), "##.##");

            // The above and below limit flags light red when their text is "1", gray when "0", and
            // ghost white otherwise.
            ParameterValueDict["Channel1_CurrentAbove"].Value =
                ConvertToBrush(
                    Parameters.Find(x => x.Tag == "Channel1_CurrentAbove").ToString(),
                    Colors.Red
                );

            ParameterValueDict["Channel2_CurrentAbove"].Value =
                ConvertToBrush(
                    Parameters.Find(x => x.Tag == "Channel2_CurrentAbove").ToString(),
                    Colors.Red);

            ParameterValueDict["Channel1_CurrentBelow"].Value =
                ConvertToBrush(
                    Parameters.Find(x => x.Tag == "Channel1_CurrentBelow").ToString(),
                    Colors.Red);

            ParameterValueDict["Channel2_CurrentBelow"].Value =
                ConvertToBrush(
                    Parameters.Find(x => x.Tag == "Channel2_CurrentBelow").ToString(),
                    Colors.Red);
        }

        /// <summary>
        /// Обновление значения Пороговых значений
        /// </summary>
        void UpdateTestPointsValues()
        {
            // Every parameter whose tag contains "_Point" is written to the entry with the same
            // tag, such as Channel1_Point3.
            var setpoints = Parameters.FindAll(x => x.Tag.Contains("_Point"));

            foreach (var para in setpoints)
            {
                ParameterValueDict[para.Tag].Value =
                    ConvertToBrush(
                        para.ToString(),
                        Colors.Red);
            }
        }

        /// <summary>
        ///     Обновит общие значения для канала, типа Дефектов и Неисправностей
        /// </summary>
        void UpdateCommonChannelValues()
        {
            // Defect flags use red while test flags use orange, so the two kinds are told apart at
            // a glance.
            var defectsAndFaults = Parameters.FindAll(x => x.Tag.Contains("_Defect"));

            foreach (var para in defectsAndFaults)
            {
                ParameterValueDict[para.Tag].Value =
                    ConvertToBrush(
                        para.ToString(),
                        Colors.Red);
            }

            var tests = Parameters.FindAll(x => x.Tag.Contains("_Test"));

            foreach (var para in tests)
            {
                ParameterValueDict[para.Tag].Value =
                    ConvertToBrush(
                        para.ToString(),
                        Colors.Orange);
            }
        }

        /// <summary>
        ///     Обновить значения логических входов/выходов.
        /// </summary>
        void UpdateLogicOutsValue()
        {
            // Matches tags such as Out_1 to Out_8; output format tags like Channel1_FormatOut have
            // no underscore after "Out" and are not matched.
            var logicOuts = Parameters.FindAll(x => x.Tag.Contains("Out_"));

            foreach (var para in logicOuts)
            {
                ParameterValueDict[para.Tag].Value =
                    ConvertToBrush(
                        para.ToString(),
                        Colors.Red);
            }
            // The warning and alarm states are looked up one by one and written to fixed keys,
            // warning in orange and alarm in red.
            var pluginWarState = Parameters.Find(x => x.Tag.Contains("PluginWarState"));
            ParameterValueDict["PluginWarState"].Value =
                ConvertToBrush(
                    pluginWarState.ToString(),
                    Colors.Orange);

            var pluginAlarmState = Parameters.Find(x => x.Tag.Contains("PluginAlarmState"));
            ParameterValueDict["PluginAlarmState"].Value =
                ConvertToBrush(
                    pluginAlarmState.ToString(),
                    Colors.Red);

        }

        /// <summary>
        ///     Обновить значение статуса.
        /// </summary>
        void UpdateStatusValues ()
        {
            // Every tag containing "Status" lights orange when its text is "1".
            var status = Parameters.FindAll(x => x.Tag.Contains("Status"));
            foreach (var para in status)
            {
                ParameterValueDict[para.Tag].Value =
                    ConvertToBrush(
                        para.ToString(),
                        Colors.Orange);
            }
        }

        /// <summary>
        /// Обновление определнный параметров
        /// </summary>
        void UpdateParamUnit()
        {
            // If a unit parameter has no current value, the label is Resources.Parameter alone;
            // otherwise ", " and the parameter's text are appended. For example, a text of X gives
            // the label plus ", X".
            var parUnit = Parameters.FindAll(x => x.Tag.Contains("_Unit"));

            foreach (var par in parUnit)
            {
                var dictItem = ParameterValueDict[par.Tag];

                dictItem.Value =
                    par.CurrentValue == null
                    ? Resources.Parameter
                    : Resources.Parameter + ", " + par;
            }
        }

        /// <summary>
        /// Конвертирует логическое значение (побитное) в цвет.
        /// </summary>
        Brush ConvertToBrush (string boolOrNullValue, Color color)
        {
            // The brush is created inside the dispatcher call and stored in this captured local,
            // which is returned after Invoke.
            Brush brush = null;
            Host.VisualController.Dispatcher.Invoke((Action)(() =>
            {
                switch (boolOrNullValue)
                {
                    // "0" means the flag is off, so it shows gray whatever color was asked for.
                    case "0":
                        brush = IndicatorBrushes.GetGrayRadialBrush();
                        break;
                    // "1" shows the requested color. Only red, green and orange have brushes, so
                    // any other color leaves brush null.
                    case "1":
                        if (color == Colors.Red)
                        {
                            brush = IndicatorBrushes.GetRedRadialBrush();
                        }
                        else if (color == Colors.Green)
                        {
                            brush = IndicatorBrushes.GetGreenRadialBrush();
                        }
                        else if (color == Colors.Orange)
                        {
                            brush = IndicatorBrushes.GetOrangeRadialBrush();
                        }
                        break;
                    // Null or any other text, such as an unread value, shows ghost white so it
                    // differs from a flag that is off.
                    default:
                        brush = IndicatorBrushes.GetGhostWhiteRadialBrush();
                        break;
                }
                    
            }));

            return brush;
        }

        #endregion

        /// <summary>
        /// base.SetHost runs first so that Host is set before the handler below uses
        /// Host.Communicator.
        /// </summary>
        public override void SetHost (IHostSupervisor host)
        {
            base.SetHost(host);

            Host.Communicator.ConnectionChanged += (s, e) =>
            {
                if (e.IsConnected)
                {
                    // On connect, only test point data is read; the other indicators change on the
                    // next Refresh.
                    UpdateTestPointDataValues();
                }
                else
                {
                    // On disconnect, the refreshing parameters lose their current values, and
                    // Refresh redraws every indicator and text from the cleared values.
                    var refreshingParameters = Parameters.FindAll(parameter => parameter.IsRefreshing);
                    refreshingParameters.ForEach(parameter => parameter.CurrentValue = null);
                    Refresh();
                }
            };
        }

        /// <summary>
        /// The brush and text updaters run first. UpdateTestPointDataValues runs last because it
        /// may start an asynchronous device read whose results arrive later.
        /// </summary>
        public override void Refresh()
        {
            UpdateCommonChannelValues();
            UpdateParameterValue();
            UpdateCurrentValues();
            UpdateLogicOutsValue();
            UpdateStatusValues();
            UpdateTestPointsValues();
            UpdateParamUnit();
            UpdateTestPointDataValues();

        }
    }
}

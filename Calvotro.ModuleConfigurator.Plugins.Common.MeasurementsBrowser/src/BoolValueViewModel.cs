/*
 * Shows a boolean measurement as a round indicator brush. Update reads the value at offset 0 of
 * the parameter's register content through its data type and formats it with the parameter's
 * format. It then picks a brush: "0" gives gray, "1" gives the indicator color, and anything else
 * gives ghost white, including the null used at construction. Brushes are always built on the
 * host's UI dispatcher, and the change is announced through RaisePropertyChanged so a bound view
 * redraws.
 */
using System;
using System.Windows.Media;

using Calvotro.ModuleConfigurator.Common.Styles;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;

namespace Calvotro.ModuleConfigurator.Plugins.Common.MeasurementsBrowser
{
    /// <summary>
    /// Bool data view.
    /// </summary>
    public class BoolValueViewModel : UpdatedValue
    {
        /// <summary>
        /// Color view.
        /// </summary>
        private readonly Color color;

        /// <summary>
        /// Host supervisor.
        /// </summary>
        private readonly IHostSupervisor hostSupervisor;

        /// <summary>
        /// Measurement parameter.
        /// </summary>
        private readonly MeasurementParameterViewModel parameter;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolValueViewModel"/> class.
        /// </summary>
        /// <param name="parameter">Measurement parameter.</param>
        /// <param name="color">Color.</param>
        /// <param name="hostSupervisor">Host supervisor.</param>
        public BoolValueViewModel(MeasurementParameterViewModel parameter, Color color, IHostSupervisor hostSupervisor)
        {
            this.parameter = parameter;
            this.color = color;
            this.hostSupervisor = hostSupervisor;
            // Starting from the null case makes the indicator ghost white until the first Update
            // runs.
            Brush = ConvertToBrush(null, this.color);
        }

        /// <summary>
        /// Gets Brush.
        /// </summary>
        public Brush Brush { get; private set; }

        /// <summary>
        /// Update view.
        /// </summary>
        public override void Update()
        {
            // The register content is whatever the browser's last successful Refresh read; offset
            // 0 takes the value from the start of that content.
            var value = parameter.DataType.FetchValue(parameter.Register.Content, 0);
            var stringValue = parameter.DataType.ConvertToString(value, parameter.Format);
            // The brush depends on the formatted text, not the raw value, so the format decides
            // whether the string is exactly "0" or "1".
            Brush = ConvertToBrush(stringValue, color);
            // Brush has a private setter with no notification of its own, so this call is what
            // tells the binding to re-read it.
            RaisePropertyChanged(nameof(Brush));
        }

        /// <summary>
        /// Convert data to brush.
        /// </summary>
        /// <param name="boolOrNullValue">Data value.</param>
        /// <param name="indicatorColor">Indicator color.</param>
        /// <returns>Brush.</returns>
        private Brush ConvertToBrush(string boolOrNullValue, Color indicatorColor)
        {
            Brush brush = null;
            // Dispatcher.Invoke runs the switch on the UI thread and waits for it to finish, so
            // brush is assigned before the return below reads it.
            hostSupervisor.VisualController.Dispatcher.Invoke(
                (Action)(() =>
                    {
                        switch (boolOrNullValue)
                        {
                            case "0":
                                brush = IndicatorBrushes.GetGrayRadialBrush();
                                break;
                            case "1":
                                // Only red, green and orange are matched, the three colors
                                // MeasurementParameterViewModel passes; any other color leaves
                                // brush null.
                                if (indicatorColor == Colors.Red)
                                {
                                    brush = IndicatorBrushes.GetRedRadialBrush();
                                }
                                else if (indicatorColor == Colors.Green)
                                {
                                    brush = IndicatorBrushes.GetGreenRadialBrush();
                                }
                                else if (indicatorColor == Colors.Orange)
                                {
                                    brush = IndicatorBrushes.GetOrangeRadialBrush();
                                }

                                break;
                            default:
                                brush = IndicatorBrushes.GetGhostWhiteRadialBrush();
                                break;
                        }
                    }));
            return brush;
        }
    }
}

/*
 * Plugin editor that turns a typed formula in T into one period of a test waveform and writes it
 * as sample bytes into the module's buffer parameters. SetParameters picks out the size, period
 * and two buffer-half parameters by tag. The Size setter, the not-written flags and FillGraph all
 * dereference those fields, so SetParameters must find them first. CalculateCommand parses
 * Function, samples it over one 2π cycle into volts, splits the bytes across the two halves and
 * plots the volts. Refresh instead replots from the bytes the buffer parameters hold. Period and
 * Size also drive the total-time and frequency labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator;

namespace Calvotro.ModuleConfigurator.Plugins.Common.TestSignalGenerator
{
    /// <summary>
    /// Exported to MEF under the IPlugin contract.
    /// </summary>
    [Export(typeof (IPlugin))]
    public class TestSignalGeneratorViewModel : NodeEditorBase
    {
        /// <summary>
        /// Halves of the 128-byte sample buffer: part 1 holds bytes 0..63 and part 2 holds bytes
        /// 64..127. CalculateCommand writes them in that layout and FillGraph reads them back the
        /// same way.
        /// </summary>
        private IParameter bufferPart1;
        private IParameter bufferPart2;

        /// <summary>
        /// Period [us]
        /// </summary>
        private IParameter periodParam;

        /// <summary>
        /// Num of points in one period
        /// </summary>
        private IParameter sizeParam;

        public TestSignalGeneratorViewModel()
        {
            DataPoints = new List<OxyPlot.DataPoint>();

            CalculateCommand = new RelayCommand(() =>
                                                    {
                                                        // A null or empty Function is treated as "0", which
                                                        // gives a flat 2.5 V line. A parse failure throws
                                                        // ParseException out of the command.
                                                        var node =
                                                            MathExpressionParser.Parse(
                                                                                       string.IsNullOrEmpty(Function)
                                                                                           ? "0"
                                                                                           : Function);

                                                        // One 2π cycle is spread over Size points, so T runs
                                                        // from 0 to just below 2π. With Size 64, dx is about
                                                        // 0.098 and point 16 gets T = π/2.
                                                        var dx = 2 * Math.PI/Convert.ToByte(Size);
                                                        // Fixed at 128 to match the device buffer; the Size
                                                        // setter refuses more.
                                                        var volts = new double[128];
                                                        // Points from Size up to 127 are never written and
                                                        // stay at 0 V, so they become 0 bytes.
                                                        for (var i = 0; i < Convert.ToByte(Size); i++)
                                                        {
                                                            // The formula's -1..1 range maps onto 0..5 V around
                                                            // a 2.5 V midpoint and is then clamped. SIN(T) at
                                                            // π/2 gives 5 V, and anything beyond ±1 saturates.
                                                            volts[i] = node.Calc(i*dx)*2.5 + 2.5;

                                                            if (volts[i] > 5)
                                                            {
                                                                volts[i] = 5;
                                                            }
                                                            if (volts[i] < 0)
                                                            {
                                                                volts[i] = 0;
                                                            }
                                                        }

                                                        // The samples go to the module's buffer as bytes,
                                                        // 0..5 V scaled onto 0..255: 64 bytes a part.
                                                        var samples = volts.Select(v => (byte) Math.Round(v/5*255)).ToArray();
                                                        // Worked through: 2.5 V becomes 127.5, which
                                                        // Math.Round's default half-to-even rounding turns
                                                        // into 128; 5 V gives 255.
                                                        bufferPart1.CurrentValue = samples.Take(64).ToArray();
                                                        bufferPart2.CurrentValue = samples.Skip(64).ToArray();

                                                        // The plot shows the unrounded volts rather than the
                                                        // stored bytes. It can therefore differ from a later
                                                        // Refresh by up to half a byte step, about 0.01 V.
                                                        FillGraph(volts);
                                                    });
        }

        public override string Name
        {
            get { return "MK71MK73TestSignalGen"; }
        }

        public override System.Windows.Media.Visual View
        {
            // Each read builds a new view bound to this view model.
            get { return new TestSignalGeneratorView(this); }
        }

        public object Size
        {
            // Null until SetParameters has found the size parameter.
            get { return (sizeParam == null) ? null : sizeParam.CurrentValue; }
            set
            {
                // Throws if the value is outside 0..128, the samples the module's buffer holds, and
                // also if parameters are not set yet, since sizeParam is then null.
                var size = Convert.ToByte(value);
                if (size > 128)
                    throw new ArgumentOutOfRangeException(nameof(value));
                sizeParam.CurrentValue = size;
                // The labels and the not-written flag depend on Size, so their changes are raised
                // too.
                RaisePropertyChanged("Size");
                RaisePropertyChanged("SizeIsNotWrote");
                RaisePropertyChanged("LabelPeriod");
                RaisePropertyChanged("LabelFreq");
            }
        }

        public bool SizeIsNotWrote
        {
            // True only while connected and when the module's stored size differs from the value
            // edited here. Offline it is always false.
            get { return (Host.Communicator.IsConnected && sizeParam.ModuleValueIsNotEqualCurrentValue); }
        }

        public object Period
        {
            get
            {
                if (periodParam == null || periodParam.CurrentValue == null)
                {
                    return null;
                }
                // The parameter holds the period times 10 as an unsigned 16-bit count. A stored
                // 125 reads as 12.5, and the largest value is 6553.5.
                return (UInt16) periodParam.CurrentValue/10.0;
            }
            set
            {
                // Without the parameter the value is dropped, but the changes are still raised.
                // Convert.ToUInt16 rounds the scaled value, so 12.34 is stored as 123 and reads
                // back as 12.3. A negative value or one above 6553.5 throws OverflowException.
                if (periodParam != null)
                {
                    // A dot or a comma separates the decimals under every culture; the value is
                    // stored times 10, so 12.5 becomes 125.
                    periodParam.CurrentValue = Convert.ToUInt16(Convert.ToDouble(value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture)*10);
                }

                RaisePropertyChanged("Period");
                RaisePropertyChanged("PeriodIsNotWrote");
                RaisePropertyChanged("LabelPeriod");
                RaisePropertyChanged("LabelFreq");
            }
        }

        public bool PeriodIsNotWrote
        {
            get { return (Host.Communicator.IsConnected) && (periodParam.ModuleValueIsNotEqualCurrentValue); }
        }

        [Localizable(true)]
        public string LabelPeriod
        {
            get
            {
                if (Period == null || Size == null)
                {
                    return "--";
                }

                // Total cycle time is the per-point period times the number of points, divided by
                // 1000. For example, 12.5 × 128 / 1000 shows 1.6.
                return (((double) Period*(byte) Size)/1000).ToString("F1") + Resources.Ms;
            }
        }

        [Localizable(true)]
        public string LabelFreq
        {
            get
            {
                if (Period == null || Size == null)
                {
                    return "--";
                }
                // Cycle frequency is one million divided by period times points. For example, 12.5
                // × 128 = 1600 shows 625.0.
                return ((1000000/((double) Period*(byte) Size))).ToString("F1") + Resources.Hz;
            }
        }

        /// <summary>
        /// Read only when CalculateCommand runs; setting it raises no change and triggers no
        /// recalculation.
        /// </summary>
        public string Function { get; set;}
        /// <summary>
        /// FillGraph replaces the whole list rather than editing it in place.
        /// </summary>
        public List<OxyPlot.DataPoint> DataPoints { get; set; }
        

        public ICommand CalculateCommand { get; private set;}


        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // Each lookup runs only while its field is still null. A later call keeps parameters
            // already found and fills in only the missing ones.
            if (sizeParam == null)
            {
                sizeParam = Parameters.Find(x => x.Tag == "PWM_Size");
            }

            if (periodParam == null)
            {
                periodParam = Parameters.Find(x => x.Tag == "PWM_Period");
            }

            if (bufferPart1 == null)
            {
                bufferPart1 = Parameters.Find(x => x.Tag == "PWM_Buffer_part1");
            }

            if (bufferPart2 == null)
            {
                bufferPart2 = Parameters.Find(x => x.Tag == "PWM_Buffer_part2");
            }
        }

        /// <summary>
        /// Raises every derived property and replots from the stored buffer bytes, not from a new
        /// calculation.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            RaisePropertyChanged("Size");
            RaisePropertyChanged("SizeIsNotWrote");
            RaisePropertyChanged("Period"); 
            RaisePropertyChanged("PeriodIsNotWrote"); 
            RaisePropertyChanged("LabelPeriod"); 
            RaisePropertyChanged("LabelFreq");

            FillGraph();
        }

        [Localizable(true)]
        private void FillGraph(IList<double> yPoints = null)
        {
            // Nothing is drawn until a period is known. A zero period shows an error instead,
            // because every point would otherwise share x = 0.
            if (periodParam.CurrentValue == null)
            {
                return;
            }
            if ((UInt16) periodParam.CurrentValue == 0)
            {
                Host.VisualController.ShowInfoMessage(new InfoMessageData(Resources.ZeroPeriodError));
                return;
            }

            // Rebuilds the full 128-byte buffer from the two halves, with part 2 placed from index
            // 64. A missing half leaves its bytes at 0.
            var buffer = new byte[128];
            var part1 = (byte[]) bufferPart1.CurrentValue;
            if (part1 != null)
            {
                Array.Copy(part1, buffer, part1.Length);
            }

            if (bufferPart2.CurrentValue != null)
            {
                var part2 = (byte[]) bufferPart2.CurrentValue;
                if (part2 != null)
                {
                    Array.Copy(part2, 0, buffer, 64, part2.Length);
                }
            }


            DataPoints = new List<OxyPlot.DataPoint>();
            for (var i = 0; i < buffer.Length; i++)
            {
                // x uses the same /1000 scale as LabelPeriod. With Period 12.5, point 10 sits at
                // 0.125 and point 127 at 1.5875.
                var x = i*Convert.ToDouble(Period)/1000.0;
                double y;
                // Without yPoints the bytes are converted back to volts, 255 giving 5 V. With
                // yPoints, all 128 entries are read, which the volts array from CalculateCommand
                // supplies.
                if (yPoints == null)
                {
                    y = Convert.ToDouble(buffer[i])/255.0*5;
                    
                }
                else
                {
                    y = yPoints[i];                    
                }
                DataPoints.Add(new OxyPlot.DataPoint(x, y));
            }

            // The change is queued on the visual controller's dispatcher with BeginInvoke, and the
            // method returns without waiting for it.
            Host.VisualController.Dispatcher.BeginInvoke(new Action(() => RaisePropertyChanged("DataPoints")));
        }
    }
}

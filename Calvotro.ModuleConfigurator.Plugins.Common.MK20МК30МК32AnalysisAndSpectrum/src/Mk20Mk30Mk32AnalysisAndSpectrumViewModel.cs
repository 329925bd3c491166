/*
 * Reads sampled signal or spectrum data from a connected module in two stages and plots it with
 * OxyPlot. RequestCommand writes a one-byte command to the module's command register; the byte is
 * built from the selected channel, mode and period. On success, a worker task polls the sample
 * status register until its completion field is set. ReadData then fetches the whole sample block,
 * and BuildLinearPlot turns it into a line series. SetParameters must run before any request,
 * because it finds the status parameter and sets the command address and Y-axis title from the
 * module name. The two Visibility properties act as the busy state that enables Request and
 * Cancel, and CancelProgressState returns everything to idle.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using Calvotro.ModuleConfigurator.Common.MVVM;
using Calvotro.ModuleConfigurator.Interfaces;
using Calvotro.ModuleConfigurator.Interfaces.Communicators;
using Calvotro.ModuleConfigurator.Interfaces.Configurations;
using Calvotro.ModuleConfigurator.Interfaces.Plugins;
using Calvotro.ModuleConfigurator.Plugins.Common.MK20МК30МК32AnalysisAndSpectrum.Properties;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProvider;
using Calvotro.ModuleConfigurator.XmlModuleConfigurationsProviderDataTypes.DataTypes;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

#endregion

namespace Calvotro.ModuleConfigurator.Plugins.Common.MK20МК30МК32AnalysisAndSpectrum
{
    /// <summary>
    /// Exported through MEF composition under the IPlugin contract.
    /// </summary>
    [UsedImplicitly]
    [Export(typeof(IPlugin))]
    public class Mk20Mk30Mk32AnalysisAndSpectrumViewModel : NodeEditorBase
    {
        /// <summary>
        /// Visible from the command write until the status poll reports completion, and part of the
        /// busy state checked by both commands' CanExecute.
        /// </summary>
        private Visibility executingRequestTextVisibility;

        /// <summary>
        /// Set only by CancelCommand and cleared only in CancelProgressState. Either the status
        /// poll or ReadData's progress feedback reads it, depending on which stage is running.
        /// </summary>
        private bool isCancellationRequest;

        private Visibility readingNowProgressVisibility;

        /// <summary>
        /// Command register address chosen by module type in SetParameters; it is 0 until
        /// SetParameters assigns it.
        /// </summary>
        private int requestAddress;

        /// <summary>
        /// Found by tag in SetParameters and null before that, so SetParameters must have run
        /// before a request reaches the poll, which dereferences it.
        /// </summary>
        private IParameter statusParameter;

        [Localizable(true)]
        public Mk20Mk30Mk32AnalysisAndSpectrumViewModel()
        {
            PlotModel = new PlotModel();

            readingNowProgressVisibility = Visibility.Collapsed;
            executingRequestTextVisibility = Visibility.Collapsed;

            // The request text is shown before the write, so CanExecute already reports busy while
            // the write is pending. The response goes to ProcessResponse.
            RequestCommand = new RelayCommand(delegate
            {
                ExecutingRequestTextVisibility = Visibility.Visible;
                Host.Communicator.BeginWrite(new[]
                {
                    new RequestRegister(requestAddress, SignalAndSpectrumCommandCode())
                }, ECommunicatorRequestPriority.High, true, ProcessResponse);
            },
                delegate
                {
                    // Allowed only when idle (both indicators collapsed) and connected.
                    return ReadingNowProgressVisibility == Visibility.Collapsed
                           && ExecutingRequestTextVisibility == Visibility.Collapsed
                           && Host.Communicator.IsConnected;
                });

            CancelCommand = new RelayCommand(
                delegate { isCancellationRequest = true; },
                delegate
                {
                    // Allowed while either stage, command or block read, is running.
                    return (ReadingNowProgressVisibility == Visibility.Visible
                            || ExecutingRequestTextVisibility == Visibility.Visible)
                           && Host.Communicator.IsConnected;
                });

            AutoScaleCommand = new RelayCommand(delegate
            {
                PlotModel.DefaultXAxis.Zoom(0);
                PlotModel.DefaultYAxis.Zoom(0);
                // Passing false redraws without updating data, since only the visible range
                // changes.
                PlotModel.InvalidatePlot(false);
            });

            // Defaults are channel 1, signal mode and the first period. The channel label must end
            // in its digit, because SignalAndSpectrumCommandCode parses its last character.
            RequestSelectedChannel = Resources.Channel + '1';
            RequestIsSignalPeriod1 = true;
            RequestIsSignal = true;
        }

        public PlotModel PlotModel { get; }

        public Visibility ExecutingRequestTextVisibility
        {
            get { return executingRequestTextVisibility; }

            set
            {
                executingRequestTextVisibility = value;
                RaisePropertyChanged(nameof(ExecutingRequestTextVisibility));
            }
        }

        /// <summary>
        /// End of the sample block, counted from StartReadAddress: 0x1000 bytes (1024 floats) for a
        /// spectrum, 0x2000 bytes (2048 floats) for a signal.
        /// </summary>
        private int FinishReadAddress => RequestIsSpectrum ? 0x5000 : 0x6000;

        private static int StartReadAddress => 0x4000;

        /// <summary>
        /// Has no notification of its own; ReadData raises the change after each progress callback.
        /// </summary>
        public double RequestProgress { get; set; }

        public Visibility ReadingNowProgressVisibility
        {
            get { return readingNowProgressVisibility; }

            set
            {
                readingNowProgressVisibility = value;
                RaisePropertyChanged(nameof(ReadingNowProgressVisibility));
            }
        }

        [Localizable(true)]
        public static IEnumerable<string> RequestChannelsSource
        {
            get
            {
                // Four labels, channels 1 to 4, which fit the two channel bits of the command
                // byte.
                for (var i = 1; i <= 4; i++)
                {
                    yield return Resources.Channel + i;
                }
            }
        }

        public string RequestSelectedChannel { get; set; }

        public bool RequestIsSignal { get; set; }

        public bool RequestIsSpectrum { get; set; }

        public bool RequestIsSignalPeriod1 { get; set; }

        public bool RequestIsSignalPeriod2 { get; set; }

        public string SignalPeriod1 { get; private set; }

        /// <summary>
        /// Right end of the X axis, by module and mode. MK20 gives 1000 or 500 for a signal (first
        /// or second period) and 512 for a spectrum. Every other module gives 500 or 50 for a
        /// signal and 1024 for a spectrum.
        /// </summary>
        public double MaxX
        {
            get
            {
                if (Host.ModuleConfiguration.ModuleInfo.Name.Contains("MK20")
                    || Host.ModuleConfiguration.ModuleInfo.Name.Contains("МК20"))
                {
                    if (RequestIsSignal)
                    {
                        return RequestIsSignalPeriod1 ? 1000 : 500;
                    }
                    return 512;
                }

                if (RequestIsSignal)
                {
                    return RequestIsSignalPeriod1 ? 500 : 50;
                }

                return 1024;
            }
        }

        public string XAxisTitle { get; set; }

        public string YAxisTitle { get; private set; }

        public ICommand AutoScaleCommand { get; }

        public override string Name => "MK20MK30MK32AnalysisAndSpectrum";

        public override Visual View => new MK20MK30MK32AnalysisAndSpectrumView(this);

        public ICommand RequestCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Callback for the command write. Success hands off to a worker task that polls and then
        /// calls ReadData. An error hides the request text and shows the communicator's message.
        /// The in-process and canceled states need nothing here.
        /// </summary>
        [Localizable(true)]
        private void ProcessResponse(CommunicatorRequestCallback callback)
        {
            switch (callback.State)
            {
                case ECommunicatorRequestState.CompletedWithSuccess:
                    Task.Factory.StartNew(delegate
                    { 
                        try
                        {
                            var stopwatch = Stopwatch.StartNew();
                            do
                            {
                                if (isCancellationRequest)
                                {
                                    throw new OperationCanceledException();
                                }

                                // Refreshes the status register on each pass, and the loop
                                // condition then reads its TaskCompleted field, so at least one
                                // read always comes before the completion test.
                                Host.Communicator.Read(new[]
                                {
                                    statusParameter.Register
                                });

                                // The time limit is tested after the read but before the
                                // completion test, so once 5000 ms have passed the loop ends with
                                // the error even if that last read showed completion.
                                if (stopwatch.ElapsedMilliseconds > 5000)
                                {
                                    throw new InvalidOperationException(Resources.RequestSpectrumError);
                                }
                            } while ((ushort)ExtractValueFromStatusParameter(Resources.TaskCompleted) == 0);
                            
                            ExecutingRequestTextVisibility = Visibility.Collapsed;

                            // Second stage: read the sample block now that the status reports it
                            // ready.
                            ReadData();
                        }
                        catch (OperationCanceledException)
                        {
                            // A cancel during polling returns to idle without a message.
                            CancelProgressState();
                        }
                        catch (Exception ex)
                        {
                            CancelProgressState();
                            Host.VisualController.ShowInfoMessage(new InfoMessageData(
                                ex.Message,
                                EInfoMessageType.Error));
                        }
                    });
                    break;

                case ECommunicatorRequestState.CompleteWithError:
                    ExecutingRequestTextVisibility = Visibility.Collapsed;
                    Host.VisualController.ShowMessageBox(callback.ErrorMessage);
                    break;
                case ECommunicatorRequestState.InProcess:
                    break;
                case ECommunicatorRequestState.Canceled:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Turns the block into points, one per 4-byte float, spaced evenly up to MaxX, and
        /// replaces the axes and the series. For example, an MK30 signal with the first period has
        /// MaxX 500 over 2048 floats, so x steps by about 0.244. Null data draws an empty series
        /// with no fixed axis limits.
        /// </summary>
        private void BuildLinearPlot(byte[] moduleData = null)
        {
            // The Y axis keeps the module's unit set in SetParameters.
            XAxisTitle = RequestIsSpectrum ? Resources.Hz : Resources.Ms;

            var moduleDataConvertedToListOfPoints = new List<DataPoint>();
            if (moduleData != null)
            {
                // The step is taken from the block size, not from moduleData.Length.
                var graphPointsDistance = MaxX / ((FinishReadAddress - StartReadAddress) / 4f);

                double x = 0;
                for (var i = 0; i < moduleData.Length; i += 4, x += graphPointsDistance)
                {
                    // BitConverter reads each float in the host's byte order. The last float is
                    // placed at MaxX so the line ends exactly at the axis end.
                    moduleDataConvertedToListOfPoints.Add(i >= moduleData.Length - 4
                        ? new DataPoint(MaxX, BitConverter.ToSingle(moduleData, i))
                        : new DataPoint(x, BitConverter.ToSingle(moduleData, i)));
                }
            }

            var lineSeries = new LineSeries
            {
                ItemsSource = moduleDataConvertedToListOfPoints,
                Color = OxyColors.Blue,
                StrokeThickness = 0.7
            };

            var xAxis = new LinearAxis
            {
                Position = AxisPosition.Bottom,
                Title = XAxisTitle
            };

            var yAxis = new LinearAxis
            {
                Position = AxisPosition.Left,
                Title = YAxisTitle
            };

            // Fixed limits are set only for more than two points; otherwise OxyPlot chooses the
            // range itself.
            if (moduleDataConvertedToListOfPoints.Count > 2)
            {
                if (RequestIsSpectrum)
                {
                    xAxis.Minimum = moduleDataConvertedToListOfPoints.Min(x => x.X);
                    xAxis.Maximum = MaxX;
                    yAxis.Minimum = moduleDataConvertedToListOfPoints.Min(x => x.Y);
                    yAxis.Maximum = moduleDataConvertedToListOfPoints.Max(x => x.Y);
                }
                else
                {
                    xAxis.Minimum = moduleDataConvertedToListOfPoints.Min(x => x.X);
                    xAxis.Maximum = MaxX;
                    yAxis.Minimum = moduleDataConvertedToListOfPoints.Min(x => x.Y);
                    yAxis.Maximum = moduleDataConvertedToListOfPoints.Max(x => x.Y);
                }
            }

            // Old axes and series are removed first so each request shows only its own data, and
            // InvalidatePlot(true) redraws from the new ItemsSource.
            PlotModel.Axes.Clear();
            PlotModel.ResetAllAxes();
            PlotModel.Axes.Add(xAxis);
            PlotModel.Axes.Add(yAxis);
            PlotModel.Series.Clear();
            PlotModel.Series.Add(lineSeries);

            PlotModel.InvalidatePlot(true);
        }

        /// <summary>
        /// Clearing the flag keeps a finished cancel from stopping the next request.
        /// InvalidateRequerySuggested makes WPF re-query CanExecute, which matters because this can
        /// run from a worker task or a communicator callback.
        /// </summary>
        private void CancelProgressState()
        {
            isCancellationRequest = false;
            ExecutingRequestTextVisibility = Visibility.Collapsed;
            ReadingNowProgressVisibility = Visibility.Collapsed;
            RequestProgress = 0;
            CommandManager.InvalidateRequerySuggested();
        }

        [Localizable(true)]
        private void ReadData()
        {
            ReadingNowProgressVisibility = Visibility.Visible;

            // The whole sample block is read as one register, starting at StartReadAddress with a
            // size of FinishReadAddress minus StartReadAddress.
            var readRegister = new XmlRegister(StartReadAddress,
                FinishReadAddress - StartReadAddress,
                ERegisterAccessMode.ReadOnly);

            // While in process, a pending cancel is forwarded through
            // feedBack.IsCancellationRequest, and the Canceled state then goes through
            // CancelProgressState.
            Host.Communicator.BeginRead(new[] { readRegister },
                ECommunicatorRequestPriority.High,
                feedBack =>
                {
                    switch (feedBack.State)
                    {
                        case ECommunicatorRequestState.InProcess:
                            if (isCancellationRequest)
                            {
                                feedBack.IsCancellationRequest = true;
                            }

                            RequestProgress = feedBack.PercentageProgress;
                            break;
                        case ECommunicatorRequestState.CompletedWithSuccess:
                            RequestProgress = 0;
                            ReadingNowProgressVisibility = Visibility.Collapsed;

                            // The same XmlRegister instance passed to BeginRead supplies the bytes
                            // to plot.
                            FillChart(readRegister.Content);
                            break;
                        case ECommunicatorRequestState.CompleteWithError:
                            CancelProgressState();
                            Host.VisualController.ShowInfoMessage(new InfoMessageData(
                                Resources.DataReadingError + feedBack.ErrorMessage,
                                EInfoMessageType.Error));
                            break;
                        case ECommunicatorRequestState.Canceled:
                            CancelProgressState();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Raised for every state, because RequestProgress has no notifying setter.
                    RaisePropertyChanged(nameof(RequestProgress));
                });
        }

        private void FillChart(byte[] data)
        {
            BuildLinearPlot(data);
        }

        /// <summary>
        /// Casts the status parameter's type to a union and extracts the named field from its
        /// current module value; the cast throws for any other type.
        /// </summary>
        private object ExtractValueFromStatusParameter(string valueName)
        {
            var statusParameterType = (UnionDataType)statusParameter.DataType;

            return statusParameterType.ExtractField(valueName, statusParameter.ModuleValue);
        }

        /// <summary>
        /// Packs the request into the low five bits: bits 0-1 hold the channel index (label digit
        /// minus 1), bit 2 is set for spectrum, bit 3 is set for the second period, and bit 4 is
        /// always set. For example, channel 3, signal, first period gives index 2 (bit 1) plus bit
        /// 4, so 0b10010 = 0x12.
        /// </summary>
        private byte SignalAndSpectrumCommandCode()
        {
            var bits = new BitArray(5);

            // Analog input number
            var selectedChannelBits = new BitArray(new[] { int.Parse(RequestSelectedChannel[RequestSelectedChannel.Length - 1].ToString()) - 1 });
            bits[0] = selectedChannelBits[0];
            bits[1] = selectedChannelBits[1];

            // A byte of 0 or 1 carries that value in bit 0, so bits 2 and 3 are just the inverted
            // flags.
            bits[2] = new BitArray(new[] { RequestIsSignal ? (byte)0 : (byte)1 })[0];
            bits[3] = new BitArray(new[] { RequestIsSignalPeriod1 ? (byte)0 : (byte)1 })[0];
            bits[4] = true;

            var resultBytes = new byte[1];
            // CopyTo puts bit 0 into the lowest bit of the byte; bits 5-7 stay 0.
            bits.CopyTo(resultBytes, 0);

            return resultBytes[0];
        }

        public override void Refresh()
        {
           
        }

        [Localizable(true)]
        public override void SetParameters(IEnumerable<IParameter> parameter)
        {
            base.SetParameters(parameter);

            // The match is case-insensitive and by substring, and the first matching parameter is
            // used.
            statusParameter = Parameters.Find(x => x.Tag.ToLower().Contains("samplestatus"));
            if (statusParameter == null)
            {
                throw new InvalidDataException(Resources.TagNotFound);
            }

            // The module type decides the period label, the Y axis unit and the command
            // register address. If the name matches none of these types, requestAddress keeps its
            // earlier value.
            if (Host.ModuleConfiguration.ModuleInfo.Name.Contains("MK20")
                || Host.ModuleConfiguration.ModuleInfo.Name.Contains("МК20"))
            {
                SignalPeriod1 = Resources.Period100ms;
                YAxisTitle = Resources.Um;
                requestAddress = 0xFF3F;
            }
            // These checks are not chained with else, so a name that matches several types takes
            // the settings of the last match.
            if (Host.ModuleConfiguration.ModuleInfo.Name.Contains("MK30")
                || Host.ModuleConfiguration.ModuleInfo.Name.Contains("МК30"))
            {
                SignalPeriod1 = Resources.Period500ms;
                YAxisTitle = Resources.Mms;
                requestAddress = 0xFF3F;
            }
            if (Host.ModuleConfiguration.ModuleInfo.Name.Contains("MK32")
                || Host.ModuleConfiguration.ModuleInfo.Name.Contains("МК32"))
            {
                SignalPeriod1 = Resources.Period500ms;
                YAxisTitle = Resources.Mms;
                requestAddress = 0xFF0F;
            }
            RaisePropertyChanged(nameof(SignalPeriod1));
            RaisePropertyChanged(nameof(YAxisTitle));
        }
    }

    /// <summary>
    /// Write-only, one-byte register that carries a command code to Address; RequestCommand sends
    /// it as the payload of its write.
    /// </summary>
    public class RequestRegister : IRegister
    {
        public RequestRegister(int address, byte requestCommand)
        {
            Address = address;
            Content = new[] { requestCommand };

        }
        public int Address { get; }

        public int Size => 1;

        public byte[] Content { get; }

        public void CopyToContent(int sourceAddress, byte[] sourceData, bool isFinalCopy)
        {
           
        }

        public event Action<IRegister> ContentChanged;

        public ERegisterAccessMode AccessMode => ERegisterAccessMode.WriteOnly;
    }
}

// Stand-in for the OxyPlot.Wpf plot controls, which are not served here. It draws the line series
// of an OxyPlot.Core PlotModel (PlotView) or of LineSeries children bound to data points (Plot):
// a frame, the lines scaled to the axes' limits or to the data, the axis titles and ranges. No
// zooming, tracker or legend.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using OxyPlot.Axes;
using OxyPlot.Series;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : FrameworkElement, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            nameof(Model), typeof(PlotModel), typeof(PlotView), new FrameworkPropertyMetadata(null, OnModelChanged));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        /// <summary>
        /// Null here; OxyPlot's PlotView falls back to a default PlotController when none is set.
        /// </summary>
        public IController ActualController => null;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        /// <summary>
        /// Updates the model (its default axes among it) on the view's thread, then draws it.
        /// </summary>
        public void InvalidatePlot(bool updateData = true)
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                ((IPlotModel)Model)?.Update(updateData);
                InvalidateVisual();
            }));
        }

        /// <summary>
        /// This and the next five methods do nothing in this stub, so no tracker, zoom rectangle,
        /// clipboard text or cursor change ever appears, unlike OxyPlot's view.
        /// </summary>
        public void HideTracker()
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void SetClipboardText(string text)
        {
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IPlotModel)e.OldValue)?.AttachPlotView(null);
            ((IPlotModel)e.NewValue)?.AttachPlotView((PlotView)d);
            ((PlotView)d).InvalidatePlot();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            const double margin = 40;
            var area = new Rect(margin, 10, System.Math.Max(0, ActualWidth - margin - 10), System.Math.Max(0, ActualHeight - margin - 10));
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), area);
            var model = Model;
            if (model == null)
            {
                return;
            }

            // Items of ItemsSource that are not DataPoint are dropped here, while OxyPlot also
            // maps other items through IDataPointProvider or the series' DataFieldX and
            // DataFieldY.
            var lines = model.Series.OfType<DataPointSeries>()
                .Select(series => series.Points.Count > 0 ? series.Points : (series.ItemsSource ?? new DataPoint[0]).OfType<DataPoint>().ToList())
                .Where(points => points.Count > 0).ToList();
            var all = lines.SelectMany(points => points).ToList();
            var xAxis = model.Axes.FirstOrDefault(axis => axis.Position == AxisPosition.Bottom);
            var yAxis = model.Axes.FirstOrDefault(axis => axis.Position == AxisPosition.Left);
            // Without axis limits the range is the bare data extent, while OxyPlot widens it by
            // the axis padding.
            var minX = Limit(xAxis?.Minimum, all.Select(p => p.X), Enumerable.Min);
            var maxX = Limit(xAxis?.Maximum, all.Select(p => p.X), Enumerable.Max);
            var minY = Limit(yAxis?.Minimum, all.Select(p => p.Y), Enumerable.Min);
            var maxY = Limit(yAxis?.Maximum, all.Select(p => p.Y), Enumerable.Max);
            var pen = new Pen(Brushes.SteelBlue, 1.5);
            foreach (var points in lines)
            {
                for (var i = 1; i < points.Count; i++)
                {
                    drawingContext.DrawLine(pen, Scale(points[i - 1], area, minX, maxX, minY, maxY), Scale(points[i], area, minX, maxX, minY, maxY));
                }
            }

            DrawText(drawingContext, $"{minX:G4} … {maxX:G4} {xAxis?.Title}", new Point(area.Left, area.Bottom + 4));
            DrawText(drawingContext, $"{minY:G4} … {maxY:G4} {yAxis?.Title}", new Point(area.Left + 4, area.Top + 2));
        }

        private static double Limit(double? axisLimit, IEnumerable<double> values, System.Func<IEnumerable<double>, double> pick)
        {
            return axisLimit.HasValue && !double.IsNaN(axisLimit.Value) ? axisLimit.Value : values.Any() ? pick(values) : 0;
        }

        private static Point Scale(DataPoint point, Rect area, double minX, double maxX, double minY, double maxY)
        {
            var x = maxX > minX ? (point.X - minX) / (maxX - minX) : 0.5;
            var y = maxY > minY ? (point.Y - minY) / (maxY - minY) : 0.5;
            return new Point(area.Left + x * area.Width, area.Bottom - y * area.Height);
        }

        private void DrawText(DrawingContext drawingContext, string text, Point origin)
        {
            drawingContext.DrawText(
                new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip),
                origin);
        }
    }

    /// <summary>
    /// A plot of the LineSeries written as its children.
    /// </summary>
    [ContentProperty(nameof(Series))]
    public class Plot : PlotView
    {
        public Plot()
        {
            Model = new PlotModel();
            Series.CollectionChanged += (s, e) => Rebuild();
            // The series are not in the element tree, so they take the plot's data context.
            DataContextChanged += (s, e) => Rebuild();
        }

        public ObservableCollection<LineSeries> Series { get; } = new ObservableCollection<LineSeries>();

        internal void Rebuild()
        {
            foreach (var series in Series)
            {
                series.Owner = this;
                series.DataContext = DataContext;
            }

            Model.Series.Clear();
            foreach (var series in Series)
            {
                // Only ItemsSource reaches the model series, so these series get no color, title
                // or markers as OxyPlot's WPF series can.
                Model.Series.Add(new OxyPlot.Series.LineSeries { ItemsSource = series.ItemsSource });
            }

            InvalidatePlot();
        }
    }

    /// <summary>
    /// A line of a Plot, drawn through the data points of ItemsSource.
    /// </summary>
    public class LineSeries : FrameworkElement
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(LineSeries),
            new FrameworkPropertyMetadata(null, (d, e) => ((LineSeries)d).Owner?.Rebuild()));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        internal Plot Owner { get; set; }
    }
}

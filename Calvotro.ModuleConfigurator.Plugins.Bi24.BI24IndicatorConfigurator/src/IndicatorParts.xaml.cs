/*
 * Keeps one static instance of the indicator artwork dictionary and colours segment brushes by
 * state. GetBrushIndicByNum looks up the VisualBrush keyed BrushIndic plus the segment number and
 * takes the second child of its Canvas as the segment's Path. It then sets that Path's fill for
 * the given state and returns the brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24IndicatorConfigurator
{
    /// <summary>
    /// Interaction logic for IndicatorParts.xaml
    /// </summary>
    public partial class IndicatorParts : ResourceDictionary
    {
        private static readonly IndicatorParts _indicatorParts = new IndicatorParts();

        private static readonly Brush _checkedBrush = new SolidColorBrush(Colors.GreenYellow);
        /// <summary>
        /// Opaque grey used for IsNull, darker than the Gray used for unlit segments.
        /// </summary>
        private static readonly Brush _nullableBrush = new SolidColorBrush(new Color() { A = 0xff, R = 0x70, G = 0x70, B = 0x70 });
        private static readonly Brush _uncheckedBrush = Brushes.Gray;

        public IndicatorParts() => InitializeComponent();

        public static Brush GetBrushIndicByNum(int indicNumber, IndicatorState indicatorState)
        {
            // A missing key, or a Canvas whose second child is not a Path, makes this lookup
            // throw.
            var brush = ((VisualBrush)_indicatorParts[$"BrushIndic{indicNumber}"]);
            var path = ((Path)((Canvas)brush.Visual).Children[1]);

            // Any other state value leaves the fill as it was.
            switch (indicatorState)
            {
                case IndicatorState.Checked:
                    path.Fill = _checkedBrush;
                    break;
                case IndicatorState.IsNull:
                    path.Fill = _nullableBrush;
                    break;
                case IndicatorState.Unchecked:
                    path.Fill = _uncheckedBrush;
                    break;
            }

            return brush;
        }

    }
}

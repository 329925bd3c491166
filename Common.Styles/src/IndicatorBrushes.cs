using System.Windows;
using System.Windows.Media;

namespace Calvotro.ModuleConfigurator.Common.Styles
{
	/// <summary>
	/// Round indicator lamps: a light centre shading into the lamp's colour.
	/// </summary>
	public static class IndicatorBrushes
	{
		public static Brush GetGrayRadialBrush() => GetRadialBrush(Colors.Gray);

		public static Brush GetRedRadialBrush() => GetRadialBrush(Colors.Red);

		public static Brush GetGreenRadialBrush() => GetRadialBrush(Colors.LimeGreen);

		public static Brush GetOrangeRadialBrush() => GetRadialBrush(Colors.Orange);

		public static Brush GetGhostWhiteRadialBrush() => GetRadialBrush(Colors.GhostWhite);

		private static Brush GetRadialBrush(Color color)
		{
			var brush = new RadialGradientBrush(Colors.White, color) { GradientOrigin = new Point(0.35, 0.35) };
			brush.Freeze();
			return brush;
		}
	}
}

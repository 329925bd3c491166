/*
 * Rounds a double or float binding value to the digit count given as a string parameter and
 * returns a float; any other value becomes 0f, and values flow back unchanged.
 */
using System;
using System.Windows.Data;

namespace Calvotro.ModuleConfigurator.Common.Converters
{
	public class DoubleValueConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value != null && ((value is double) || (value is float)))
			{
				int digits = 8;
				if (parameter is string)
				{
					// A non-numeric string makes TryParse set digits to 0, so the value rounds to
					// a whole number.
					int.TryParse(parameter.ToString(), out digits);
				}
				// For example, 3.14159 with parameter "2" becomes 3.14f.
				return System.Convert.ToSingle(Math.Round(System.Convert.ToDouble(value), digits));
			}
			return 0f;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}

		#endregion
	}
}

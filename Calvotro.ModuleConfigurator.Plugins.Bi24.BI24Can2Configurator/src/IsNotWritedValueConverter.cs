/*
 * Maps a boolean binding value to a brush: true gives LightSteelBlue and false gives Transparent.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    public class IsNotWritedValueConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value makes this cast throw.
            if ((bool) value)
                return Brushes.LightSteelBlue;
            return Brushes.Transparent;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported and always throws.
            throw new NotSupportedException();
        }
    }
}

/*
 * Converts a boolean binding value to text for one-way display. True yields a Russian message
 * saying the value in the module does not match the current value; false yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Calvotro.ModuleConfigurator.Plugins.Bi24.BI24Can2Configurator
{
    public class IsNotWritedCanOnToStringConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-boolean value makes this cast throw.
            if ((bool) value)
                return "Значение в модуле не соответствует текущему значению";
            return null;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported and always throws.
            throw new NotSupportedException();
        }
    }
}

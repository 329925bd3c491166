/*
 * A one-way binding converter that shows an integer address in decimal followed by its hex form.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Calvotro.ModuleConfigurator.Plugins.MK32.MK32MeasurementResults
{
    public class RsAddressConverter : IValueConverter
    {
        public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
        {
            if ( value is null )
                return null;

            var address = 0;

            if ( int.TryParse( value.ToString(), out address ) )
            {
                // X2 pads the hex to at least two digits: 17 gives "17 (0x11)" and 5 gives "5
                // (0x05)"; text that is not an integer gives null.
                return $"{address} (0x{address:X2})";
            }

            return null;
        }
        public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture ) => throw new NotSupportedException();
    }
}

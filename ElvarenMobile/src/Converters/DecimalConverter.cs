/*
 * Formats a number with as many fixed decimals as the parameter gives. Parameter 2 and value
 * 3.14159 build "{0:0.00}" and yield "3.14" with the culture's separator, while a null parameter
 * converts to 0 and rounds to a whole number.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            return string.Format(culture, "{0:0." + new string('0', System.Convert.ToInt32(parameter)) + "}", value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

/*
 * Negates a bool in both directions, so a two-way binding to the opposite of a flag stays
 * consistent. Null or any non-bool throws an ArgumentException naming the value instead of falling
 * back to a default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool boolValue))
            {
                throw new ArgumentException($"Value must be of type bool: {value}");
            }

            return !boolValue;
        }

        /// <summary>
        /// The value is inverted on its way back too.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool boolValue))
            {
                throw new ArgumentException($"Value must be of type bool: {value}");
            }

            return !boolValue;
        }
    }
}

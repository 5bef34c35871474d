/*
 * Maps a bound value to a bool, true when set and false when null, for one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class NullToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Null gives false, any other value true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding would throw here.
            throw new NotImplementedException();
        }
    }
}

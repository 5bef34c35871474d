/*
 * Reports whether a list has any items: Count above zero gives true. Empty lists and anything not
 * implementing IList, including null and plain sequences, give false.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class EmptyListToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IList list))
            {
                return false;
            }

            return list.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}

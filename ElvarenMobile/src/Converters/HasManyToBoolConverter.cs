/*
 * True when a sequence has more than one item, so three items give true and one or none give
 * false. Non-enumerables return null, counting walks the whole sequence, and a string counts its
 * characters.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class HasManyToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable list))
            {
                return null;
            }

            var count = 0;
            foreach (var item in list)
            {
                count++;
            }

            return count > 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

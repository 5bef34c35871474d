/*
 * Combines several bound values into one bool that is true only when every entry is a boxed true.
 * Null or non-bool entries count as false, and an empty array gives true because the loop never
 * runs.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A target type that cannot hold a bool gets false without the values being checked.
            if (values == null || !targetType.IsAssignableFrom(typeof(bool)))
            {
                return false;
            }

            foreach (var value in values)
            {
                var boolValue = value is bool v && v;

                if (!boolValue)
                {
                    return false;
                }
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only true can be split back, giving true to every source; false returns null because
            // the code cannot tell which source was false.
            if (value is bool val && targetTypes.All(t => t.IsAssignableFrom(typeof(bool))) && val)
            {
                return targetTypes.Select(t => (object)val).ToArray();
            }

            return null;
        }
    }
}

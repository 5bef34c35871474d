/*
 * Reformats date text as year-month-day, parsing with the binding's culture and treating zone-less
 * input as local time. Non-strings, DateTime values included, and unparsable text both give an
 * empty string.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class DateTimeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string date))
            {
                return string.Empty;
            }

            if (!DateTime.TryParse(date, culture, DateTimeStyles.AssumeLocal, out var result))
            {
                return string.Empty;
            }

            // The time part is dropped and only the date digits remain.
            return result.ToString("yyyy-MM-dd");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class NullOrEmptyToDefaultConverter : IValueConverter
    {
        /// <summary>
        /// Non-strings other than null give null. Null, empty or whitespace text is replaced by the
        /// parameter's text, or null when there is no parameter.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string str))
            {
                return value == null ? parameter?.ToString() : null;
            }

            if (!string.IsNullOrWhiteSpace(str))
            {
                return str;
            }

            if (parameter == null)
            {
                return null;
            }

            return parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

/*
 * Cuts text longer than Constants.App.MaxTextLength to that many characters, adds "..." and trims
 * the result; non-strings give null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class TextLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string str))
            {
                return null;
            }

            // Trim runs after "..." is appended, so spaces just before the cut stay in place. Only
            // leading spaces and the trailing spaces of uncut text are removed.
            return (str.Length > Constants.App.MaxTextLength
                ? str.Substring(0, Constants.App.MaxTextLength) + "..."
                : str).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

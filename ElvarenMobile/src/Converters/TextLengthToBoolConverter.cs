/*
 * True exactly when TextLengthConverter would cut the text, because both compare Length with the
 * same Constants.App.MaxTextLength. Non-strings and ConvertBack give false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class TextLengthToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string str))
            {
                return false;
            }

            return str.Length > Constants.App.MaxTextLength;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}

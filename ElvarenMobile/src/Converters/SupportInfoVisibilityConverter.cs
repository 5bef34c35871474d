/*
 * Shows support info only when it is non-blank text that, lowercased with the current culture,
 * doesn't contain the fixed text in the static field. Non-strings and null give false, and
 * ConvertBack always returns true.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class SupportInfoVisibilityConverter : IValueConverter
    {
        private static readonly string _elvarenAddress = "elvaren.se";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsValidSupportInfo(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }

        private static bool IsValidSupportInfo(object value)
        {
            if (!(value is string text))
            {
                return false;
            }

            return !string.IsNullOrWhiteSpace(text) && !text.ToLower().Contains(_elvarenAddress);
        }
    }
}

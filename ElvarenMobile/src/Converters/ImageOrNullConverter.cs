/*
 * Passes image text on unchanged, but non-strings and the localized AppResources.NoValue text,
 * which NullToMessageConverter puts in place of null, become null.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class ImageOrNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string base64String) || base64String == AppResources.NoValue)
            {
                return null;
            }

            return base64String;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

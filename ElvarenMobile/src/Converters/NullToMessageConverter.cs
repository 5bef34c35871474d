/*
 * Replaces null with the localized AppResources.NoValue text and passes every other value through
 * as is; ConvertBack always yields null.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class NullToMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value ?? AppResources.NoValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

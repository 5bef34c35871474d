using System;
using System.Globalization;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class NullToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Shows a view only while the bound value is set.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

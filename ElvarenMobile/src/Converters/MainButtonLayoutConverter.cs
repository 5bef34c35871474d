/*
 * Answers whether the main buttons use the grid layout. Grid and non-layout values, null included,
 * give true, while Row and any other enum value give false.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class MainButtonLayoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is MainButtonLayoutType layoutType))
            {
                return true;
            }

            return layoutType == MainButtonLayoutType.Grid;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

/*
 * Chooses a FlexLayout basis for the main buttons from the layout type. Row gives a full-size
 * item, while Grid, any other enum value and non-layout values give a half-size item.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class FlexLayoutBasisConverter : IValueConverter
    {
        /// <summary>
        /// The second argument marks the basis as relative, so 0.5 takes half of the container's
        /// main axis and 1.0 takes all of it.
        /// </summary>
        private static readonly FlexBasis _gridBasis = new FlexBasis(0.5f, true);
        private static readonly FlexBasis _rowBasis = new FlexBasis(1.0f, true);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is MainButtonLayoutType layoutType))
            {
                return _gridBasis;
            }

            return layoutType switch
            {
                MainButtonLayoutType.Grid => _gridBasis,
                MainButtonLayoutType.Row => _rowBasis,
                _ => _gridBasis,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

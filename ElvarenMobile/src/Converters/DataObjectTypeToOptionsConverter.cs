/*
 * Projects a sequence of DataObjectTypeModel into ColorSelectOptionModel items built from each
 * model's Name and the model itself. Any other value, null included, is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elvaren.Mobile.Models;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class DataObjectTypeToOptionsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IEnumerable<DataObjectTypeModel> objectTypes))
            {
                return value;
            }

            // Select is deferred, so each enumeration by the binding target creates fresh option
            // objects.
            return objectTypes.Select(d => new ColorSelectOptionModel(d.Name, d));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

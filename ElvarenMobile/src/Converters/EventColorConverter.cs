/*
 * Maps an OperationMode to a colour through its GetColor extension and falls back to gray for null
 * or any other type. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class EventColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OperationMode operationMode))
            {
                return Color.Gray;
            }

            return operationMode.GetColor();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Turns an operation mode into a bool that says whether the timeline is shown.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class TimelineVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Every mode except Start shows the timeline. Non-mode input hides it.
            if (!(value is OperationMode operationMode))
            {
                return false;
            }

            // For example, Update, Cancel or Complete give true, while Start gives false.
            return operationMode != OperationMode.Start;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back gives false for any input.
            return false;
        }
    }
}

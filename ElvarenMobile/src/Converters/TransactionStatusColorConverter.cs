/*
 * Colours a TransactionStatus from the shared app palette: Started uses the warning colour,
 * Cancelled the error colour and Completed the success colour. Non-status values, null included,
 * get gray.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class TransactionStatusColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TransactionStatus status))
            {
                return Color.Gray;
            }

            // The discard arm also returns the success colour, so any other enum value, such as
            // one cast from an unknown number, looks completed.
            return status switch
            {
                TransactionStatus.Started => AppResourceHelper.WarningColor,
                TransactionStatus.Cancelled => AppResourceHelper.ErrorColor,
                TransactionStatus.Completed => AppResourceHelper.SuccessColor,
                _ => AppResourceHelper.SuccessColor,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

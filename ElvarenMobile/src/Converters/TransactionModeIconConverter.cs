/*
 * Gets the icon for a TransactionMode through its GetIcon extension. Null and values of other
 * types give null, and so does ConvertBack for any input.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class TransactionModeIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TransactionMode transactionMode))
            {
                return null;
            }

            return transactionMode.GetIcon();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

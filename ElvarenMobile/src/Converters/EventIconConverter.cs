/*
 * Picks the icon for an OperationMode through GetIcon, passing a flag read from the converter
 * parameter. Values that aren't an OperationMode get a fixed fallback string.
 */
using System;
using System.Globalization;
using Elvaren.Mobile.Common;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class EventIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OperationMode operationMode))
            {
                return "\uF133";
            }

            return operationMode.GetIcon(GetParameterValue(parameter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A bool parameter is used as is, and a string goes through bool.Parse, which throws
        /// FormatException unless the text is true or false in any case. Null and other types give
        /// false.
        /// </summary>
        private bool GetParameterValue(object parameter)
        {
            if (parameter is bool param)
            {
                return param;
            }

            if (parameter is string str)
            {
                return bool.Parse(str);
            }

            return default;
        }
    }
}

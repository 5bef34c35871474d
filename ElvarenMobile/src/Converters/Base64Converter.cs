/*
 * Turns Base64 image text into an ImageSource and passes URL strings through unchanged.
 * Non-strings give null, and text that is neither a URL nor valid Base64 makes FromBase64String
 * throw FormatException.
 */
using System;
using System.Globalization;
using System.IO;
using Elvaren.Mobile.Controls.Components.Validations;
using Xamarin.Forms;

namespace Elvaren.Mobile.Converters
{
    public class Base64Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string base64String))
            {
                return null;
            }

            if (Validators.IsUrl(base64String))
            {
                return base64String;
            }

            var binaryData = System.Convert.FromBase64String(base64String);

            // The bytes are decoded once, and the factory builds a new MemoryStream on each call
            // so the source can be read again.
            return ImageSource.FromStream(() => new MemoryStream(binaryData));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

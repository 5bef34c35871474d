/*
 * Turns a glyph string into a FontImageSource. It works both as a binding converter, where the
 * bound value is the glyph, and as a XAML markup extension, where the Glyph property is the glyph;
 * ProvideValue just calls Convert.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Resources.Fonts
{
    public class IconFontResourceExtension : IValueConverter, IMarkupExtension
    {
        public string Glyph { get; set; }

        public Color? Color { get; set; }

        public int? Size { get; set; }

        public string Style { get; set; } = Styles.Solid;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An explicit Color comes first, then the "PrimaryColor" resource, then default.
            var colorValue = Color ?? (Application.Current.Resources.TryGetValue("PrimaryColor", out var color) ? (Color)color : default);
            var fontSize = Size ?? FontSizes.Small;

            // An unresolved colour, or one equal to default, falls back to black.
            colorValue = colorValue != default ? colorValue : Xamarin.Forms.Color.Black;

            return new FontImageSource
            {
                Glyph = value.ToString(),
                FontFamily = $"{Resource.FontAwesomeFontFamily}{Style}",
                Color = colorValue,
                Size = fontSize,
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();

        public object ProvideValue(IServiceProvider serviceProvider) => this.Convert(this.Glyph, typeof(FontImageSource), default, default);
    }
}

/*
 * Shows one support entry as a Grid with a text label and a font icon, both set through bindable
 * string properties. When a property changes, its callback pushes the new value into a named child
 * element. Text goes straight to the label. The glyph is turned into a font image for the icon.
 * These child elements come from the markup loaded in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Templates.Support
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SupportItemTemplate: Grid
	{
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SupportItemTemplate), propertyChanged: OnTextChanged);
        
        public static readonly BindableProperty IconGlyphProperty =
            BindableProperty.Create(nameof(IconGlyph), typeof(string), typeof(SupportItemTemplate), propertyChanged: OnIconGlyphChanged);

        public string Text
        {
            get => (string)this.GetValue(TextProperty);
            set => this.SetValue(TextProperty, value);
        }

        public string IconGlyph
        {
            get => (string)this.GetValue(IconGlyphProperty);
            set => this.SetValue(IconGlyphProperty, value);
        }

        public SupportItemTemplate()
		{
            // Assigns the label and icon fields that both change callbacks dereference.
            InitializeComponent();
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The type check skips the update when the callback is raised on any other bindable
            // object.
            if (bindable is SupportItemTemplate template)
            {
                template.label.Text = (string)newValue;
            }
        }

        private static void OnIconGlyphChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is SupportItemTemplate template)
            {
                // Each glyph change builds a new image source with a fixed black colour and the
                // "MaterialFont" family, so neither can be set from outside.
                template.icon.Source = new FontImageSource
                {
                    Glyph = (string)newValue,
                    Color = Color.Black,
                    FontFamily = "MaterialFont"
                };
            }
        }
    }
}

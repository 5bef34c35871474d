using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataObjectDetailsPage : RbContentPage
    {
        private DataTemplate CreateListItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new FontImageSource
                {
                    FontFamily = "MaterialFont",
                    Glyph = "\uF279",
                    Size = 18
                };
                // The first colour applies in light theme, the second in dark theme.
                icon.SetAppThemeColor(
                    FontImageSource.ColorProperty,
                    (Color)GetStaticResource("SecondaryColor"),
                    (Color)GetStaticResource("PrimaryColor"));

                var button = new Button();
                // The command lives on the page's view model, so the binding goes through the
                // element named "dataObjectDetails" rather than the item, whose BindingContext is
                // the list entry itself.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.ListTappedCommand", source: FindByName("dataObjectDetails")));
                // Passes the tapped entry to the command so it knows which one to open.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetDynamicResource(VisualElement.StyleProperty, "SecondaryButtonStyle");
                button.SetBinding(Button.TextProperty, new Binding("Name"));
                button.ImageSource = icon;

                var container = new ContentView
                {
                    Margin = new Thickness(0, 5),
                    Content = button
                };
                // The wrapper only adds spacing, so it is flattened out of the native view tree.
                CompressedLayout.SetIsHeadless(container, true);
                return container;
            });
        }

        private DataTemplate CreateNoResultTemplate()
        {
            return new DataTemplate(() => new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)GetStaticResource("SmallTextStyle"),
                Text = AppResources.NoResult
            });
        }

        private object GetStaticResource(string key)
        {
            // Page-level resources win over application ones; a key missing from both makes the
            // application lookup throw.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }
}

using Xamarin.Forms;

namespace Elvaren.Mobile.Views
{
    public partial class DataObjectDetailsPage : Controls.RbContentPage
    {
        private DataTemplate CreateTransactionTypeTemplate()
        {
            return new DataTemplate(() =>
            {
                var icon = new FontImageSource
                {
                    FontFamily = "MaterialFont",
                    Size = 18
                };
                icon.SetBinding(FontImageSource.GlyphProperty, new Binding("Mode", converter: FindResource("TransactionModeIconConverter") as IValueConverter));
                // White in dark theme; in light theme PrimaryColor, or Color.Default if that
                // resource is missing or not a Color.
                icon.SetAppThemeColor(FontImageSource.ColorProperty, Color.White, FindResource("PrimaryColor") is Color primary ? primary : Color.Default);

                var button = new Button();
                // Each item's BindingContext is the transaction type, so the command is read from
                // the BindingContext of dataObjectDetails, and "." passes the tapped item itself
                // as the parameter.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.TransactionTypeTappedCommand", source: dataObjectDetails));
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));
                button.SetDynamicResource(VisualElement.StyleProperty, "PrimaryButtonStyle");
                button.SetBinding(Button.TextProperty, new Binding("Name"));
                button.ImageSource = icon;

                // The wrapper adds vertical spacing between buttons.
                return new ContentView
                {
                    Margin = new Thickness(0, 5),
                    Content = button
                };
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then the application's; returns null when
        /// neither has the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}

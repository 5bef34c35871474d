/*
 * Wraps any view and overlays a count badge on it. Each bindable property has a static change
 * callback that copies the new value into an element named in the XAML (badgeContainer, label,
 * ellipse or contentHolder). Callbacks run only when a value changes, so until then those elements
 * keep whatever the XAML gives them. Each callback returns without effect when the bindable is not
 * a BadgeControl or the value has the wrong type.
 */
using Elvaren.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BadgeControl : TransparentGrid
    {
        public BadgeControl()
        {
            // Builds the named XAML elements that every change callback below writes to.
            InitializeComponent();
        }

        public static readonly BindableProperty CountProperty =
            BindableProperty.Create(nameof(Count), typeof(int), typeof(BadgeControl), 0, BindingMode.OneWay, propertyChanged: OnCountChanged);

        public int Count
        {
            get => (int)GetValue(CountProperty);
            set => SetValue(CountProperty, value);
        }

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(BadgeControl), Color.Red, BindingMode.TwoWay, propertyChanged: OnColorChanged);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(BadgeControl), default(View), BindingMode.TwoWay, propertyChanged: OnContentChanged);

        public View Content
        {
            get => (View)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public static readonly BindableProperty BadgePositionProperty =
            BindableProperty.Create(nameof(BadgePosition), typeof(BadgePositionType), typeof(BadgeControl), BadgePositionType.Start, BindingMode.TwoWay,
                propertyChanged: OnBadgePositionChanged);

        public BadgePositionType BadgePosition
        {
            get => (BadgePositionType)GetValue(BadgePositionProperty);
            set => SetValue(BadgePositionProperty, value);
        }

        static void OnCountChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BadgeControl controlView))
                return;

            if (!(newValue is int count))
                return;

            // A count of zero or less hides the badge, while the label text is still updated. For
            // example, 3 shows the badge reading "3", and 0 hides it with the label set to "0".
            controlView.badgeContainer.IsVisible = count > 0;
            controlView.label.Text = count.ToString();
        }

        static void OnColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BadgeControl controlView))
                return;

            if (!(newValue is Color color))
                return;

            // The ellipse gets a new solid brush on each change rather than having an existing
            // brush recoloured.
            controlView.ellipse.Background = new SolidColorBrush(color);
        }

        static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BadgeControl controlView))
                return;

            // A null Content fails this type test, so clearing Content leaves the previous view in
            // the holder.
            if (!(newValue is View view))
                return;

            controlView.contentHolder.Content = view;
        }

        static void OnBadgePositionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is BadgeControl controlView))
                return;

            if (!(newValue is BadgePositionType badgePositionType))
                return;

            // Only Start and Center are handled. Any other value keeps the badge's current
            // HorizontalOptions.
            switch (badgePositionType)
            {
                case BadgePositionType.Start:
                    controlView.badgeContainer.HorizontalOptions = LayoutOptions.Start;
                    break;
                case BadgePositionType.Center:
                    controlView.badgeContainer.HorizontalOptions = LayoutOptions.Center;
                    break;
            }
        }
    }
}

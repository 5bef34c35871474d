// Stand-in for Xamarin.CommunityToolkit's StatusBarEffect: the attached status bar colour is kept, nothing is painted.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class StatusBarEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(StatusBarEffect), Color.Default);

        public static Color GetColor(BindableObject bindable) => (Color)bindable.GetValue(ColorProperty);

        public static void SetColor(BindableObject bindable, Color value) => bindable.SetValue(ColorProperty, value);
    }
}

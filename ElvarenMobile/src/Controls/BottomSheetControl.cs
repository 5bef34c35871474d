/*
 * A content view pinned to the bottom of its parent and hidden until OpenSheet is called. Its
 * height and content come from two bindable properties whose change callbacks copy each new value
 * into HeightRequest and Content.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    /// <summary>
    /// A sheet at the bottom of the page, SheetHeight high; it shows SheetContent only while
    /// open.
    /// </summary>
    public class BottomSheetControl : ContentView
    {
        /// <summary>
        /// The default of 0 raises no change, so HeightRequest is left as it is until SheetHeight
        /// is set.
        /// </summary>
        public static readonly BindableProperty SheetHeightProperty = BindableProperty.Create(nameof(SheetHeight), typeof(double), typeof(BottomSheetControl), 0d,
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheetControl)bindable).HeightRequest = (double)newValue);

        public double SheetHeight
        {
            get => (double)GetValue(SheetHeightProperty);
            set => SetValue(SheetHeightProperty, value);
        }

        public static readonly BindableProperty SheetContentProperty = BindableProperty.Create(nameof(SheetContent), typeof(View), typeof(BottomSheetControl),
            propertyChanged: (bindable, oldValue, newValue) => ((BottomSheetControl)bindable).Content = (View)newValue);

        public View SheetContent
        {
            get => (View)GetValue(SheetContentProperty);
            set => SetValue(SheetContentProperty, value);
        }

        public BottomSheetControl()
        {
            IsVisible = false;
            VerticalOptions = LayoutOptions.End;
        }

        /// <summary>
        /// Only toggles IsVisible, with no animation, and returns an already finished task, so
        /// awaiting it never waits.
        /// </summary>
        public Task OpenSheet()
        {
            IsVisible = true;
            return Task.CompletedTask;
        }

        public Task CloseSheet()
        {
            IsVisible = false;
            return Task.CompletedTask;
        }
    }
}

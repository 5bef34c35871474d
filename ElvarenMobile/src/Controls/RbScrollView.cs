using System;
using Elvaren.Mobile.Controls.Components.Base;
using Xamarin.Forms;

namespace Elvaren.Mobile.Controls
{
    public class RbScrollView : ScrollView
    {
        public BaseComponent ScrollToItem
        {
            get => (BaseComponent)GetValue(ScrollToItemProperty);
            set => SetValue(ScrollToItemProperty, value);
        }

        public static readonly BindableProperty ScrollToItemProperty =
            BindableProperty.Create(nameof(ScrollToItem), typeof(BaseComponent), typeof(RbScrollView), null, BindingMode.OneWay, propertyChanged: OnScrollToItemChanged);

        /// <summary>
        /// Runs on every change of ScrollToItem; a change to null scrolls nowhere. With OneWay
        /// binding the view never writes the value back.
        /// </summary>
        private static async void OnScrollToItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is RbScrollView scrollView) || !(newValue is BaseComponent item))
            {
                return;
            }

            await scrollView.ScrollToAsync(item, ScrollToPosition.MakeVisible, true);
        }

        public RbScrollView()
        {
            
        }
    }
}

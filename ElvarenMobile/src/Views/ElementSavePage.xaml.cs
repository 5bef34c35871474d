/*
 * Scrolls this page's form to a component whenever a FormScrollEvent is published, centring it
 * with animation. The handler is subscribed when the page appears and unsubscribed when it
 * disappears, so only a visible page reacts.
 */
using System;
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources.Fonts;
using Elvaren.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ElementSavePage : RbContentPage
    {
        public ElementSavePage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // When no event aggregator was supplied, the null-conditional skips subscribing and
            // the page never scrolls.
            _eventAggregator?.GetEvent<FormScrollEvent>().Subscribe(ScrollToComponent);
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            _eventAggregator?.GetEvent<FormScrollEvent>().Unsubscribe(ScrollToComponent);
            base.OnDisappearing();
        }

        private void ScrollToComponent(BaseComponent component)
        {
            try
            {
                // The scroll runs on the main thread, whatever thread published the event.
                MainThread.BeginInvokeOnMainThread(async () => { await formScrollView?.ScrollToAsync(component, Xamarin.Forms.ScrollToPosition.Center, true); });
            }
            catch(Exception)
            { }
        }
    }
}

/*
 * Scrolls this form page to a component whenever a FormScrollEvent is published. The page listens
 * only while it is shown, and it runs the animated scroll on the main thread.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models.Events;
using System;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Views
{
    public partial class OperationCreatePage : RbContentPage
    {
        public OperationCreatePage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // The subscription is removed again in OnDisappearing, so a hidden page does not react
            // to scroll requests; the null-conditional skips this when no aggregator was given.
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
                // The event may be published from another thread, while UI scrolling must run on
                // the main thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // The component ends up centred in the view, with animation.
                    await formScrollView?.ScrollToAsync(component, Xamarin.Forms.ScrollToPosition.Center, true);
                });
            }
            catch (Exception)
            {
            }
        }
    }
}

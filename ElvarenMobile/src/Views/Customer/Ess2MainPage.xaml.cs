/*
 * Shows app-wide messages as snack bars and opens or closes a bottom sheet in response to events
 * published through a Prism event aggregator. Handlers are attached while the page is visible and
 * detached when it disappears, which also closes the sheet.
 */
using Prism.Events;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views.Customer
{
    public partial class Ess2MainPage : ContentPage
    {
        ToggleDrawerEvent _toggleDrawerEvent;
        SubscriptionToken _toggleDrawerToken;
        readonly IEventAggregator _eventAggregator;
        public Ess2MainPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
            // The event is looked up once and reused; with a null aggregator it stays null and the
            // null-conditional calls skip subscribing.
            _toggleDrawerEvent = eventAggregator?.GetEvent<ToggleDrawerEvent>();
        }

        protected override void OnAppearing()
        {
            // Both are subscribed on each appearance, as OnDisappearing removes them; the drawer's
            // token is kept so that exactly this handler is removed.
            _eventAggregator?.GetEvent<MessageEvent>().Subscribe(DisplayMessage);
            _toggleDrawerToken = _toggleDrawerEvent?.Subscribe(async toggle => await ToggleDrawer(toggle));
            base.OnAppearing();
        }

        protected async override void OnDisappearing()
        {
            _eventAggregator?.GetEvent<MessageEvent>().Unsubscribe(DisplayMessage);
            // The drawer handler is a lambda, so it can only be removed through its token, unlike
            // DisplayMessage, which is matched by reference.
            _toggleDrawerEvent?.Unsubscribe(_toggleDrawerToken);
            await Sheet.CloseSheet();
            base.OnDisappearing();
        }

        private async Task ToggleDrawer(bool toggle)
        {
            if (toggle)
            {
                await Sheet.OpenSheet();
            }
            else
            {
                await Sheet.CloseSheet();
            }
        }
        private async void DisplayMessage(SnackBarContent message)
        {
            // Snack bar and alert calls run on the main thread because the event may be published
            // from another thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var action = message.Action;
                    // Only when no action is supplied and Details has entries does tapping the
                    // snack bar show an alert listing each detail on its own line; details "A" and
                    // "B" give "A\nB".
                    if (action == null && message.Details.HasAny())
                    {
                        action = async () =>
                        {
                            await this?.DisplayAlert(AppResources.Messages, string.Join("\n", message.Details), AppResources.Ok);
                        };
                    }
                    await this?.DisplaySnackBarAsync(message.Message, action);
                }
                catch (Exception ex)
                {
                    // Failures are tracked instead of rethrown, as this runs from an async void
                    // handler that no caller awaits.
                    await AppCenterHelper.TrackErrorAsync(ex);
                }
            });
        }
    }
}

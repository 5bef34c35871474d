/*
 * Shows messages published on the shared event aggregator as snackbars on this page. The
 * constructor subscribes once, and each message is then displayed on the main thread. When a
 * message has no action but does have details, tapping the snackbar opens an alert listing them.
 */
using Prism.Events;
using System;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elvaren.Mobile.Views.Customer
{
    public partial class BrameMexMainPage : ContentPage
    {
        readonly IEventAggregator _eventAggregator;

        public BrameMexMainPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            _eventAggregator = eventAggregator;
            // Without an aggregator no subscription is made, so the page never shows messages.
            _eventAggregator?.GetEvent<MessageEvent>().Subscribe(DisplayMessage);
        }
        
        private async void DisplayMessage(Models.SnackBarContent message)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var action = message.Action;

                    // Details are joined one per line for the alert.
                    if (action == null && message.Details.HasAny())
                        action = async () => await DisplayAlert(AppResources.Messages, string.Join("\n", message.Details), AppResources.Ok);

                    await this?.DisplaySnackBarAsync(message.Message, action);
                }
                catch (Exception ex)
                {
                    // Failures are reported here rather than escaping the async void handler.
                    await AppCenterHelper.TrackErrorAsync(ex);
                }
            });
        }
    }
}

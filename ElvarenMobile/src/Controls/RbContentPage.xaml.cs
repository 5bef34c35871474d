using System;
using Prism.Events;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RbContentPage : ContentPage
    {
        protected readonly IEventAggregator _eventAggregator;

        public RbContentPage(IEventAggregator eventAggregator)
        {
            InitializeComponent();
            
            // Light theme uses WhiteSmoke on Android and transparent elsewhere; dark theme uses
            // DarkGray everywhere.
            this.SetAppThemeColor(BackgroundColorProperty, DeviceInfo.Platform == DevicePlatform.Android ? Color.WhiteSmoke : Color.Transparent, Color.DarkGray);

            _eventAggregator = eventAggregator;
            
            // A OnAppearing não é chamada quando mostra um popup e a página fica atrás do popup, no iOS.
            // Abrindo um popup, ela será desinscrita na OnDisappearing e reinscrita na OnAppearing depois que fechar popup.

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                _eventAggregator?.GetEvent<MessageEvent>().Subscribe(DisplayMessage);
            }
        }

        protected override void OnAppearing()
        {
            // Android and iOS subscribe on every appearance, pairing with the unsubscribe in
            // OnDisappearing; iOS first drops the constructor's subscription, so it holds one.
            if (DeviceInfo.Platform == DevicePlatform.Android || DeviceInfo.Platform == DevicePlatform.iOS)
            {
                _eventAggregator?.GetEvent<MessageEvent>().Unsubscribe(DisplayMessage);
                _eventAggregator?.GetEvent<MessageEvent>().Subscribe(DisplayMessage);
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Runs on every platform, removing the handler whichever path added it.
            _eventAggregator?.GetEvent<MessageEvent>().Unsubscribe(DisplayMessage);
            
            base.OnDisappearing();
        }

        /// <summary>
        /// Runs on the main thread because snackbar and alert calls touch the UI.
        /// </summary>
        private async void DisplayMessage(Models.SnackBarContent message)
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                try
                {
                    var action = message.Action;

                    // A caller-supplied action wins; otherwise details become an alert, one per
                    // line, e.g. ["a","b"] shows "a\nb".
                    if (action is null && message.Details.HasAny())
                    {
                        action = async () =>
                        {
                            await this?.DisplayAlert(AppResources.Messages, string.Join("\n", message.Details), AppResources.Ok);
                        };
                    }
                    
                    await this?.DisplaySnackBarAsync(message.Message, action);
                }
                catch (Exception e)
                {
                    // Reported rather than rethrown, since an exception escaping async void would
                    // crash the app.
                    await AppCenterHelper.TrackErrorAsync(e);
                }
            });
        }
    }
}

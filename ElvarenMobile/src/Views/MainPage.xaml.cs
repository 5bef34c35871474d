/*
 * Opens or closes the Sheet control when a ToggleDrawerEvent arrives through the Prism event
 * aggregator, and listens only while the page is shown. It also counts logo taps to trigger a
 * one-time sound, broadcast and tracked event.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Xamarin.Essentials;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : RbContentPage
    {
        /// <summary>
        /// Counts logo taps for the page's lifetime and is never reset, so the check on it can pass
        /// only once.
        /// </summary>
        private int _tapped;
        private readonly ToggleDrawerEvent _toggleDrawerEvent;
        private SubscriptionToken _toggleDrawerToken;
        public MainPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();
            // With a null aggregator this stays null, and subscribing and unsubscribing then do
            // nothing.
            _toggleDrawerEvent = eventAggregator?.GetEvent<ToggleDrawerEvent>();
        }

        protected override void OnAppearing()
        {
            // The token is kept so OnDisappearing removes exactly this subscription.
            _toggleDrawerToken = _toggleDrawerEvent?.Subscribe(async toggle => await ToggleDrawer(toggle));
            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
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

        private async void OnLogoTapped(object sender, EventArgs e)
        {
            try
            {
                // This matches when 15 earlier taps were counted, so the 16th tap runs the block.
                if (_tapped == 15)
                {
                    SoundHelper.PlaySound("misc.mp3");
                    _eventAggregator.BroadcastMessage(AppResources.MiscText);
                    var id = await SecureStorage.GetAsync(StorageKeys.UserId);
                    await AppCenterHelper.TrackEventAsync($"God mode activated for: {id}!");
                }

                // The count goes up after the check, so the first tap sees 0.
                _tapped++;
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}

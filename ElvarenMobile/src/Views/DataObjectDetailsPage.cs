/*
 * A page that, each time it appears, clears two cache entries and subscribes to ToggleDrawerEvent,
 * opening or closing its Sheet control on each published value; when it disappears it unsubscribes
 * and closes the sheet, so only a visible page reacts.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elvaren.Mobile.Views
{
    public partial class DataObjectDetailsPage : RbContentPage
    {
        private SubscriptionToken _toggleDrawerToken;
        private readonly ToggleDrawerEvent _toggleDrawerEvent;
        private protected IAppServicesFacade _appServicesFacade;

        public DataObjectDetailsPage(IAppServicesFacade appServicesFacade, IEventAggregator eventAggregator)
            : base(eventAggregator)
        {
            InitializeComponent();

            // With no event aggregator this stays null, and the null-conditional calls below then
            // skip subscribing and unsubscribing.
            _toggleDrawerEvent = eventAggregator?.GetEvent<ToggleDrawerEvent>();
            _appServicesFacade = appServicesFacade;
        }

        protected override void OnAppearing()
        {
            _appServicesFacade.Cache.RemoveAsync(Constants.CacheKeys.TransactionType);
            _appServicesFacade.Cache.RemoveAsync(Constants.CacheKeys.LiveObjects);

            // The token is kept so OnDisappearing can remove exactly this subscription; every
            // appearance makes a new one.
            _toggleDrawerToken = _toggleDrawerEvent?.Subscribe(async toggle => await ToggleDrawer(toggle));

            _appServicesFacade.Cache.RemoveAsync(Constants.CacheKeys.LiveObjects);

            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            _toggleDrawerEvent?.Unsubscribe(_toggleDrawerToken);
            await Sheet.CloseSheet();
            base.OnDisappearing();
        }

        /// <summary>
        /// True opens the sheet, false closes it.
        /// </summary>
        private async Task ToggleDrawer(bool toggle)
        {
            if (toggle)
                await Sheet.OpenSheet();
            else
                await Sheet.CloseSheet();
        }
    }
}

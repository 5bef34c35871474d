/*
 * Opens or closes the page's Sheet whenever a ToggleDrawerEvent arrives through the Prism event
 * aggregator, but only while the page is shown: it subscribes on appearing, then unsubscribes and
 * closes the sheet on disappearing.
 */
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Models.Events;
using System.Threading.Tasks;
using System;
using Xamarin.Forms;

namespace Elvaren.Mobile.Views
{
    public partial class ElementListPage : RbContentPage
    {
        SubscriptionToken _toggleDrawerToken;
        readonly ToggleDrawerEvent _toggleDrawerEvent;

        public ElementListPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();

            // A null aggregator leaves this field null, so the null-conditional calls below skip
            // subscribing.
            _toggleDrawerEvent = eventAggregator?.GetEvent<ToggleDrawerEvent>();
        }

        protected override void OnAppearing()
        {
            // The token is kept so OnDisappearing removes exactly this subscription.
            _toggleDrawerToken = _toggleDrawerEvent
               ?.Subscribe(async (toggle) => await ToggleDrawer(toggle));

            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            // Unsubscribing before closing stops toggle events reaching the hidden page.
            _toggleDrawerEvent?.Unsubscribe(_toggleDrawerToken);
            await Sheet.CloseSheet();

            base.OnDisappearing();
        }

        async Task ToggleDrawer(bool toggle)
        {
            // True opens the sheet; false closes it.
            if (toggle)
                await Sheet.OpenSheet();
            else
                await Sheet.CloseSheet();
        }
    }
}

/*
 * Opens or closes the page's Sheet in response to ToggleDrawerEvent messages from Prism's event
 * aggregator. The page subscribes on appearing and unsubscribes on disappearing, when it also
 * closes the sheet.
 */
using System.Threading.Tasks;
using Prism.Events;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Models.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Elvaren.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TransactionListPage : RbContentPage
    {
        private SubscriptionToken _toggleDrawerToken;
        private readonly ToggleDrawerEvent _toggleDrawerEvent;

        public TransactionListPage(IEventAggregator eventAggregator) : base(eventAggregator)
        {
            InitializeComponent();
            // With a null aggregator this stays null, and the subscribe and unsubscribe calls are
            // skipped.
            _toggleDrawerEvent = eventAggregator?.GetEvent<ToggleDrawerEvent>();
        }

        protected override void OnAppearing()
        {
            _toggleDrawerToken = _toggleDrawerEvent?.Subscribe(async toggle => await ToggleDrawer(toggle));
            base.OnAppearing();
        }

        protected override async void OnDisappearing()
        {
            _toggleDrawerEvent?.Unsubscribe(_toggleDrawerToken);
            // The sheet is closed on leaving, so the page next appears with it shut.
            await Sheet.CloseSheet();
            base.OnDisappearing();
        }

        /// <summary>
        /// True opens the sheet and false closes it.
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

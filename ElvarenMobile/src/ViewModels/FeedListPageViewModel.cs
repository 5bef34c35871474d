/*
 * Downloads the news feed as text each time the page is navigated to, parses it as a syndication
 * feed and maps each item into a FeedItem for the list. IsLoading is set while that runs. Tapping
 * an item clears the selection and opens the item's link in the system browser.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.ServiceModel.Syndication;
using System.Threading.Tasks;
using System.Xml;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// News read from the RSS feed at GlobalSettings.NewsFeedEndpoint; a tapped item opens its link in the browser.
    /// </summary>
    public class FeedListPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Static, so one HttpClient serves every instance of this page.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient();

        private IList<FeedItem> _items;
        private FeedItem _selectedItem;
        private bool _isLoading;

        #endregion

        #region --- Public members ---

        public IList<FeedItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public FeedItem SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public DelegateCommand ItemSelectedCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteItemSelectedCommand());
        });

        #endregion

        #region --- Constructor ---

        public FeedListPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {
            Title = AppResources.News;
        }

        #endregion

        #region --- Overrides ---

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs on every navigation to the page, so returning to it fetches the feed again.
            await RunSafe(LoadItems());
        }

        #endregion

        #region --- Private helpers ---

        private async Task LoadItems()
        {
            IsLoading = true;
            try
            {
                var feed = await _httpClient.GetStringAsync(GlobalSettings.Instance.NewsFeedEndpoint);
                using var reader = XmlReader.Create(new StringReader(feed));

                // A missing title or summary maps to null, and the publish date becomes the
                // round-trip "o" string with its offset, the same in every culture. Only the first
                // link is kept, and an item without links gets a null Link.
                Items = SyndicationFeed.Load(reader).Items.Select(item => new FeedItem
                {
                    Title = item.Title?.Text,
                    Description = item.Summary?.Text,
                    PublishDate = item.PublishDate.ToString("o", CultureInfo.InvariantCulture),
                    Link = item.Links.FirstOrDefault()?.Uri.ToString()
                }).ToList();
            }
            finally
            {
                // Sits in finally so the loading flag is cleared even when the download or the
                // parsing throws.
                IsLoading = false;
            }
        }

        private async Task ExecuteItemSelectedCommand()
        {
            // The link is read first, because the next step sets SelectedItem to null.
            var link = SelectedItem?.Link;

            // Cleared so the same item can be tapped again.
            SelectedItem = null;

            // A null or empty link, such as that of an item without links, opens nothing.
            if (!string.IsNullOrEmpty(link))
            {
                await Browser.OpenAsync(link);
            }
        }

        #endregion
    }
}

/*
 * Shows the tenant's sites as a list of (is-current, site) pairs and lets the user switch the
 * active site. On navigation the list is filled once from the tenant service, sorted by name, and
 * the flag is set on the site whose key equals the one stored in settings. Selecting a different
 * site stores its key, updates the cached current key, and then publishes a site-selected event
 * followed by a transaction request. The collection is registered for cross-thread
 * synchronization, and each access is locked on the collection itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    public class SitesListPageViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// Key of the active site. LoadData reads it from settings, and taps compare against it so
        /// that tapping the active site again does nothing.
        /// </summary>
        private string _currentSite;
        private ObservableCollection<Tuple<bool, SiteModel>> _sites;
        private readonly ITenantService _tenantService;
        #endregion

        public ObservableCollection<Tuple<bool, SiteModel>> Sites
        {
            get => _sites;
            set => SetProperty(ref _sites, value);
        }

        public DelegateCommand<Tuple<bool, SiteModel>> SelectedSiteCommand
        {
            get => CreateCommand<Tuple<bool, SiteModel>>(async (item) => await RunSafe(ExecuteSelectedSiteCommand(item)));
        }

        public SitesListPageViewModel(IAppServicesFacade appServiceFacade, ITenantService tenantService, IPageDialogService pageDialogService)
            : base(appServiceFacade, pageDialogService)
        {
            this._tenantService = tenantService;

            Title = AppResources.AvailableSites;

            _sites = new ObservableCollection<Tuple<bool, SiteModel>>();
            // Xamarin.Forms routes collection access through ObservableCollectionCallback, so adds
            // from LoadData and reads by bound views take the same lock.
            BindingBase.EnableCollectionSynchronization(_sites, null, ObservableCollectionCallback);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            await RunSafe(LoadData(), LoadingType.PageBusy);
        }

        #region Methods
        private async Task LoadData()
        {
            // An already filled list is kept, so navigating back to the page neither reloads nor
            // duplicates the sites.
            if (Sites.Any())
                return;

            var tenant = await _tenantService.GetTenantAsync(false);
            _currentSite = SettingsService.GetValue<string>(StorageKeys.Site);

            foreach (var site in tenant.Sites.OrderBy(s => s.Name))
                Sites.Add(new Tuple<bool, SiteModel>(site.Key == _currentSite, site));
        }

        private async Task ExecuteSelectedSiteCommand(Tuple<bool, SiteModel> item)
        {
            var site = item?.Item2;

            if (site is null || _currentSite == site.Key)
                return;

            await Task.Delay(500);

            SettingsService.SetValue(StorageKeys.Site, site.Key);
            // Updated only after the setting is written, so a later tap on the same site hits the
            // early return above.
            _currentSite = site.Key;

            // Subscribers receive the new SiteModel first, and the transaction request follows
            // with no payload.
            EventAggregator.GetEvent<SiteSelectedEvent>().Publish(site);
            EventAggregator.GetEvent<TransactionRequestEvent>().Publish();
        }

        private void ObservableCollectionCallback(System.Collections.IEnumerable collection, object context, Action accessMethod, bool writeAccess)
        {
            lock (collection)
                accessMethod?.Invoke();
        }
        #endregion
    }
}

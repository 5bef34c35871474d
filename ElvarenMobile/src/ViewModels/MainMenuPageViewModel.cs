/*
 * Loads the tenant and the stored site, then rebuilds the menu entries: four fixed pages plus one
 * more chosen by the configured main page. Two event subscriptions keep it current. A selected
 * site replaces Site, and each authentication change updates the sign-in text and loads the tenant
 * and menu again. Menu taps close the menu and navigate to a route built on the main page, and
 * Destroy drops both subscriptions.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Identity;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.ViewModels.Base;
using Elvaren.Mobile.Views;
using Elvaren.Mobile.Views.Customer;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The app menu around the main pages: the tenant and site, the menu entries, and signing in or
    /// out. Its navigation service opens pages in the detail.
    /// </summary>
    public class MainMenuPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Whether the menu is shown; NavigateCommand sets it to false before navigating.
        /// </summary>
        private bool _isPresented;
        /// <summary>
        /// Becomes true only at the end of a LoadTenant call that completes, so it stays false when
        /// loading the tenant throws first.
        /// </summary>
        private bool _isInitialized;
        private TenantModel _tenant;
        private SiteModel _site;
        private string _signInOrOutText;

        private readonly IIdentityService _identityService;
        private readonly ITenantService _tenantService;
        /// <summary>
        /// Kept so Destroy can unsubscribe the two handlers the constructor registers.
        /// </summary>
        private readonly SubscriptionToken _siteSelectedToken;
        private readonly SubscriptionToken _authenticationToken;

        #endregion

        #region --- Public members ---

        public bool IsPresented
        {
            get => _isPresented;
            set => SetProperty(ref _isPresented, value);
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            set => SetProperty(ref _isInitialized, value);
        }

        public TenantModel Tenant
        {
            get => _tenant;
            set => SetProperty(ref _tenant, value);
        }

        public SiteModel Site
        {
            get => _site;
            set => SetProperty(ref _site, value);
        }

        public string SignInOrOutText
        {
            get => _signInOrOutText;
            set => SetProperty(ref _signInOrOutText, value);
        }

        public ObservableCollection<MenuItemModel> MenuItems { get; } = new ObservableCollection<MenuItemModel>();

        public DelegateCommand<MenuItemModel> NavigateCommand => CreateCommand<MenuItemModel>(async (item) =>
        {
            IsPresented = false;
            // Pages other than the main page open above it, so their back button returns to it.
            var mainPage = GlobalSettings.Instance.MainPage;
            // For a main page named Home, the Settings entry yields
            // "NavigationPage/Home/SettingsPage" and the start entry yields just
            // "NavigationPage/Home".
            var route = item.Page == mainPage ? item.Page : $"{mainPage}/{item.Page}";
            await RunSafe(NavigationService.NavigateAsync($"NavigationPage/{route}", item.Parameters), LoadingType.PageBusy);
        });

        public DelegateCommand SignInOrOutCommand => CreateCommand(async () =>
        {
            // Chooses by the state at tap time. The button text changes only when the
            // AuthenticationEvent arrives, not here.
            await RunSafe(ApplicationHelper.IsAuthenticated() ? _identityService.SignOutAsync() : _identityService.SignInAsync(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public MainMenuPageViewModel(IAppServicesFacade appServicesFacade, IIdentityService identityService, ITenantService tenantService, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
            _identityService = identityService;
            _tenantService = tenantService;

            // Set from the current state here, because afterwards the text changes only on an
            // AuthenticationEvent.
            SetSignInOrOutText(ApplicationHelper.IsAuthenticated());
            _siteSelectedToken = EventAggregator.GetEvent<SiteSelectedEvent>().Subscribe(site => Site = site);
            _authenticationToken = EventAggregator.GetEvent<AuthenticationEvent>().Subscribe(async details =>
            {
                SetSignInOrOutText(details.IsAuthenticated);
                // Each sign-in or sign-out loads the tenant and rebuilds the menu again.
                await RunSafe(LoadTenant(), LoadingType.ContentLoading);
            });
        }

        #endregion

        #region --- Overrides ---

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            await RunSafe(LoadTenant(), LoadingType.ContentLoading);
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<SiteSelectedEvent>().Unsubscribe(_siteSelectedToken);
            EventAggregator.GetEvent<AuthenticationEvent>().Unsubscribe(_authenticationToken);

            base.Destroy();
        }

        #endregion

        #region --- Private helpers ---

        private async Task LoadTenant()
        {
            Tenant = await _tenantService.GetTenantAsync(true);
            var siteKey = SettingsService.GetValue<string>(StorageKeys.Site);
            // Site is null when no site key is stored, when the tenant has no sites, or when no
            // site has that key.
            Site = Tenant.Sites?.FirstOrDefault(s => s.Key == siteKey);

            // Cleared first because LoadTenant runs on every initialization and every
            // authentication change; without this the entries would repeat.
            MenuItems.Clear();
            AddMenuItem("\uF2DC", AppResources.Startpage, GlobalSettings.Instance.MainPage);
            AddMenuItem("\uF34E", AppResources.AvailableSites, nameof(SitesListPage));
            AddMenuItem("\uF493", AppResources.Settings, nameof(SettingsPage));
            // Only the support entry carries navigation parameters: the tenant just loaded.
            AddMenuItem("\uF2D7", AppResources.Support, nameof(SupportPage), new NavigationParameters { { "Tenant", Tenant } });

            // Adds at most one extra entry, and only for these two main pages; any other main page
            // gets just the four entries above.
            switch (GlobalSettings.Instance.MainPage)
            {
                case nameof(BrameMexMainPage):
                    AddMenuItem("\uF1D7", AppResources.CustomerCenters, nameof(BrameMexCcPage));
                    break;
                case nameof(Ess2MainPage):
                    AddMenuItem("\uF2FC", AppResources.About, nameof(Ess2AboutPage));
                    break;
            }

            IsInitialized = true;
        }

        private void AddMenuItem(string glyph, string title, string page, INavigationParameters parameters = null)
        {
            MenuItems.Add(new MenuItemModel { IconImageSource = glyph, Title = title, Page = page, Parameters = parameters });
        }

        private void SetSignInOrOutText(bool isAuthenticated)
        {
            SignInOrOutText = isAuthenticated ? AppResources.Logout : AppResources.Login;
        }

        #endregion
    }
}

/*
 * Loads what a main page shows and keeps it current. ReloadData fetches the tenant with its
 * resources, picks the site, fetches the transaction types and then calls SetupControls, which
 * derived pages implement. It runs each time the page is shown, when a site is selected, and after
 * an authentication event that asks for a reload. The two event subscriptions made in the
 * constructor are released in Destroy through their tokens.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;

// In Elvaren.Mobile.ViewModels (not .Base) so the customer main pages in ViewModels.Customer see it.
namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Base of the main pages: the tenant, the site, the transaction types and the buttons built
    /// from them. Reloads when another site is chosen or the user signs in or out.
    /// </summary>
    public abstract class BaseMainViewModel : BaseTransactionPageViewModel
    {
        #region --- Private members ---

        private TenantModel _tenant;
        private SiteModel _site;
        private IEnumerable<TransactionTypeModel> _transactionTypes;

        /// <summary>
        /// Kept so that Destroy can remove exactly these subscriptions.
        /// </summary>
        private readonly SubscriptionToken _siteSelectedToken;
        private readonly SubscriptionToken _authenticationToken;

        protected readonly ITenantService _tenantService;
        protected readonly ITransactionTypeService _transactionTypeService;

        #endregion

        #region --- Public members ---

        public ObservableCollection<MainButton> MainButtons { get; } = new ObservableCollection<MainButton>();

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

        public IEnumerable<TransactionTypeModel> TransactionTypes
        {
            get => _transactionTypes;
            set => SetProperty(ref _transactionTypes, value);
        }

        /// <summary>
        /// Opens or closes the app menu.
        /// </summary>
        public DelegateCommand ToggleMasterDetailDrawer => CreateCommand(() =>
        {
            // Does nothing unless the app's root page is a MasterDetailPage.
            if (Application.Current.MainPage is MasterDetailPage menuPage)
            {
                menuPage.IsPresented = !menuPage.IsPresented;
            }
        });

        public DelegateCommand<TransactionTypeModel> NavigateToElementsCommand => CreateCommand<TransactionTypeModel>(async (transactionType) =>
        {
            await RunSafe(NavigationService.NavigateAsync("ElementListPage", ("transactionType", transactionType)), LoadingType.PageBusy);
        });

        public DelegateCommand<ListDrawerCollection> OpenListDrawerCommand => CreateCommand<ListDrawerCollection>((collection) =>
        {
            // Assigning the collection first makes the inherited setter start counting its list
            // actions; then the drawer is opened.
            DrawerActionCollection = collection;
            EventAggregator.GetEvent<ToggleDrawerEvent>().Publish(true);
        });

        #endregion

        #region --- Constructor ---

        protected BaseMainViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, ITenantService tenantService, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, pageDialogService)
        {
            _tenantService = tenantService;
            _transactionTypeService = transactionTypeService;

            // A selected site is passed to ReloadData, so LoadTenant uses its key before the
            // stored one.
            _siteSelectedToken = EventAggregator.GetEvent<SiteSelectedEvent>().Subscribe(async site => await RunSafe(ReloadData(site), LoadingType.PageBusy));
            _authenticationToken = EventAggregator.GetEvent<AuthenticationEvent>().Subscribe(async details =>
            {
                // Events without ReloadPage leave the page as it is.
                if (details.ReloadPage)
                {
                    await RunSafe(ReloadData(), LoadingType.PageBusy);
                }
            });
        }

        #endregion

        #region --- Overrides ---

        /// <summary>
        /// async void because Prism calls this without awaiting; RunSafe catches failures so none
        /// escape from it.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Reloads on every arrival, including returns from pages pushed above it.
            await RunSafe(ReloadData(), LoadingType.PageBusy);
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<SiteSelectedEvent>().Unsubscribe(_siteSelectedToken);
            EventAggregator.GetEvent<AuthenticationEvent>().Unsubscribe(_authenticationToken);

            base.Destroy();
        }

        #endregion

        #region --- Loading ---

        public virtual async Task ReloadData(SiteModel site = null)
        {
            // Order matters: SetupControls runs last so it sees the Tenant, Site and
            // TransactionTypes just loaded. A failure in either load skips it, and RunSafe reports
            // the error.
            await LoadTenant(site);
            await LoadTransactionTypes();
            SetupControls();
        }

        public abstract void SetupControls();

        /// <summary>
        /// The tenant with its resources; the site is the one given, else the stored one.
        /// </summary>
        protected async Task LoadTenant(SiteModel site)
        {
            // The true argument asks for the tenant's resources.
            Tenant = await _tenantService.GetTenantAsync(true);

            var siteKey = site?.Key ?? SettingsService.GetValue<string>(StorageKeys.Site);
            // Falls back to the tenant's first site when no site has the key, and to null when the
            // tenant or its sites are missing or empty. Example: key "b" with sites "a" and "c"
            // selects "a".
            Site = Tenant?.Sites?.FirstOrDefault(s => s.Key == siteKey) ?? Tenant?.Sites?.FirstOrDefault();
        }

        protected async Task LoadTransactionTypes()
        {
            // Called with no arguments, so neither an element type nor an element narrows the
            // result.
            TransactionTypes = await _transactionTypeService.GetTransactionTypesAsync();
        }

        #endregion
    }
}

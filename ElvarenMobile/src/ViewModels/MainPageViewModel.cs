/*
 * Extends the base main view model with the name stored under StorageKeys.Name, a transaction
 * count and the set of main buttons. ReloadData reads the name from secure storage and then runs
 * the base reload. SetupControls rebuilds MainButtons from the tenant and TransactionTypes each
 * time it is called. The lookup button opens the page that matches the tenant's code lookup type.
 * A subscription to TransactionResponseEvent keeps TransactionCount current until Destroy removes
 * it.
 */
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Events;
using Prism.Services;
using Xamarin.Essentials;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The default main page: the user and site, a code lookup button, one button per transaction
    /// type, the active transactions with their count and the lists.
    /// </summary>
    public class MainPageViewModel : BaseMainViewModel
    {
        #region --- Private members ---

        private string _user;
        /// <summary>
        /// Updated only through TransactionResponseEvent, on the main thread.
        /// </summary>
        private int _transactionCount;

        private readonly SubscriptionToken _transactionResponseToken;

        #endregion

        #region --- Public members ---

        public string User
        {
            get => _user;
            set => SetProperty(ref _user, value);
        }

        public int TransactionCount
        {
            get => _transactionCount;
            set => SetProperty(ref _transactionCount, value);
        }

        /// <summary>
        /// The started transactions of the user.
        /// </summary>
        public DelegateCommand NavigateToTransactionsCommand => CreateCommand(async () =>
        {
            await RunSafe(NavigationService.NavigateAsync("TransactionListPage", ("IsActiveTransactionsPage", true)), LoadingType.PageBusy);
        });

        /// <summary>
        /// Looks a code up the way the tenant asks for: scanned, typed or read from a photo.
        /// </summary>
        public DelegateCommand LookupCodeCommand => CreateCommand(async () =>
        {
            await RunSafe(NavigationService.NavigateAsync(GetLookupPage()), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public MainPageViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, ITenantService tenantService, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, tenantService, transactionTypeService, pageDialogService)
        {
            // The count is answered from a worker thread.
            _transactionResponseToken = EventAggregator.GetEvent<TransactionResponseEvent>()
                .Subscribe(count => MainThread.BeginInvokeOnMainThread(() => TransactionCount = count));
        }

        #endregion

        #region --- Overrides ---

        public override async Task ReloadData(SiteModel site = null)
        {
            // The stored name is read first, and then the base reload runs with the same site.
            User = await SettingsService.GetSecureValueAsync(StorageKeys.Name);
            await base.ReloadData(site);
        }

        public override void SetupControls()
        {
            // Cleared first so repeated calls do not add the buttons twice; the scan button always
            // comes first.
            MainButtons.Clear();
            MainButtons.Add(new MainScanButton(Tenant));

            // Types keep their order, and a null list adds no type buttons.
            foreach (var transactionType in TransactionTypes ?? Enumerable.Empty<TransactionTypeModel>())
            {
                MainButtons.Add(new MainTransactionTypeButton(transactionType));
            }

            // A null tenant or a false flag leaves this button out.
            if (Tenant?.HasActiveTransactionsButton == true)
            {
                MainButtons.Add(new MainActiveTransactionsButton(Tenant));
            }

            // Needs HasAny to hold for TransactionTypes. Then either a type with entries in
            // UnrestrictToElementListViews or the tenant's list flag adds the button, so a tenant
            // with the flag set but HasAny false for its types gets no lists button.
            if (TransactionTypes.HasAny() && (TransactionTypes.Any(t => t.UnrestrictToElementListViews.Any()) || Tenant.HasElementListButton))
            {
                MainButtons.Add(new MainListsButton(Tenant, TransactionTypes, Tenant.HasElementListButton));
            }
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<TransactionResponseEvent>().Unsubscribe(_transactionResponseToken);
            base.Destroy();
        }

        #endregion

        #region --- Private helpers ---

        /// <summary>
        /// No NFC reading exists in the app, so NFC tenants scan the code as well.
        /// </summary>
        private string GetLookupPage()
        {
            // A null anywhere along the chain, such as a tenant without a resource configuration,
            // falls to the default and opens the scanner.
            switch (Tenant?.ResourceConfiguration?.ClientResources?.CodeLookupType)
            {
                case CodeLookupType.Manual:
                    return "CodeEntryPage";
                case CodeLookupType.OCR:
                    return "OcrPopupPage";
                default:
                    return "ScannerPage";
            }
        }

        #endregion
    }
}

/*
 * Shows a paged list of transactions. Initialize reads the active-page flag, the element id, the
 * type and a list view's status, and sets the title. Each time the page is shown, OnNavigatedTo
 * reloads from the first page, fetching the user id once for the active page; LoadDataCommand then
 * appends pages until one comes back short. To filter, ExecuteShowFilterCommand subscribes
 * OnFilter to FilterEvent and opens the filter page. OnFilter replaces Filter, and the next
 * OnNavigatedTo unsubscribes and reloads with it. Search and refresh also restart from the first
 * page.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// A paged list of transactions: the user's started ones (active page), those of a list view
    /// or of a type, on an element's page only the element's.
    /// </summary>
    public class TransactionListPageViewModel : BaseTransactionPageViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Carries the search text, the column filters, the owner and the paging position (Skip,
        /// with Limit as the page size); OnFilter replaces it as a whole.
        /// </summary>
        private TypeFilterParameters _filter = new TypeFilterParameters();
        private ObservableCollection<TransactionModel> _items = new ObservableCollection<TransactionModel>();
        private TransactionModel _selectedItem;
        private bool _isRefreshing;
        /// <summary>
        /// Guards LoadPage against overlapping calls.
        /// </summary>
        private bool _isLoading;
        private bool _isActiveTransactionsPage;
        /// <summary>
        /// Null unless an element id was passed; it is sent with every page request.
        /// </summary>
        private string _elementId;
        /// <summary>
        /// Fetched once and then reused on every reload.
        /// </summary>
        private string _ownerId;

        private readonly ITransactionTypeService _transactionTypeService;
        private readonly ICacheService _cache;

        #endregion

        #region --- Public members ---

        public TypeFilterParameters Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        public ObservableCollection<TransactionModel> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public TransactionModel SelectedItem
        {
            get => _selectedItem;
            set => SetProperty(ref _selectedItem, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public DelegateCommand ShowFilterCommand => CreateCommand(async () => await RunSafe(ExecuteShowFilterCommand(), LoadingType.PageBusy));

        public DelegateCommand<string> SearchCommand => CreateCommand<string>(async (text) =>
        {
            // Only the search text changes; the other filters stay, and the list restarts from the
            // first page.
            Filter.SearchCriteria = text;
            await RunSafe(Reload());
        });

        public DelegateCommand RefreshCommand => CreateCommand(async () =>
        {
            // The view turns its spinner on itself (the binding is one-way), so the flag is set before it is cleared.
            IsRefreshing = true;
            await _cache.RemoveAsync(Constants.CacheKeys.LiveObjects);
            await RunSafe(Reload());
            IsRefreshing = false;
        });

        public DelegateCommand LoadDataCommand => CreateCommand(async () => await RunSafe(LoadPage()));

        public DelegateCommand ItemSelectedCommand => CreateCommand(async () =>
        {
            if (SelectedItem == null)
            {
                return;
            }

            // The item is copied and the selection cleared before navigating, so on return no row
            // is shown selected.
            var transaction = SelectedItem;
            SelectedItem = null;
            await RunSafe(NavigationService.NavigateAsync("TransactionDetailsPage", ("transaction", transaction)), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public TransactionListPageViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, pageDialogService)
        {
            _transactionTypeService = transactionTypeService;
            _cache = appServicesFacade.Cache;
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Missing keys leave the defaults, false and null.
            parameters.TryGetValue("IsActiveTransactionsPage", out _isActiveTransactionsPage);
            parameters.TryGetValue("elementId", out _elementId);
            if (parameters.TryGetValue("transactionType", out TransactionTypeModel transactionType))
            {
                TransactionType = transactionType;
            }

            if (parameters.TryGetValue("listView", out TransactionListModel listView) && listView?.Status != null)
            {
                // A list view with status Completed starts the filter with that single Status
                // filter; a list view with no status adds nothing.
                Filter.Filters = new[] { new DataFilter { Column = "Status", Value = listView.Status } };
            }

            // The active page uses its fixed title; otherwise the list view's name is used, and
            // then the type's name.
            Title = _isActiveTransactionsPage ? AppResources.ActiveTransactions : listView?.Name ?? TransactionType?.Name;
        }

        /// <summary>
        /// Loads each time the list shows, so what was reported or filtered on a page above is there on return.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Return from the filter page ends the listening here; OnFilter has already set
            // Filter, so the reload below uses it.
            EventAggregator.GetEvent<FilterEvent>().Unsubscribe(OnFilter);

            if (_isActiveTransactionsPage)
            {
                // With ??=, settings are read only on the first showing.
                _ownerId ??= await SettingsService.GetSecureValueAsync(StorageKeys.UserId);
            }

            await RunSafe(Reload(), LoadingType.PageBusy);
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<FilterEvent>().Unsubscribe(OnFilter);
            base.Destroy();
        }

        #endregion

        #region --- Private helpers ---

        private async Task Reload()
        {
            // The active page always lists the user's started transactions, whatever else the filter asks.
            if (_isActiveTransactionsPage)
            {
                Filter.OwnerId = _ownerId;
                // With filters [Status=Completed, X], the result is [X, Status=Started].
                Filter.Filters = (Filter.Filters ?? Enumerable.Empty<DataFilter>()).Where(f => f.Column != "Status")
                    .Append(new DataFilter { Column = "Status", Value = TransactionStatus.Started }).ToList();
            }

            // Resetting Skip, the end flag and the items is needed, or LoadPage would stop early
            // or append to the old rows.
            Filter.Skip = 0;
            _allItemsPresent = false;
            Items.Clear();
            await LoadPage();
        }

        private async Task LoadPage()
        {
            // A call while a page is loading, or after the last page, does nothing.
            if (IsLoading || _allItemsPresent)
            {
                return;
            }

            IsLoading = true;
            try
            {
                var page = (await _transactionService.GetPagedListAsync(Filter, TransactionType, _elementId)).Items.ToList();
                page.ForEach(Items.Add);
                // With Limit 20, a full page of 20 gives Skip 20 and more are fetched later; a
                // next page of 7 gives Skip 27 and marks the end, as an empty page does.
                Filter.Skip += page.Count;
                _allItemsPresent = page.Count < Filter.Limit;
            }
            finally
            {
                // Cleared in finally, so a failed request does not block later loads.
                IsLoading = false;
            }
        }

        /// <summary>
        /// The filter page publishes its filter, then goes back; the list listens only while its own filter page is open.
        /// </summary>
        private void OnFilter(TypeFilterParameters filter) => Filter = filter;

        private async Task ExecuteShowFilterCommand()
        {
            // With a type already fixed, the filter page is offered only that type, and it then
            // chooses it as the sole one.
            IList<TransactionTypeModel> transactionTypes = TransactionType == null
                ? (await _transactionTypeService.GetTransactionTypesAsync()).ToList()
                : new List<TransactionTypeModel> { TransactionType };

            // Subscribed just before navigating; the subscription is removed on the next
            // OnNavigatedTo and in Destroy.
            EventAggregator.GetEvent<FilterEvent>().Subscribe(OnFilter);
            await NavigationService.NavigateAsync("TransactionFilterPage",
                ("Filter", Filter),
                ("TransactionTypes", transactionTypes),
                ("IsActiveTransactionsPage", _isActiveTransactionsPage));
        }

        #endregion
    }
}

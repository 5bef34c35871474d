/*
 * Shows a paged, filtered list of elements for one transaction type and opens the element that is
 * chosen. Initialize takes the transaction type from the navigation parameters and starts
 * LoadData, which works out the element types and loads the first page. LoadDataCommand, search,
 * refresh and the filter page then go through LoadItems, which either restarts from the first page
 * or appends the next. The shared Filter object carries the element type, the search text and the
 * paging position between these calls.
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
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.ElementType;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The elements a transaction type works on, a page at a time, narrowed by a search text and
    /// the filter page.
    /// </summary>
    public class ElementListPageViewModel : BaseTransactionPageViewModel
    {
        #region --- Private members ---

        private readonly IElementService _elementService;
        private readonly IElementTypeService _elementTypeService;
        private readonly ITransactionTypeService _transactionTypeService;

        /// <summary>
        /// Mutated in place by search and paging; OnFilter replaces it with the object the filter
        /// event delivers.
        /// </summary>
        private TypeFilterParameters _filter = new TypeFilterParameters();
        /// <summary>
        /// Filled by LoadData and handed to the filter page.
        /// </summary>
        private IList<ElementTypeModel> _elementTypes = new List<ElementTypeModel>();
        private ElementModel _selectedItem;
        private bool _isRefreshing;
        private bool _isLoading;

        #endregion

        #region --- Public members ---

        public TypeFilterParameters Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        public ObservableCollection<ElementModel> Items { get; } = new ObservableCollection<ElementModel>();

        public ElementModel SelectedItem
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

        public DelegateCommand AddCommand => CreateCommand(async () =>
        {
            // The new element gets the element type currently selected in the filter, which may be
            // null.
            await RunSafe(NavigationService.NavigateAsync("ElementSavePage", ("elementTypeId", Filter.TypeId)), LoadingType.PageBusy);
        });

        /// <summary>
        /// The list listens for a filter only while its own filter page is open.
        /// </summary>
        public DelegateCommand ShowFilterCommand => CreateCommand(async () =>
        {
            // Subscribed before navigating so the filter page's event reaches OnFilter;
            // OnNavigatedTo removes the subscription when this page is shown again.
            EventAggregator.GetEvent<FilterEvent>().Subscribe(OnFilter);
            await RunSafe(NavigationService.NavigateAsync("ElementFilterPage", ("ElementTypes", _elementTypes), ("Filter", Filter)), LoadingType.PageBusy);
        });

        public DelegateCommand<string> SearchCommand => CreateCommand<string>(async (text) =>
        {
            // The search text stays in Filter, so later pages and refreshes use it too.
            Filter.SearchCriteria = text;
            await RunSafe(LoadItems(true));
        });

        public DelegateCommand RefreshCommand => CreateCommand(async () =>
        {
            IsRefreshing = true;
            await RunSafe(LoadItems(true));
            // RunSafe never throws, so the refresh indicator is always cleared.
            IsRefreshing = false;
        });

        public DelegateCommand LoadDataCommand => CreateCommand(async () =>
        {
            // Appends the next page; LoadItems ignores this while a load is running or all items
            // are present.
            await RunSafe(LoadItems(false));
        });

        public DelegateCommand ItemSelectedCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteItemSelectedCommand(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public ElementListPageViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, IElementService elementService,
            IElementTypeService elementTypeService, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, pageDialogService)
        {
            _elementService = elementService;
            _elementTypeService = elementTypeService;
            _transactionTypeService = transactionTypeService;
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue("transactionType", out TransactionTypeModel transactionType))
            {
                TransactionType = transactionType;
            }

            Title = TransactionType?.Name ?? Title;
            _ = RunSafe(LoadData(), LoadingType.PageBusy);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Ends the listening begun in ShowFilterCommand; Destroy does the same when the page
            // is removed.
            EventAggregator.GetEvent<FilterEvent>().Unsubscribe(OnFilter);
        }

        public override void Destroy()
        {
            EventAggregator.GetEvent<FilterEvent>().Unsubscribe(OnFilter);
            base.Destroy();
        }

        #endregion

        #region --- Private helpers ---

        /// <summary>
        /// The element types are those the transaction type is offered for; the list starts with
        /// the first of them, as the filter page does.
        /// </summary>
        private async Task LoadData()
        {
            var elementTypes = new List<ElementTypeModel>();
            // One transaction-type request is made per element type, in turn, and the first items
            // load only after all of them have returned.
            foreach (var elementType in await _elementTypeService.GetAllAsync())
            {
                // With no transaction type every element type is kept; otherwise only the element
                // types whose transaction types include this one by id.
                if (TransactionType == null || (await _transactionTypeService.GetTransactionTypesAsync(elementType.Id)).Any(t => t.Id == TransactionType.Id))
                {
                    elementTypes.Add(elementType);
                }
            }

            _elementTypes = elementTypes;
            // With no matching element types, TypeId becomes null.
            Filter.TypeId = elementTypes.FirstOrDefault()?.Id;
            await LoadItems(true);
        }

        /// <summary>
        /// A reload starts from the first page; otherwise the next page is added, until a page
        /// comes back short.
        /// </summary>
        private async Task LoadItems(bool reload)
        {
            // A reload always proceeds, even while a page is loading; only appending is guarded.
            if (!reload && (IsLoading || _allItemsPresent))
            {
                return;
            }

            IsLoading = true;
            try
            {
                var filter = Filter;
                if (reload)
                {
                    // filter is the same object as Filter, so resetting Skip here also resets the
                    // page's filter.
                    filter.Skip = 0;
                }

                var page = (await _elementService.GetFilteredElementsAsync(filter)).ToList();
                if (reload)
                {
                    // Cleared only after the new page has arrived, so the old items stay visible
                    // while the request runs and remain if it fails.
                    Items.Clear();
                }

                foreach (var element in page)
                {
                    Items.Add(element);
                }

                filter.Skip += page.Count;
                // A short page marks the end. Example: with a Limit of 20, a full page of 20 moves
                // Skip to 20 and keeps paging; a following page of 7 moves Skip to 27 and sets
                // _allItemsPresent.
                _allItemsPresent = page.Count < filter.Limit;
            }
            finally
            {
                // Cleared in finally so that a failed request does not block further paging.
                IsLoading = false;
            }
        }

        private void OnFilter(TypeFilterParameters filter)
        {
            Filter = filter;
            _ = RunSafe(LoadItems(true), LoadingType.PageBusy);
        }

        private async Task ExecuteItemSelectedCommand()
        {
            if (SelectedItem == null)
            {
                return;
            }

            // Kept in a local because SelectedItem is cleared before navigating.
            var element = SelectedItem;
            SelectedItem = null;
            await NavigationService.NavigateAsync("DataObjectDetailsPage", ("DataObject", element), ("transactionType", TransactionType));
        }

        #endregion
    }
}

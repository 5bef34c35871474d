/*
 * Holds the transaction state shared by transaction pages and turns taps into navigation. A
 * derived page sets TransactionType, Transaction and the inherited DataObject. The tap commands
 * then go through RunSafe into the private navigation helpers, which pass those values on as
 * navigation parameters. Assigning DrawerActionCollection starts counting, in the background, the
 * transactions behind each list action.
 */
using System.Linq;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Transaction;

namespace Elvaren.Mobile.ViewModels.Base
{
    /// <summary>
    /// Base of the pages that work with the transactions of a data object: its transaction type,
    /// the bottom drawer with its actions, the operations and the transaction lists.
    /// </summary>
    public class BaseTransactionPageViewModel : BaseDataObjectViewModel
    {
        #region --- Private members ---

        private bool _isAuthenticated;
        private bool _noResult;
        private TransactionTypeModel _transactionType;
        private TransactionModel _transaction;
        private DrawerActionCollection _drawerActionCollection;

        /// <summary>
        /// Derived pages use it too; GetStartedTransaction and CountListActions query it here.
        /// </summary>
        protected readonly ITransactionService _transactionService;
        protected readonly IPageDialogService _pageDialogService;
        /// <summary>
        /// Set by derived list pages once the last page of results has come back;
        /// ElementListPageViewModel stops appending pages when it is true.
        /// </summary>
        protected bool _allItemsPresent;

        #endregion

        #region --- Public members ---

        public bool IsAuthenticated
        {
            get => _isAuthenticated;
            set => SetProperty(ref _isAuthenticated, value);
        }

        public bool NoResult
        {
            get => _noResult;
            set => SetProperty(ref _noResult, value);
        }

        public TransactionTypeModel TransactionType
        {
            get => _transactionType;
            set => SetProperty(ref _transactionType, value);
        }

        public TransactionModel Transaction
        {
            get => _transaction;
            set => SetProperty(ref _transaction, value);
        }

        public DrawerActionCollection DrawerActionCollection
        {
            get => _drawerActionCollection;
            set
            {
                // SetProperty returns false when the same collection is assigned again, so counts
                // are fetched only for a new, non-null collection. The task is not awaited and
                // runs under the content-loading flag.
                if (SetProperty(ref _drawerActionCollection, value) && value != null)
                {
                    _ = RunSafe(CountListActions(value), LoadingType.ContentLoading);
                }
            }
        }

        public DelegateCommand<DrawerAction> DrawerActionTappedCommand => CreateCommand<DrawerAction>(async (action) =>
        {
            // The drawer is asked to close before navigation starts.
            EventAggregator.GetEvent<ToggleDrawerEvent>().Publish(false);
            await RunSafe(NavigateToDrawerAction(action), LoadingType.PageBusy);
        });

        public DelegateCommand<TransactionEventTypeModel> EventTypeTappedCommand => CreateCommand<TransactionEventTypeModel>(async (eventType) =>
        {
            // The type of the current transaction, when there is one, is used before the page's
            // own type.
            await RunSafe(NavigateToOperation(Transaction?.TransactionType ?? TransactionType, eventType), LoadingType.PageBusy);
        });

        public DelegateCommand<TransactionListModel> ListTappedCommand => CreateCommand<TransactionListModel>(async (listView) =>
        {
            await RunSafe(NavigateToList(TransactionType, listView), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public BaseTransactionPageViewModel(IAppServicesFacade appServicesFacade, ITransactionService transactionService, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
            _transactionService = transactionService;
            _pageDialogService = pageDialogService;
        }

        #endregion

        #region --- Protected helpers ---

        /// <summary>
        /// The started transaction of the current type for this data object, or of any object.
        /// </summary>
        protected Task<TransactionModel> GetStartedTransaction(bool ofAnyObject)
        {
            // With ofAnyObject, or when there is no DataObject, no element id is passed.
            return _transactionService.GetByStatus(TransactionType, TransactionStatus.Started, ofAnyObject ? null : DataObject?.Id);
        }

        protected Task NavigateToDrawerAction(DrawerAction action)
        {
            // Precedence: an action with an event type opens the operation form, else an
            // element-list action opens the element list, else the action's list view is opened.
            if (action.EventType != null)
            {
                return NavigateToOperation(action.TransactionType, action.EventType);
            }

            if (action.IsElementList)
            {
                return NavigationService.NavigateAsync("ElementListPage", ("transactionType", action.TransactionType));
            }

            return NavigateToList(action.TransactionType, action.ListView);
        }

        #endregion

        #region --- Private helpers ---

        /// <summary>
        /// The drawer shows beside each transaction list how many transactions are started; only a signed-in user may count them.
        /// </summary>
        private async Task CountListActions(DrawerActionCollection collection)
        {
            if (!ApplicationHelper.IsAuthenticated())
            {
                return;
            }

            // Only actions with a list view get a count; the requests run one after another, each
            // awaited before the next.
            foreach (var action in collection.Actions.Where(a => a.ListView != null))
            {
                // The long indicator is narrowed to int; on pages whose DataObject is not an
                // element, no element id is sent.
                action.Count = (int)await _transactionService.GetTransactionIndicators(new TransactionsIndicatorRequest
                {
                    TransactionTypeId = action.TransactionType?.Id,
                    ElementId = (DataObject as ElementModel)?.Id
                });
            }
        }

        /// <summary>
        /// The form takes this page's place; the result page then opens the element again.
        /// </summary>
        private Task NavigateToOperation(TransactionTypeModel transactionType, TransactionEventTypeModel eventType)
        {
            // The current Transaction, possibly null, goes along with the data object, type and
            // event type.
            return NavigationService.NavigateAsync("../OperationCreatePage",
                ("DataObject", DataObject),
                ("transactionType", transactionType),
                ("eventType", eventType),
                ("transaction", Transaction));
        }

        /// <summary>
        /// The transactions of a list view; on an object's page only those of the object.
        /// </summary>
        private Task NavigateToList(TransactionTypeModel transactionType, TransactionListModel listView)
        {
            // elementId is null when DataObject is not an ElementModel.
            return NavigationService.NavigateAsync("TransactionListPage",
                ("transactionType", transactionType),
                ("listView", listView),
                ("elementId", (DataObject as ElementModel)?.Id));
        }

        #endregion
    }
}

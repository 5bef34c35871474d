/*
 * View model for a data object's details page that lists the transaction types available for the
 * object and acts on the one the user taps. On navigation it reads a returning flag, an updated
 * data object and an optional preselected transaction type. It then loads the types, and only if
 * that load completes does it run a shortcut check that may navigate straight to operation
 * creation or transaction details. Loading either fetches the full list once for an ElementModel,
 * guarded by _allItemsPresent, or reloads a single known type through ReloadTransactionType. That
 * method also caches the type in _typeRegistry. Tapping a type builds a drawer action collection
 * and then shows an alert, runs the only action, or publishes ToggleDrawerEvent.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Elvaren.Mobile.ViewModels
{
    public class DataObjectDetailsPageViewModel : BaseTransactionPageViewModel, IInitialize
    {
        private readonly ITransactionTypeService _transactionTypeService;

        private bool _hasOneTransactionType;
        private ObservableCollection<TransactionTypeModel> _transactionTypes;
        private bool _isExpanded;
        /// <summary>
        /// Set from the isReturning navigation parameter. When true, CheckAndUseShortcuts still
        /// sets HasOneTransactionType but skips every navigation.
        /// </summary>
        private bool _isReturning;

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool HasOneTransactionType
        {
            get => _hasOneTransactionType;
            set => SetProperty(ref _hasOneTransactionType, value);
        }

        public ObservableCollection<TransactionTypeModel> TransactionTypes
        {
            get => _transactionTypes;
            set => SetProperty(ref _transactionTypes, value);
        }

        public DelegateCommand<TransactionTypeModel> TransactionTypeTappedCommand
        {
            get
            {
                // Each read of the property calls CreateCommand. The tapped type is handled inside
                // RunSafe with the PageBusy loading type.
                return CreateCommand<TransactionTypeModel>(async (TransactionTypeModel transactionType) =>
                {
                    await RunSafe(ExecuteTransactionTypeTappedCommand(transactionType), loadingType: LoadingType.PageBusy);
                });
            }
        }

        public DelegateCommand LoadTransactionTypesCommand
        {
            get
            {
                return CreateCommand(async () =>
                {
                    await RunSafe(LoadTransactionTypes(), loadingType: LoadingType.PageBusy);
                });
            }
        }

        /// <summary>
        /// Indicates, whether the current transaction type has one primary event type,
        /// no list view restrictions and supports simultaneous transactions,
        /// to skip type choice and go straight into DataObject operation creation.
        /// </summary>
        public bool UseShortcut
        {
            // Reads TransactionType without a null check, so a type must already be assigned.
            // CheckAndUseShortcuts only evaluates this after it has assigned the single loaded
            // type.
            get => !TransactionType.RestrictToElementListViews.Any()
                && TransactionType.PrimaryEventTypes.HasOne()
                && TransactionType.SupportsSimultaneousTransactions;
        }

#pragma warning disable IDE0044 // Add readonly modifier
        /// <summary>
        /// Cache of types already resolved by ReloadTransactionType, looked up before the service
        /// is called. The code here only adds to it.
        /// </summary>
        private IList<TransactionTypeModel> _typeRegistry = new List<TransactionTypeModel>();
#pragma warning restore IDE0044 // Add readonly modifier

        public DataObjectDetailsPageViewModel(IAppServicesFacade appServicesFacade
            , ITransactionService transactionService
            , ITransactionTypeService transactionTypeService
            , IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, pageDialogService)
        {
            _transactionTypeService = transactionTypeService;
            TransactionTypes = new ObservableCollection<TransactionTypeModel>();
            // Registers the collection with Xamarin.Forms so that changes made after awaits, such
            // as the Add calls in LoadTransactionTypes, go through ObservableCollectionCallback
            // for synchronized access.
            BindingBase.EnableCollectionSynchronization(TransactionTypes, null, ObservableCollectionCallback);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            IsAuthenticated = ApplicationHelper.IsAuthenticated();
            // IsNavigating stays true until OnNavigatedTo has finished loading and the shortcut
            // check.
            IsNavigating = true;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // If the parameter is absent, the previous value is kept, so a flag from an earlier
            // navigation to the same instance persists.
            if (parameters.TryGetValue("isReturning", out bool returning))
            {
                _isReturning = returning;
            }

            // An element saved on its edit page comes back with its new values.
            if (parameters.TryGetValue("DataObject", out Models.Base.DataObjectBaseModel dataObject) && dataObject != null)
            {
                DataObject = dataObject;
            }

            // Unauthenticated users get no loading and no shortcut; only IsNavigating is reset.
            if (IsAuthenticated)
            {
                if (parameters.TryGetValue("transactionType", out TransactionTypeModel currentTransactionType))
                {
                    // A passed type makes LoadTransactionTypes reload only that type instead of
                    // fetching the full list.
                    TransactionType = currentTransactionType;
                }

                // The shortcut check runs only if the load task ran to completion. It is skipped
                // if that task faulted or was cancelled, and is awaited before navigation ends.
                await RunSafe(LoadTransactionTypes(), loadingType: LoadingType.PageBusy).ContinueWith(async (task) =>
                {
                    await RunSafe(CheckAndUseShortcuts(), loadingType: LoadingType.ContentLoading);
                }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
            }

            IsNavigating = false;
        }

        protected override async Task RestoreState(INavigationParameters parameters = null)
        {
            await base.RestoreState(parameters);
            // After the base restores state, the types are reloaded with the ContentLoading
            // indicator. Unlike OnNavigatedTo, no shortcut check follows.
            await RunSafe(LoadTransactionTypes(), loadingType: LoadingType.ContentLoading);
        }

        private async Task LoadTransactionTypes()
        {
            if (TransactionType == null)
            {
                // With no selected type, the full list is fetched at most once per instance.
                // _allItemsPresent short-circuits later calls, and a DataObject that is null or
                // not an ElementModel gets no fetch and leaves NoResult untouched.
                if (_allItemsPresent || !(DataObject is ElementModel dataObject))
                {
                    return;
                }

                foreach (var transactionType in await _transactionTypeService.GetTransactionTypesAsync(dataObject.ElementTypeId, DataObject?.Id))
                {
                    TransactionTypes.Add(transactionType);
                }
                _allItemsPresent = true;
            }
            else
            {
                await ReloadTransactionType(TransactionType.Id);
            }

            // Recomputed on every path that does not return early; for example, an empty service
            // result leaves the list empty and sets NoResult to true.
            NoResult = !TransactionTypes.HasAny();
        }

        private async Task CheckAndUseShortcuts()
        {
            // With two loaded types this is false and nothing else happens. With exactly one type,
            // the type's mode and UseShortcut decide any navigation.
            HasOneTransactionType = TransactionTypes.HasOne();

            if (HasOneTransactionType)
            {
                if (_isReturning)
                {
                    return;
                }
                TransactionType = TransactionTypes.FirstOrDefault();

                // For Loan types the started transaction decides the target. If none is started
                // and there is one primary event type, operation creation opens. Otherwise the
                // transaction details page opens with startedTransaction, which may be null.
                if (TransactionType.Mode == TransactionMode.Loan)
                {
                    TransactionModel startedTransaction = await GetStartedTransaction(false);
                    if (startedTransaction == null && TransactionType.PrimaryEventTypes.HasOne())
                    {
                        await NavigateToCreateOperationPage();
                    }
                    else
                    {
                        await NavigationService.NavigateOnMainThreadAsync("../TransactionDetailsPage", ("transaction", startedTransaction), ("DataObject", DataObject));
                    }
                }
                else if (UseShortcut)
                {
                    await NavigateToCreateOperationPage();
                }
            }
        }

        private async Task ReloadTransactionType(string id)
        {
            // Looks in the cache by Id first. Only a miss calls GetByIdAsync with DataObject.Id,
            // so DataObject must be set at that point.
            var transactionType = _typeRegistry.FirstOrDefault(tt => tt.Id == id);
            if (transactionType == null)
            {
                transactionType = await _transactionTypeService.GetByIdAsync(id, DataObject.Id);
            }
            TransactionType = transactionType;
            // Both adds are guarded by Id, so reloading the same type again creates no duplicate
            // in the visible list or in the cache.
            if (TransactionTypes.All(tt => tt.Id != TransactionType.Id))
            {
                TransactionTypes.Add(TransactionType);
            }
            if (_typeRegistry.All(tt => tt.Id != TransactionType.Id))
            {
                _typeRegistry.Add(TransactionType);
            }
        }

        private async Task ExecuteTransactionTypeTappedCommand(TransactionTypeModel transactionType)
        {
            await ReloadTransactionType(transactionType.Id);

            // Rebuilt on every tap from the reloaded type and the object's title, so actions
            // always reflect the latest fetched type.
            DrawerActionCollection = new ElementDrawerCollection(TransactionType, DataObject.Title);
            if (DrawerActionCollection.IsEmpty)
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.Information, AppResources.NoActionsMessage, AppResources.Ok);
            }
            else if (DrawerActionCollection.HasOneChoice)
            {
                await NavigateToDrawerAction(DrawerActionCollection.GetAction());
            }
            else
            {
                EventAggregator.GetEvent<Models.Events.ToggleDrawerEvent>()
                    .Publish(true);
            }
        }

        private void ObservableCollectionCallback(IEnumerable collection, object context, System.Action accessMethod, bool writeAccess)
        {
            // `lock` ensures that only one thread access the collection at a time
            lock (collection)
            {
                // A null access delegate is ignored; otherwise the binding's read or write runs
                // while the collection instance is locked.
                if (accessMethod == null)
                {
                    return;
                }

                accessMethod?.Invoke();
            }
        }

        private Task NavigateToCreateOperationPage()
        {
            // Passes the first primary event type, or null when the type has none.
            return NavigationService.NavigateOnMainThreadAsync("../OperationCreatePage", ("DataObject", DataObject), ("transactionType", TransactionType), ("eventType", TransactionType.PrimaryEventTypes.FirstOrDefault()));
        }
    }
}

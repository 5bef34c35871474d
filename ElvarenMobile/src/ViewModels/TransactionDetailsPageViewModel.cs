/*
 * Loads and shows one transaction together with its element, and opens the details of an event
 * tapped within it. Initialize takes the ids from the "transactionId" and "elementId" parameters,
 * or from a "transaction" model that overrides both. OnNavigatedTo then fetches the element and
 * the transaction with related data, sets the title from the transaction type, and clears
 * IsNavigating. Tapping an event loads the operation by id, then either shows a not-authorized
 * alert or navigates to the data-object details page with it.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    public class TransactionDetailsPageViewModel : BaseTransactionPageViewModel
    {
        #region Fields
        private string _elementId;
        private string _transactionId;
        private readonly IOperationService _operationService;
        private readonly IElementService _elementService;
        private readonly IPageDialogService _pageDialogService;
        #endregion

        public DelegateCommand<string> EventTappedCommand
        {
            get => CreateCommand<string>(async (operationId) => await RunSafe(ExecuteEventTappedCommand(operationId)));
        }

        public TransactionDetailsPageViewModel(IAppServicesFacade appServicesFacade,
            ITransactionService transactionService,
            IOperationService operationService,
            IElementService elementService,
            IPageDialogService pageDialogService)
            : base(appServicesFacade, transactionService, pageDialogService)
        {
            _operationService = operationService;
            _elementService = elementService;
            _pageDialogService = pageDialogService;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            IsNavigating = true;

            // A missing key sets the id to null rather than keeping an earlier value.
            _transactionId = parameters.TryGetValue<string>("transactionId", out var transactionId)
                ? transactionId
                : null;

            _elementId = parameters.TryGetValue<string>("elementId", out var elementId)
                ? elementId
                : null;

            // Checked after the id parameters, so a passed transaction model wins. With
            // transactionId "a" and a model whose Id is "b", _transactionId ends up as "b".
            if (parameters.TryGetValue<TransactionModel>("transaction", out var transaction))
            {
                _transactionId = transaction.Id;
                _elementId = transaction.ElementId;
            }
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            await RunSafe(LoadData(), LoadingType.PageBusy);

            // Set after loading, and stays null if the transaction or its type was not loaded.
            Title = Transaction?.TransactionType?.Name;

            // IsNavigating, raised in Initialize, is cleared only after loading has finished.
            IsNavigating = false;
        }

        #region Methods
        private async Task LoadData()
        {
            // Both service calls are made before the await, so the element and transaction
            // requests run at the same time. The properties are assigned only after both results
            // are available.
            var (element, transaction) = await (
                  _elementService.GetByIdAsync(_elementId, full: false),
                  _transactionService.GetByIdAsync(_transactionId, _elementId, loadRelatedData: true)
                );

            DataObject = element;
            Transaction = transaction;
        }

        private async Task ExecuteEventTappedCommand(string operationId)
        {
            var operation = await _operationService.GetByIdAsync(operationId);
            // A null operation is treated as access denied and shown as an alert instead of
            // navigating.
            if (operation is null)
            {
                await _pageDialogService.DisplayAlertAsync(AppResources.ErrorNotAuthorized, AppResources.ErrorViewEventMessage, AppResources.Ok);
                return;
            }

            // The operation is passed to the details page under the "DataObject" key.
            await NavigationService.NavigateAsync("DataObjectDetailsPage", ("DataObject", operation));
        }
        #endregion
    }
}

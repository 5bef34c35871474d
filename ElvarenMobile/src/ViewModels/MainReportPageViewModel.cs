/*
 * Fetches the tenant's transaction types each time the page is navigated to and exposes them as
 * TransactionTypes; TransactionType is a separate bindable property for the chosen type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The services of the tenant as a grid; the selected one shows its description and start
    /// events in the page's drawer.
    /// </summary>
    public class MainReportPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        private IEnumerable<TransactionTypeModel> _transactionTypes;
        private TransactionTypeModel _transactionType;

        private readonly ITransactionTypeService _transactionTypeService;

        #endregion

        #region --- Public members ---

        public IEnumerable<TransactionTypeModel> TransactionTypes
        {
            get => _transactionTypes;
            set => SetProperty(ref _transactionTypes, value);
        }

        public TransactionTypeModel TransactionType
        {
            get => _transactionType;
            set => SetProperty(ref _transactionType, value);
        }

        #endregion

        #region --- Constructor ---

        public MainReportPageViewModel(IAppServicesFacade appServicesFacade, ITransactionTypeService transactionTypeService, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
            _transactionTypeService = transactionTypeService;
        }

        #endregion

        #region --- Overrides ---

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Runs on every navigation to the page, so coming back fetches the types again and
            // replaces TransactionTypes, with the page shown as busy while it runs.
            await RunSafe(LoadTransactionTypes(), LoadingType.PageBusy);
        }

        #endregion

        #region --- Private helpers ---

        private async Task LoadTransactionTypes()
        {
            // The whole sequence is replaced in one assignment, so a load raises at most one
            // change notification for TransactionTypes.
            TransactionTypes = await _transactionTypeService.GetTransactionTypesAsync();
        }

        #endregion
    }
}

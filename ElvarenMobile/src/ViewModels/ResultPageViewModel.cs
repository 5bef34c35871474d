/*
 * Shows the result that OperationCreatePage passes and takes three parameters: result, DataObject
 * and transactionType. CompleteCommand replaces this page with the element's details page when the
 * data object is an element, passing isReturning true, and otherwise goes to the main page.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// The outcome of a reported operation; Complete returns to the element, else to the main page.
    /// </summary>
    public class ResultPageViewModel : BaseViewModel
    {
        private ResultModel _result;
        private DataObjectBaseModel _dataObject;
        private TransactionTypeModel _transactionType;

        public ResultModel Result
        {
            get => _result;
            set => SetProperty(ref _result, value);
        }

        public DelegateCommand CompleteCommand => CreateCommand(async () => await RunSafe(ExecuteCompleteCommand(), LoadingType.PageBusy));

        public ResultPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            Result = parameters.GetValue<ResultModel>("result");
            // Prism's GetValue gives null for a missing key, and Complete then goes to the main
            // page.
            _dataObject = parameters.GetValue<DataObjectBaseModel>("DataObject");
            _transactionType = parameters.GetValue<TransactionTypeModel>("transactionType");
        }

        /// <summary>
        /// The element opens again in the service the operation was of.
        /// </summary>
        private Task ExecuteCompleteCommand()
        {
            // With "== true", a null data object counts as not an element.
            if (_dataObject?.IsElement == true)
            {
                // The "../" prefix removes this result page, so going back from the details page
                // does not show it again.
                return NavigationService.NavigateAsync("../DataObjectDetailsPage", ("DataObject", _dataObject), ("transactionType", _transactionType), ("isReturning", true));
            }

            return NavigateToMainPage();
        }
    }
}

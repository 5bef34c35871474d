/*
 * Reports one operation through a form built from a prepared operation. Initialize reads the
 * transaction type, event type and transaction from the navigation parameters, then LoadForm asks
 * the operation service to prepare the operation and feeds its data object type's property types
 * and current values into a FormMediator. Submitting stops at the first invalid field; otherwise
 * it writes the form's values into the prepared operation, sends it with the form's files and
 * moves on to ResultPage with a ResultModel built from the returned transaction. IsSubmitted is
 * true only while the send runs and is reset even when it fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Reports an operation of an event type on a data object or a transaction: the form of the
    /// prepared operation, sent with its files, then the result page.
    /// </summary>
    public class OperationCreatePageViewModel : BaseDataObjectCreateViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Null until LoadForm finishes; ExecuteSubmitCommand replaces only its DataProperties
        /// before sending it.
        /// </summary>
        private OperationModel _preparedOperation;
        private bool _isSubmitted;
        /// <summary>
        /// These three are read in Initialize, and any that was not passed stays null; PrepareAsync
        /// receives the types as they are and the transaction only by Id.
        /// </summary>
        private TransactionTypeModel _transactionType;
        private TransactionEventTypeModel _eventType;
        private TransactionModel _transaction;

        private readonly IAppServicesFacade _appServicesFacade;

        #endregion

        #region --- Public members ---

        public OperationModel PreparedOperation
        {
            get => _preparedOperation;
            set => SetProperty(ref _preparedOperation, value);
        }

        /// <summary>
        /// True while the operation is being sent.
        /// </summary>
        public bool IsSubmitted
        {
            get => _isSubmitted;
            set => SetProperty(ref _isSubmitted, value);
        }

        public DelegateCommand SubmitCommand => CreateCommand(async () => await RunSafe(ExecuteSubmitCommand(), LoadingType.PageBusy));

        #endregion

        #region --- Constructor ---

        public OperationCreatePageViewModel(IAppServicesFacade appServicesFacade, IOperationService operationService, IElementService elementService, IRecordService recordService, Lazy<IMedia> mediaPickerPlugin, IPageDialogService pageDialogService)
            : base(appServicesFacade, operationService, elementService, recordService, mediaPickerPlugin, pageDialogService)
        {
            _appServicesFacade = appServicesFacade;
        }

        #endregion

        #region --- Overrides ---

        public override async void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            parameters.TryGetValue("transactionType", out _transactionType);
            parameters.TryGetValue("eventType", out _eventType);
            parameters.TryGetValue("transaction", out _transaction);
            // The event type's name wins; with no event type the transaction type's name is used,
            // and the title is null when neither was passed.
            Title = _eventType?.Name ?? _transactionType?.Name;

            await RunSafe(LoadForm(), LoadingType.PageBusy);
        }

        #endregion

        #region --- Private helpers ---

        private async Task LoadForm()
        {
            // A null DataObject or transaction sends a null id in its place.
            PreparedOperation = await _operationService.PrepareAsync(_transactionType, _eventType, DataObject?.Id, _transaction?.Id);
            // When the operation has no data object type, the mediator gets null property types.
            SetMediator(new FormMediator(_appServicesFacade, PreparedOperation.DataObjectType?.DataPropertyTypes, PreparedOperation.DataProperties));
        }

        private async Task ExecuteSubmitCommand()
        {
            var invalid = Form.Validate();
            // Nothing is sent and IsSubmitted stays false; the page scrolls to the first invalid
            // field.
            if (invalid.Any())
            {
                EventAggregator.GetEvent<FormScrollEvent>().Publish(invalid.First());
                return;
            }

            IsSubmitted = true;
            try
            {
                PreparedOperation.DataProperties = await Form.GetValuesAsync();
                // The values are written first; the files are gathered after them and passed as
                // the second argument.
                var transaction = await _operationService.SubmitAsync(PreparedOperation, await Form.GetFilesAsync());

                // A transaction with status Completed gives StatusAnim "completed.json" and the
                // resource string named "Completed" as its message.
                var result = new ResultModel
                {
                    StatusAnim = $"{transaction.Status.ToString().ToLowerInvariant()}.json",
                    StatusMessage = AppResources.ResourceManager.GetString(transaction.Status.ToString()),
                    Description = transaction.Title
                };
                // With the "../" prefix, Prism removes this page before pushing ResultPage, so
                // going back does not reach the sent form. DataObject and the transaction type go
                // along so that Complete can reopen the element.
                await NavigationService.NavigateAsync("../ResultPage", ("result", result), ("DataObject", DataObject), ("transactionType", _transactionType));
            }
            finally
            {
                // Cleared in finally, so a failed send or navigation does not leave the page
                // marked as submitting.
                IsSubmitted = false;
            }
        }

        #endregion
    }
}

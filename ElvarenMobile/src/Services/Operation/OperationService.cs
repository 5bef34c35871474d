/*
 * Passes operation calls through RequestManager's ExecuteQueryAsync. Fetching and preparing go
 * straight to the API. A submit also empties the cache entries stored under the live-objects key
 * or group and publishes a TransactionRequestEvent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Services.Operation
{
    /// <summary>
    /// Operations are not cached; a submit clears the cached transactions and asks for the active count anew.
    /// </summary>
    public class OperationService : RequestManager<IOperationApi>, IOperationService
    {
        private readonly IOperationApi _api;

        public OperationService(IAppServicesFacade appServicesFacade, IApiService<IOperationApi> apiService) : base(appServicesFacade, apiService)
        {
            // The API is resolved once, at the default priority, and reused for every call.
            _api = apiService.GetApi();
        }

        public async Task<DataObjectBaseModel> GetByIdAsync(string id)
        {
            return await ExecuteQueryAsync(_api.GetById(id)).ConfigureAwait(false);
        }

        public Task<OperationModel> PrepareAsync(TransactionTypeModel transactionType, TransactionEventTypeModel eventType, string elementId, string transactionId)
        {
            // A null transaction type or event type passes a null id instead of throwing.
            return ExecuteQueryAsync(_api.Prepare(eventType?.Id, transactionType?.Id, elementId, transactionId));
        }

        public async Task<TransactionModel> SubmitAsync(OperationModel operation, IEnumerable<FileModel> files)
        {
            var transaction = await ExecuteQueryAsync(_api.Submit(CreateApiRequest(operation, files))).ConfigureAwait(false);

            // Runs only after a successful submit, because a failed submit throws out of
            // ExecuteQueryAsync before reaching this line.
            await _appServicesFacade.Cache.RemoveAsync(Constants.CacheKeys.LiveObjects).ConfigureAwait(false);
            _appServicesFacade.EventAggregator.GetEvent<TransactionRequestEvent>().Publish();

            return transaction;
        }
    }
}

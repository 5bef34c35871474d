/*
 * Refit declarations of the operation endpoints: fetch one operation, prepare an operation for an
 * event type, and post a filled one.
 */
using System.Threading.Tasks;
using Refit;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Services.Operation
{
    public interface IOperationApi : IBaseApi
    {
        [Get("/operations/{id}")]
        Task<Elvaren.Mobile.Models.ApiResponse<OperationModel>> GetById(string id);

        /// <summary>
        /// The ids are sent in the query, each only when given.
        /// </summary>
        [Get("/operations/prepare")]
        Task<Elvaren.Mobile.Models.ApiResponse<OperationModel>> Prepare(string eventTypeId, string transactionTypeId, string elementId, string transactionId);

        /// <summary>
        /// Sent as multipart form data, so the operation and its files travel together in a single
        /// request.
        /// </summary>
        [Multipart]
        [Post("/operations")]
        Task<Elvaren.Mobile.Models.ApiResponse<TransactionModel>> Submit(ApiRequest<OperationModel> apiRequest);
    }
}

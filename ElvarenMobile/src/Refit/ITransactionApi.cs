/*
 * Refit declarations of the transaction endpoints: one transaction by id and two paged lists, with
 * each answer wrapped in the ApiResponse envelope.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Refit
{
    public interface ITransactionApi : IBaseApi
    {
        [Get("/transactions/{id}")]
        Task<Elvaren.Mobile.Models.ApiResponse<TransactionModel>> GetById(string id, bool includeType, bool isLimited);

        /// <summary>
        /// Returns a plain sequence rather than the PaginatedItemsModel of the overload below.
        /// </summary>
        [Get("/transactions/list")]
        Task<Elvaren.Mobile.Models.ApiResponse<IEnumerable<TransactionModel>>> GetPagedList(int skip, int limit, string transactionTypeId, string elementId, string ownerId);

        /// <summary>
        /// The parameters are flattened into the query; the ids are sent only when given.
        /// </summary>
        [Get("/transactions")]
        Task<Elvaren.Mobile.Models.ApiResponse<PaginatedItemsModel<TransactionModel>>> GetPagedList(OwnerRequestParameters parameters, string transactionTypeId, string elementId);
    }
}

/*
 * Refit declarations for one transaction type by id, and for the transaction types matching the
 * owner request parameters and an element type id, both wrapped in the ApiResponse envelope.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Refit;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Refit
{
    public interface ITransactionTypeApi : IBaseApi
    {
        [Get("/transactiontypes/{id}")]
        Task<Elvaren.Mobile.Models.ApiResponse<TransactionTypeModel>> GetTransactionTypeById(string id, string elementId, bool isLimited);

        [Get("/transactiontypes")]
        Task<Elvaren.Mobile.Models.ApiResponse<IEnumerable<TransactionTypeModel>>> GetTransactionTypes(OwnerRequestParameters requestParameters, string elementTypeId);
    }
}

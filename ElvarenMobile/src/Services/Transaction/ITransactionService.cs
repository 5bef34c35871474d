/*
 * Reads transactions: one by id within an element, a filtered page of them, the one of a type in a
 * given status for an element, and a numeric indicator that pages use as a count.
 */
using System.Threading.Tasks;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.Transaction
{
    public interface ITransactionService
    {
        Task<TransactionModel> GetByIdAsync(string id, string elementId, bool loadRelatedData = default);
        Task<PaginatedItemsModel<TransactionModel>> GetPagedListAsync(TypeFilterParameters parameters, TransactionTypeModel transactionType = null, string elementId = null);
        Task<TransactionModel> GetByStatus(TransactionTypeModel transactionType, TransactionStatus status, string elementId);
        Task<long> GetTransactionIndicators(TransactionsIndicatorRequest request);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Base;

namespace Elvaren.Mobile.Services.Operation
{
    public interface IOperationService
    {
        /// <summary>
        /// The operation (reported event) with its fields, or null when the user may not see it.
        /// </summary>
        Task<DataObjectBaseModel> GetByIdAsync(string id);

        /// <summary>
        /// The operation of the event type to fill in, for the element or, when given, the transaction.
        /// </summary>
        Task<OperationModel> PrepareAsync(TransactionTypeModel transactionType, TransactionEventTypeModel eventType, string elementId, string transactionId);

        /// <summary>
        /// Reports the operation; answers the transaction it started or advanced.
        /// </summary>
        Task<TransactionModel> SubmitAsync(OperationModel operation, IEnumerable<FileModel> files);
    }
}

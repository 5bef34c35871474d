/*
 * Reads transaction types: one by id for an element, or all of them, optionally narrowed by
 * element type or element.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.TransactionType
{
    public interface ITransactionTypeService
    {
        Task<TransactionTypeModel> GetByIdAsync(string id, string elementId);
        Task<IEnumerable<TransactionTypeModel>> GetTransactionTypesAsync(string elementTypeId = null, string elementId = null);
    }
}

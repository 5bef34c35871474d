using System.Threading.Tasks;
using Elvaren.Mobile.Models.Base;

namespace Elvaren.Mobile.Services.Operation
{
    public interface IOperationService
    {
        /// <summary>
        /// The operation (reported event) with its fields, or null when the user may not see it.
        /// </summary>
        Task<DataObjectBaseModel> GetByIdAsync(string id);
    }
}

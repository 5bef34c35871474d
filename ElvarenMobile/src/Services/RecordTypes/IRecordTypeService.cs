/*
 * Contract for reading a single record type by id.
 */
using System.Threading.Tasks;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.RecordTypes
{
    public interface IRecordTypeService
    {
        Task<DataObjectTypeModel> GetByIdAsync(string id);
    }
}

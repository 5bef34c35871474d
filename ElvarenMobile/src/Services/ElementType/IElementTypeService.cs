/*
 * Contract for reading a single element type by id, or all of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.ElementType
{
    public interface IElementTypeService
    {
        Task<ElementTypeModel> GetByIdAsync(string id);
        Task<IEnumerable<ElementTypeModel>> GetAllAsync();
    }
}

/*
 * Contract for reading elements by id, by code, by page or by type filter, and for saving an
 * element together with its files; pages default to skip 0 and limit 20.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;

namespace Elvaren.Mobile.Services.Element
{
    public interface IElementService
    {
        Task<ElementModel> GetByIdAsync(string id, bool full = false);
        Task<ElementModel> GetByCodeAsync(string code);
        Task<IEnumerable<ElementModel>> GetPagedListAsync(int skip = 0, int limit = 20);
        Task<IEnumerable<ElementModel>> GetFilteredElementsAsync(TypeFilterParameters parameters);
        Task<ElementModel> SaveAsync(ElementModel element, IEnumerable<FileModel> files);
    }
}

/*
 * Refit declares the element type endpoints: one type by id, its full form by id, and all types.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Refit;

using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Services.ElementType
{
    public interface IElementTypeApi : IBaseApi
    {
        #region GET

        [Get("/{id}")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementTypeModel>> GetById(string id);

        /// <summary>
        /// This route returns ElementTypeFullModel rather than ElementTypeModel.
        /// </summary>
        [Get("/{id}/full")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementTypeFullModel>> GetByIdFull(string id);

        [Get("/all")]
        Task<Elvaren.Mobile.Models.ApiResponse<IEnumerable<ElementTypeModel>>> GetAll();

        #endregion
    }
}

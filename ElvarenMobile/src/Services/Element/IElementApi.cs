/*
 * Refit declares the element endpoints with routes relative to the client's base address, each
 * response wrapped in ApiResponse. Reads go to GET routes; create and update send an ApiRequest as
 * a multipart body.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Refit;

using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;

namespace Elvaren.Mobile.Services.Element
{
    public interface IElementApi : IBaseApi
    {
        #region GET

        [Get("/{id}")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> GetById(string id);

        [Get("/{id}/full")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> GetByIdFull(string id);

        /// <summary>
        /// The code is not in the route template, so Refit sends it as the query parameter "code".
        /// </summary>
        [Get("/code")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> GetByCode([AliasAs("code")] string code);

        [Get("/open/code")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> GetOpenByCode([AliasAs("code")] string code);

        [Get("/list")]
        Task<Elvaren.Mobile.Models.ApiResponse<IEnumerable<ElementModel>>> GetPagedList(int skip, int limit);

        /// <summary>
        /// elementTypeId fills the route, while Refit flattens the TypeFilterParameters object into
        /// query parameters.
        /// </summary>
        [Get("/{elementTypeId}/typed")]
        Task<Elvaren.Mobile.Models.ApiResponse<PaginatedItemsModel<ElementModel>>> GetFilteredList(TypeFilterParameters typeFilterParameters, string elementTypeId);
        #endregion

        #region CREATE\UPDATE

        /// <summary>
        /// Multipart lets the ApiRequest carry files along with the element data.
        /// </summary>
        [Multipart]
        [Post("/create")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> Create(ApiRequest<ElementModel> apiRequest);

        [Multipart]
        [Patch("/{id}/update")]
        Task<Elvaren.Mobile.Models.ApiResponse<ElementModel>> Update(string id, ApiRequest<ElementModel> apiRequest);

        #endregion
    }
}

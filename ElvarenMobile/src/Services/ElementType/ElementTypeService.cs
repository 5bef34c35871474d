/*
 * Reads element types through an IElementTypeApi client with caching from the base service. Unlike
 * ElementService, each key gets a fixed lifetime: ten hours for a single type and one hour for the
 * full list. MapRecords from DataObjectTypeService runs on cached and fresh results alike, so that
 * mapping is repeated on every call, hit or miss.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.RecordTypes;

namespace Elvaren.Mobile.Services.ElementType
{
    public class ElementTypeService : DataObjectTypeService<IElementTypeApi>, IElementTypeService
    {
        #region -- Private helpers --

        private readonly IElementTypeApi _api;
        public ElementTypeService(IAppServicesFacade appServicesFacade, IApiService<IElementTypeApi> apiService, IRecordTypeService recordTypeService) : base(appServicesFacade, apiService, recordTypeService)
        {
            _api = apiService.GetApi();
        }

        #endregion -- Private helpers --

        #region -- Public methods --

        public async Task<ElementTypeModel> GetByIdAsync(string id)
        {
            // For id "7" the key is "GetByIdAsync_7", kept for ten hours.
            var cacheOptions = new CacheOptions($"{nameof(GetByIdAsync)}_{id}", TimeSpan.FromHours(10));
            if(TryGetFromCache(cacheOptions, out ElementTypeModel data))
            {
                await MapRecords(data);
                return data;
            }

            var elementType = await ExecuteQueryAsync(_api.GetById(id), cacheOptions).ConfigureAwait(false);
            // A null response skips mapping and is returned as null, unlike GetAllAsync which
            // never returns null.
            if (elementType is not null)
            {
                await MapRecords(elementType);
            }
            return elementType;
        }

        public async Task<IEnumerable<ElementTypeModel>> GetAllAsync()
        {
            var cacheOptions = new CacheOptions(nameof(GetAllAsync), TimeSpan.FromHours(1));
            if (TryGetFromCache(cacheOptions, out IEnumerable<ElementTypeModel> data))
            {
                await MapRecords(data);
                return data;
            }

            var elementTypes = await ExecuteQueryAsync(_api.GetAll(), cacheOptions).ConfigureAwait(false);
            if (elementTypes is not null)
            {
                await MapRecords(elementTypes);
            }

            // A null list becomes an empty sequence.
            return elementTypes ?? Enumerable.Empty<ElementTypeModel>();
        }

        #endregion -- Public methods --
    }
}

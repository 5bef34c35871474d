/*
 * Reads record types through the element type API and checks the cache before each request.
 */
using System;
using System.Threading.Tasks;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.ElementType;

namespace Elvaren.Mobile.Services.RecordTypes
{
    /// <summary>
    /// Record types are object types served at the one base address, as element types are.
    /// </summary>
    public class RecordTypeService : RequestManager<IElementTypeApi>, IRecordTypeService
    {
        private readonly IElementTypeApi _api;

        public RecordTypeService(IAppServicesFacade appServicesFacade, IApiService<IElementTypeApi> apiService) : base(appServicesFacade, apiService)
        {
            _api = apiService.GetApi();
        }

        public async Task<DataObjectTypeModel> GetByIdAsync(string id)
        {
            // The key is ungrouped, for example id "abc" gives "RecordTypeService_abc", so only
            // RemoveAll with settings included or a removal of that exact key clears it early. The
            // entry lives ten hours.
            var cacheOptions = new CacheOptions($"{nameof(RecordTypeService)}_{id}", TimeSpan.FromHours(10));
            if (TryGetFromCache(cacheOptions, out ElementTypeModel data))
            {
                return data;
            }

            // A miss or an expired entry falls through to the API, and a non-null result is cached
            // under the same options.
            return await ExecuteQueryAsync(_api.GetById(id), cacheOptions).ConfigureAwait(false);
        }
    }
}

/*
 * Fetches and saves elements through an IElementApi client, with reads going through the
 * RequestManager base cache. Each read builds CacheOptions from a key that joins the method name
 * with its arguments, plus Constants.CacheKeys.LiveObjects. It returns a hit from TryGetFromCache
 * if there is one, and otherwise passes the request and the same options to ExecuteQueryAsync.
 * SaveAsync removes the LiveObjects cache entry, then creates or updates depending on whether the
 * element has an id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Services.Element
{
    public class ElementService : RequestManager<IElementApi>, IElementService
    {
        #region -- Private helpers --

        private readonly IElementApi _api;
        public ElementService(IAppServicesFacade appServicesFacade, IApiService<IElementApi> apiService) : base(appServicesFacade, apiService)
        {
            // The client is taken once at the default UserInitiated priority and used for every
            // call this service makes.
            _api = apiService.GetApi();
        }

        #endregion -- Private helpers --

        #region -- Public methods --

        public async Task<ElementModel> GetByIdAsync(string id, bool full = false)
        {
            // For id "42" and full true the key is "GetByIdAsync_42_True", so full and short
            // results are cached apart.
            var cacheOptions = GetCacheOptions(string.Join("_", nameof(GetByIdAsync), id, full));
            if (TryGetFromCache(cacheOptions, out ElementModel data))
            {
                return data;
            }

            return await ExecuteQueryAsync(full ? _api.GetByIdFull(id) : _api.GetById(id), cacheOptions).ConfigureAwait(false);
        }

        public async Task<ElementModel> GetByCodeAsync(string code)
        {
            var cacheOptions = GetCacheOptions($"{nameof(GetByCodeAsync)}_{code}");
            if (TryGetFromCache(cacheOptions, out ElementModel data))
            {
                return data;
            }

            // Anonymous users go to the open endpoint only when the setting allows it; both
            // branches share one cache key, so a result cached by either branch answers the other.
            if (_appServicesFacade.SettingsService.GetValue<bool>(StorageKeys.AllowAnonymousRequests) && !Helpers.ApplicationHelper.IsAuthenticated())
            {
                return await ExecuteQueryAsync(_api.GetOpenByCode(code), cacheOptions).ConfigureAwait(false);
            }

            return await ExecuteQueryAsync(_api.GetByCode(code), cacheOptions).ConfigureAwait(false);

        }

        public async Task<IEnumerable<ElementModel>> GetPagedListAsync(int skip = 0, int limit = 20)
        {
            var cacheOptions = GetCacheOptions(string.Join("_", nameof(GetPagedListAsync), skip, limit));
            // An empty cached list counts as a miss, so the page is requested again.
            if (TryGetFromCache(cacheOptions, out IEnumerable<ElementModel> data) && data.HasAny())
            {
                return data;
            }

            // A null result becomes an empty sequence, so callers never receive null.
            return await ExecuteQueryAsync(_api.GetPagedList(skip, limit), cacheOptions).ConfigureAwait(false) ?? Enumerable.Empty<ElementModel>();
        }

        public async Task<IEnumerable<ElementModel>> GetFilteredElementsAsync(TypeFilterParameters parameters)
        {
            // The key embeds the parameters' string form, but no cache lookup happens first, so
            // this request is always sent.
            var cacheOptions = GetCacheOptions($"{nameof(GetFilteredElementsAsync)}_{parameters}");
            var elements = await ExecuteQueryAsync(_api.GetFilteredList(parameters, parameters.TypeId), cacheOptions).ConfigureAwait(false);
            // Only the Items of the paginated result are returned; a null response or null Items
            // gives an empty sequence.
            return elements?.Items ?? Enumerable.Empty<ElementModel>();
        }

        public async Task<ElementModel> SaveAsync(ElementModel element, IEnumerable<FileModel> files)
        {
            // The LiveObjects entry is removed before the request, so it is gone even if the save
            // then fails.
            await _appServicesFacade.Cache.RemoveAsync(Constants.CacheKeys.LiveObjects);

            // This clears DataObjectType on the caller's own instance as well as in the request
            // sent.
            element.DataObjectType = null;
            ApiRequest<ElementModel> apiRequest = CreateApiRequest(element, files);
            // A null id means a new element and goes to POST create; otherwise it goes to PATCH
            // update, in both cases with no cache options.
            if (element.Id is null)
            {
                return await ExecuteQueryAsync(_api.Create(apiRequest)).ConfigureAwait(false);
            }

            return await ExecuteQueryAsync(_api.Update(element.Id, apiRequest)).ConfigureAwait(false);
        }

        #endregion -- Public methods --

        #region -- Private helpers --

        private CacheOptions GetCacheOptions(string keyPart) => new(keyPart, Constants.CacheKeys.LiveObjects);

        #endregion -- Private helpers --
    }
}

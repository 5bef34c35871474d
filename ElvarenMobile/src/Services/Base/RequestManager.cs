/*
 * Lets services run a Refit call through ExecuteQueryAsync, which awaits the call, unwraps the
 * data, optionally caches it, and converts Refit failures into ApiRequestException.
 * BaseTransactionService builds on it with a check for whether requests must be limited because no
 * one is signed in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusillade;
using Newtonsoft.Json;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Exceptions;

namespace Elvaren.Mobile.Services.Base
{
    /// <summary>
    /// Runs API calls for a service: unwraps the envelope, caches the data and turns HTTP errors
    /// into ApiRequestException.
    /// </summary>
    public class RequestManager<TApi> : BaseService
    {
        private readonly IApiService<TApi> _apiService;

        public RequestManager(IAppServicesFacade appServicesFacade, IApiService<TApi> apiService) : base(appServicesFacade)
        {
            _apiService = apiService;
        }

        protected TApi GetApi(Priority priority = Priority.UserInitiated) => _apiService.GetApi(priority);

        protected bool TryGetFromCache<T>(CacheOptions options, out T data) => _appServicesFacade.Cache.TryGet(options, out data);

        /// <summary>
        /// The caller passes a task that has already started, and only the await happens here, so a
        /// failed call surfaces at this point and is converted.
        /// </summary>
        protected async Task<T> ExecuteQueryAsync<T>(Task<ApiResponse<T>> query, CacheOptions options = null)
        {
            ApiResponse<T> response;
            try
            {
                response = await query.ConfigureAwait(false);
            }
            catch (global::Refit.ApiException e)
            {
                throw ToApiRequestException(e);
            }

            // A null envelope or null data yields default and is not cached, so nothing empty is
            // later served from the cache.
            var data = response == null ? default : response.Data;
            if (options != null && data != null)
            {
                _appServicesFacade.Cache.Add(options, data);
            }

            return data;
        }

        /// <summary>
        /// A null file list becomes an empty list, so the request always carries a Files
        /// collection.
        /// </summary>
        protected ApiRequest<T> CreateApiRequest<T>(T data, IEnumerable<FileModel> files)
        {
            return new ApiRequest<T>
            {
                Data = data,
                Files = files?.ToList() ?? new List<FileModel>()
            };
        }

        private static ApiRequestException ToApiRequestException(global::Refit.ApiException e)
        {
            IEnumerable<string> errors = null;
            try
            {
                // The error body is read as an ApiResponse envelope. An empty or non-JSON body
                // leaves errors null, and the message falls back to the HTTP reason phrase below.
                errors = JsonConvert.DeserializeObject<ApiResponse<object>>(e.Content ?? string.Empty)?.Errors;
            }
            catch (JsonException)
            {
            }

            errors = errors?.ToList() ?? new List<string>();
            // The first server error becomes the message, for example errors ["Code unknown",
            // "Expired"] give "Code unknown". All errors stay attached, and StatusCode keeps the
            // numeric HTTP status.
            return new ApiRequestException(errors.FirstOrDefault() ?? e.ReasonPhrase, e, errors)
            {
                StatusCode = (int)e.StatusCode
            };
        }
    }

    public class BaseTransactionService<TApi> : RequestManager<TApi>
    {
        public BaseTransactionService(IAppServicesFacade appServicesFacade, IApiService<TApi> apiService) : base(appServicesFacade, apiService)
        {
        }

        /// <summary>
        /// Without a session the server answers only limited requests (tenants allowing anonymous
        /// access), scoped to the element when one is given.
        /// </summary>
        protected bool IsLimited(string elementId) => !Helpers.ApplicationHelper.IsAuthenticated();
    }
}

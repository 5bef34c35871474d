/*
 * Reads transaction types with the same cache-first pattern as the transaction service and stores
 * results in the TransactionType cache group for ten hours. Each key includes the limited flag
 * derived from elementId, so limited and unlimited views are cached apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fusillade;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Refit;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Base.Interfaces;

namespace Elvaren.Mobile.Services.TransactionType
{
    public class TransactionTypeService : BaseTransactionService<ITransactionTypeApi>, ITransactionTypeService
    {
        /// <summary>
        /// Taken once at construction and used by both queries.
        /// </summary>
        private readonly ITransactionTypeApi _api;

        public TransactionTypeService(IAppServicesFacade appServicesFacade, IApiService<ITransactionTypeApi> apiService)
            : base(appServicesFacade, apiService)
        {
            _api = apiService.GetApi();
        }

        public async Task<TransactionTypeModel> GetByIdAsync(string id, string elementId)
        {
            var isLimited = IsLimited(elementId);
            // Id, elementId and the limited flag all feed the key, so the same id read for two
            // elements gives two entries.
            var cacheOptions = GetCacheOptions($"{nameof(GetByIdAsync)}_{id}_{elementId}_isLimited_{isLimited}", TimeSpan.FromHours(10));

            if (TryGetFromCache(cacheOptions, out TransactionTypeModel transactionType))
            {
                return transactionType;
            }

            return await ExecuteQueryAsync(_api.GetTransactionTypeById(id, elementId, isLimited), cacheOptions)
                .ConfigureAwait(false);
        }

        public async Task<IEnumerable<TransactionTypeModel>> GetTransactionTypesAsync(
            string elementTypeId = null, string elementId = null)
        {
            var isLimited = IsLimited(elementId);
            var cacheOptions = GetCacheOptions($"{nameof(GetTransactionTypesAsync)}_{elementTypeId}_isLimited_{isLimited}_elementId_{elementId}", TimeSpan.FromHours(10));

            // An empty cached list counts as a miss, so a stored empty result is fetched again
            // instead of being returned.
            if (TryGetFromCache(cacheOptions, out IEnumerable<TransactionTypeModel> types) && types.HasAny())
            {
                return types;
            }

            // Only isLimited reaches the server here. elementId affects only the key and is not
            // sent.
            var requestParameters = new OwnerRequestParameters { IsLimited = isLimited };

            var transactionTypes = await ExecuteQueryAsync(
                    _api.GetTransactionTypes(requestParameters, elementTypeId), cacheOptions)
                .ConfigureAwait(false);

            // A null API result becomes an empty sequence, so callers never receive null.
            return transactionTypes ?? Enumerable.Empty<TransactionTypeModel>();
        }

        /// <summary>
        /// Callers that omit expiresIn pass null, which leaves the expiry to CacheOptions.
        /// </summary>
        private CacheOptions GetCacheOptions(string key, TimeSpan? expiresIn = default)
        {
            return new CacheOptions(key, Constants.CacheKeys.TransactionType, expiresIn);
        }
    }
}

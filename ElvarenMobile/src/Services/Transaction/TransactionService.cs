/*
 * Serves transaction reads for the mobile client with a cache-first pattern. Each query builds a
 * key from its inputs and returns the cached value when TryGetFromCache finds one. Otherwise it
 * runs the API call through ExecuteQueryAsync with the same cache options. GetByStatus and the
 * active-transaction broadcast both go through GetPagedListAsync, so they share its cache entries
 * and its type stamping. The constructor subscribes to TransactionRequestEvent, and each request
 * is answered with a TransactionResponseEvent carrying the number of started transactions owned by
 * the stored user.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Fusillade;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Refit;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Base.Interfaces;
using Elvaren.Mobile.Services.Settings;
using Xamarin.Forms.Internals;

namespace Elvaren.Mobile.Services.Transaction
{
    public class TransactionService : BaseTransactionService<ITransactionApi>, ITransactionService
    {
        /// <summary>
        /// Resolved once in the constructor and used only by GetByIdAsync. The paged queries call
        /// GetApi() on each request instead, and the indicator query asks for background priority.
        /// </summary>
        private readonly ITransactionApi _api;

        public TransactionService(IAppServicesFacade appServicesFacade, IApiService<ITransactionApi> apiService)
            : base(appServicesFacade, apiService)
        {
            _api = apiService.GetApi();

            // The handler runs for every TransactionRequestEvent published while this subscription
            // exists.
            _appServicesFacade.EventAggregator.GetEvent<TransactionRequestEvent>().Subscribe(async () =>
            {
                await BroadcastActiveTransactions().ConfigureAwait(false);
            });
        }

        public async Task<TransactionModel> GetByIdAsync(string id, string elementId, bool includeType = default)
        {
            var isLimited = IsLimited(elementId);
            // The key holds every input that changes the server answer, including the limited flag
            // derived from elementId. Reading the same id with and without includeType therefore
            // gives two separate entries.
            var cacheOptions = GetCacheOptions($"{nameof(GetByIdAsync)}_{id}_{includeType}_{isLimited}_{elementId}");

            if (TryGetFromCache(cacheOptions, out TransactionModel transaction))
            {
                return transaction;
            }

            return await ExecuteQueryAsync(_api.GetById(id, includeType, isLimited), cacheOptions).ConfigureAwait(false);
        }

        public async Task<PaginatedItemsModel<TransactionModel>> GetPagedListAsync(
            TypeFilterParameters parameters,
            TransactionTypeModel transactionType = null,
            string elementId = null)
        {
            // The key relies on the string form of parameters, and its type part comes only from
            // transactionType. The request below falls back to parameters.TypeId when no type
            // model is given.
            var cacheOptions = GetCacheOptions($"{nameof(GetPagedListAsync)}_{parameters}_{elementId}_{transactionType?.Id}");

            if (TryGetFromCache(cacheOptions, out PaginatedItemsModel<TransactionModel> paginatedTransactions))
            {
                // The caller's own type instance is set on each item, whether the page came from
                // the cache or from the API.
                ResolveTransactionType(transactionType, paginatedTransactions);
                return paginatedTransactions;
            }

            string transactionTypeId = transactionType?.Id ?? parameters.TypeId;

            // A null API result becomes an empty page, so this path never returns null.
            var paginatedTransactionsModel =
                await ExecuteQueryAsync(GetApi()
                    .GetPagedList(parameters, transactionTypeId, elementId), cacheOptions)
                    .ConfigureAwait(false) ?? new PaginatedItemsModel<TransactionModel>();

            ResolveTransactionType(transactionType, paginatedTransactionsModel);

            return paginatedTransactionsModel;
        }

        public async Task<TransactionModel> GetByStatus(TransactionTypeModel transactionType, TransactionStatus status, string elementId)
        {
            // Limit 1 with a Status filter asks for a single matching transaction, and which one
            // comes first depends on the order the API returns.
            var parameters = new TypeFilterParameters
            {
                Limit = 1,
                Filters = new[]
                {
                    new DataFilter
                    {
                        Column = "Status",
                        Value = status
                    }
                }
            };

            var paginatedTransactions = await GetPagedListAsync(parameters, transactionType, elementId).ConfigureAwait(false);

            // Returns null when nothing matches or the page carries no items.
            return paginatedTransactions?.Items?.FirstOrDefault();
        }

        private void ResolveTransactionType(TransactionTypeModel transactionType, PaginatedItemsModel<TransactionModel> paginatedTransactions)
        {
            // Without a type model, items keep whatever TransactionType the API or cache supplied.
            if (transactionType == null)
            {
                return;
            }

            // Every item gets the same instance by reference.
            paginatedTransactions.Items.ForEach(transaction => transaction.TransactionType = transactionType);
        }

        private async Task BroadcastActiveTransactions()
        {
            // Unauthenticated sessions publish nothing, so listeners get no response rather than a
            // zero.
            if (!ApplicationHelper.IsAuthenticated())
            {
                return;
            }

            try
            {
                var ownerId = await _appServicesFacade.SettingsService.GetSecureValueAsync(StorageKeys.UserId).ConfigureAwait(false);

                // Limit 1 keeps the page small, since only its FilteredCount is read below.
                var general = new TypeFilterParameters
                {
                    Limit = 1,
                    SkipCount = false,
                    Filters = new[]
                    {
                        new DataFilter
                        {
                            Column = "Status",
                            Value = TransactionStatus.Started
                        }
                    },
                    OwnerId = ownerId
                };

                var paginatedTransactions = await GetPagedListAsync(general).ConfigureAwait(false);
                // A null page or a null or zero count publishes 0. Otherwise the long count is
                // converted to int, so a FilteredCount of 4 publishes 4.
                int actives = paginatedTransactions?.FilteredCount > 0 ? Convert.ToInt32(paginatedTransactions.FilteredCount) : 0;

                _appServicesFacade.EventAggregator.GetEvent<TransactionResponseEvent>()
                    .Publish(actives);
            }
            catch (Exception e)
            {
                // Errors are reported but not rethrown, and no response is published for a failed
                // attempt.
                await AppCenterHelper.TrackErrorAsync(e, _appServicesFacade.SettingsService);
            }
        }

        public async Task<long> GetTransactionIndicators(TransactionsIndicatorRequest request)
        {
            if (request is null)
            {
                // A null request counts as no active transactions.
                return 0;
            }

            var parameters = new TypeFilterParameters
            {
                Limit = 1,
                SkipCount = false,
                Filters = new[]
                {
                    new DataFilter
                    {
                        Column = "Status",
                        Value = TransactionStatus.Started
                    }
                }
            };

            // Owner filtering applies only when the request asks for it; otherwise OwnerId stays
            // null.
            parameters.OwnerId = request.RestrictForUser
                ? await _appServicesFacade.SettingsService.GetSecureValueAsync(StorageKeys.UserId)
                : null;

            // The key is only request.ToString(), while the parameters above are derived from the
            // request, so two requests with the same string share one cached count.
            var cacheOptions = GetCacheOptions(request.ToString());

            // Fusillade's background priority lets this count query wait behind user-initiated
            // requests.
            var transactions = TryGetFromCache(cacheOptions, out PaginatedItemsModel<TransactionModel> cachedTransactions)
                ? cachedTransactions
                : await ExecuteQueryAsync(GetApi(Priority.Background).GetPagedList(parameters, request.TransactionTypeId, request.ElementId), cacheOptions).ConfigureAwait(false);

            return transactions?.FilteredCount ?? 0;
        }

        private CacheOptions GetCacheOptions(string keyPart)
        {
            // All transaction entries go into the LiveObjects group with the default expiry
            // argument, unlike the transaction-type service, which sets ten hours.
            return new CacheOptions(keyPart, Constants.CacheKeys.LiveObjects, default);
        }
    }
}

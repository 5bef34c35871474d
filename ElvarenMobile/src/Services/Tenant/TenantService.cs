/*
 * Loads the tenant for the stored tenant key. It reads a one-day cache first and otherwise calls
 * the authenticated or the open endpoint, depending on sign-in state. It then picks a default site
 * if none is stored and saves the anonymous-requests flag. When resources are requested,
 * LoadResources applies the tenant's colours and flow settings at most about once a minute.
 */
using Fusillade;
using Elvaren.Mobile.Services.Base;
using Refit;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Threading.Tasks;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Services.Tenant
{
    public class TenantService : RequestManager<ITenantApi>, ITenantService
    {
        private readonly ITenantApi _api;

        public TenantService(IAppServicesFacade appServicesFacade, IApiService<ITenantApi> apiService) : base(
            appServicesFacade, apiService)
        {
            // The API client is fetched once, at user-initiated priority, and reused for every
            // call.
            _api = apiService.GetApi(Priority.UserInitiated);
        }

        public async Task<TenantModel> GetTenantAsync(bool includeResources = false)
        {
            var tenantKey = _appServicesFacade.SettingsService.GetTenantKey();

            string includeConfig = null;

            if (includeResources)
            {
                // Asks the server for both the global and the client resource sets that
                // LoadResources reads.
                includeConfig = "global,client";
            }

            // The key includes the tenant key and the configuration asked for, so switching tenants
            // never reads another tenant's entry and a tenant without resources never stands in
            // for one with them. Entries last one day.
            var options = new CacheOptions($"{nameof(GetTenantAsync)}_{tenantKey}_{includeConfig}", TimeSpan.FromDays(1));

            TenantModel tenant = null;

            if (TryGetFromCache(options, out TenantModel cached))
            {
                tenant = cached;

                if (includeResources)
                {
                    await LoadResources(tenant);
                }
            }

            if (tenant == null)
            {
                // Signed-in users call the tenants route; everyone else calls the open tenants
                // route with the same key and configuration.
                var getTenantTask =
                    ApplicationHelper.IsAuthenticated()
                        ? _api.GetTenantByKey(tenantKey, includeConfig)
                        : _api.GetOpenTenantByKey(tenantKey, includeConfig);

                tenant = await ExecuteQueryAsync<TenantModel>(getTenantTask, options).ConfigureAwait(false);
            }

            var site = _appServicesFacade.SettingsService.GetValue<string>(StorageKeys.Site);
            // A site is chosen only when none is stored. The first listed site's key is saved, or
            // null if the tenant lists no sites.
            if (string.IsNullOrEmpty(site))
            {
                site = tenant.Sites?.FirstOrDefault()?.Key;
                _appServicesFacade.SettingsService.SetValue(StorageKeys.Site, site);
            }

            // Saved on every call, whether the tenant came from the cache or from the server.
            _appServicesFacade.SettingsService.SetValue(StorageKeys.AllowAnonymousRequests,
                tenant.AllowAnonymousRequests);

            if (includeResources)
            {
                await LoadResources(tenant);
            }

            return tenant;
        }

        private async Task LoadResources(TenantModel tenant)
        {
            // Skips resources for users who are not signed in, unless the tenant allows anonymous
            // requests.
            if (!ApplicationHelper.IsAuthenticated() && !tenant.AllowAnonymousRequests)
            {
                return;
            }

            try
            {
                if (tenant.HasActiveTransactionsButton)
                {
                    _appServicesFacade.EventAggregator.GetEvent<TransactionRequestEvent>().Publish();
                }

                var lastRefreshedAt = _appServicesFacade.SettingsService.GetValue<DateTime>(StorageKeys.LastRefreshedAt);
                // Reapplies settings at most once a minute. With a last refresh at 10:00:30 and
                // the time now 10:01:00, the cutoff is 10:00:00, so the block is skipped.
                if (lastRefreshedAt <= DateTime.Now.AddMinutes(-1))
                {
                    var globalResources = tenant.ResourceConfiguration.GlobalResources;
                    var clientResources = tenant.ResourceConfiguration.ClientResources;

                    // Each colour falls back to the app's current one when global resources are
                    // missing or leave it unset.
                    var primaryColor = globalResources?.PrimaryColor ?? AppResourceHelper.PrimaryColor.ToHex();
                    var secondaryColor = globalResources?.SecondaryColor ?? AppResourceHelper.SecondaryColor.ToHex();
                    var accentColor = globalResources?.AccentColor ?? AppResourceHelper.AccentColor.ToHex();

                    AppResourceHelper.SetPrimaryColor(primaryColor);
                    AppResourceHelper.SetSecondaryColor(secondaryColor);
                    AppResourceHelper.SetAccentColor(accentColor);

                    _appServicesFacade.SettingsService.SetValue(StorageKeys.UseShortIssueManagementFlow,
                        tenant.IsShortFlowEnabled);
                    _appServicesFacade.SettingsService.HideManualCodeEntry(tenant.IsManualCodeEntryHidden);
                    // Stamped last, so a failure earlier in the block keeps the old time and the
                    // next call tries again.
                    _appServicesFacade.SettingsService.SetValue(StorageKeys.LastRefreshedAt, DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and swallowed, so the tenant is still returned to the
                // caller.
                await AppCenterHelper.TrackErrorAsync(ex, _appServicesFacade.SettingsService);
            }
        }
    }
}

/*
 * Reports exceptions to App Center Crashes and named events to App Center Analytics. Each report
 * carries a string property map that CreateProperties builds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Helpers
{
    /// <summary>
    /// Sends errors and events to App Center; with the settings service the user, tenant and site
    /// go along.
    /// </summary>
    public static class AppCenterHelper
    {
        public static async Task TrackErrorAsync(Exception exception, ISettingsService settings = null, IDictionary<string, string> properties = null, params (string Key, string Value)[] values)
        {
            // A null exception sends nothing, so callers can pass a caught value without checking
            // it.
            if (exception == null)
            {
                return;
            }

            Crashes.TrackError(exception, await CreateProperties(settings, properties, values));
        }

        public static async Task TrackEventAsync(string name, ISettingsService settings = null)
        {
            Analytics.TrackEvent(name, await CreateProperties(settings, null));
        }

        private static async Task<IDictionary<string, string>> CreateProperties(ISettingsService settings, IDictionary<string, string> properties, params (string Key, string Value)[] values)
        {
            // Copies the caller's dictionary so that the keys added below never change it.
            var result = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);

            // These three keys overwrite same-named entries from properties. The user id is read
            // from secure storage, hence the await.
            if (settings != null)
            {
                result["User"] = await settings.GetSecureValueAsync(StorageKeys.UserId);
                result["Tenant"] = settings.GetTenantKey();
                result["Site"] = settings.GetValue<string>(StorageKeys.Site);
            }

            // Pairs are applied last, so they win over both sources: properties {"Site": "a"} with
            // a settings service and ("Site", "b") ends with Site = "b".
            foreach (var (key, value) in values)
            {
                result[key] = value;
            }

            return result;
        }
    }
}

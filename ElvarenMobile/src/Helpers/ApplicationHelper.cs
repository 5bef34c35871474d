using System;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Helpers
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// Signed in, and the access token has not expired yet.
        /// </summary>
        public static bool IsAuthenticated()
        {
            var settings = new SettingsService();

            return settings.GetValue<bool>(StorageKeys.IsLoggedOn)
                && settings.GetValue<DateTimeOffset>(StorageKeys.AccessTokenExpiresAt) > DateTimeOffset.Now;
        }
    }
}

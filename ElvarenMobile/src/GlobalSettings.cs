using System;
using System.Globalization;
using System.Reflection;

namespace Elvaren.Mobile
{
    /// <summary>
    /// App settings. Each property has a default that the environment variable
    /// ELVAREN_&lt;PROPERTYNAME&gt; overrides, e.g. ELVAREN_MAINPAGE=Ess2MainPage.
    /// </summary>
    public class GlobalSettings
    {
        public static GlobalSettings Instance { get; } = new GlobalSettings();

        public GlobalSettings()
        {
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var value = Environment.GetEnvironmentVariable($"ELVAREN_{property.Name.ToUpperInvariant()}");
                if (!string.IsNullOrEmpty(value))
                {
                    property.SetValue(this, Convert.ChangeType(value, property.PropertyType, CultureInfo.InvariantCulture));
                }
            }
        }

        #region Endpoints

        public string ServicesEndpoint { get; set; } = "http://127.0.0.1:5080/api";

        public string AuthorityEndpoint { get; set; } = "http://127.0.0.1:5080/identity";

        public string ContactGDPR { get; set; } = "http://127.0.0.1:5080/privacy";

        /// <summary>
        /// RSS feed of the news page.
        /// </summary>
        public string NewsFeedEndpoint { get; set; } = "http://127.0.0.1:5080/feed";

        #endregion

        #region Sign-in

        public string ClientId { get; set; } = "elvaren.mobile";

        public string ClientSecret { get; set; } = "elvaren-secret";

        public string Scope { get; set; } = "openid profile email elvaren_api offline_access";

        public string Callback { get; set; } = "elvaren://callback";

        public bool SkipLoginFlow { get; set; }

        public bool ShouldResetConfig { get; set; } = true;

        /// <summary>
        /// Tenant used before sign-in; afterwards the tenant of the signed-in user applies.
        /// </summary>
        public string TenantKey { get; set; } = "demo";

        #endregion

        /// <summary>
        /// The customer variant's main page: MainPage, Ess2MainPage or BrameMexMainPage.
        /// </summary>
        public string MainPage { get; set; } = "MainPage";
    }
}

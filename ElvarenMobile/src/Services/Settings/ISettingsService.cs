using System.Threading.Tasks;

namespace Elvaren.Mobile.Services.Settings
{
    public interface ISettingsService
    {
        T GetValue<T>(string key);

        /// <summary>
        /// A null value removes the setting.
        /// </summary>
        void SetValue(string key, object value);

        Task<string> GetSecureValueAsync(string key);

        Task SetSecureValueAsync(string key, string value);

        /// <summary>
        /// The signed-in user's tenant, else the one configured for the app.
        /// </summary>
        string GetTenantKey();

        void HideManualCodeEntry(bool hide);

        bool IsManualCodeEntryHidden();

        bool IsGpsAvailable();

        void OpenSettings();
    }
}

/*
 * Keeps app settings in Xamarin.Essentials preferences and secrets in secure storage. GetValue and
 * SetValue map each supported type to a typed preference, store any other value as invariant text,
 * and round-trip DateTimeOffset as a string. The tenant key, manual-code-entry flag, GPS check and
 * settings page build on these and on other Essentials calls.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Services.Settings
{
    /// <summary>
    /// Values are kept in the device preferences, secrets in secure storage under the bare key.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        public T GetValue<T>(string key)
        {
            var type = typeof(T);
            object value;

            // Each branch reads with a typed default, so a missing key gives false, 0, 0.0 or
            // DateTime.MinValue.
            if (type == typeof(bool))
            {
                value = Preferences.Get(key, false);
            }
            else if (type == typeof(int))
            {
                value = Preferences.Get(key, 0);
            }
            else if (type == typeof(double))
            {
                value = Preferences.Get(key, 0D);
            }
            else if (type == typeof(DateTime))
            {
                value = Preferences.Get(key, DateTime.MinValue);
            }
            else if (type == typeof(DateTimeOffset))
            {
                // Stored as text, since preferences hold no offsets.
                value = DateTimeOffset.TryParse(Preferences.Get(key, null), CultureInfo.InvariantCulture, DateTimeStyles.None, out var offset)
                    ? offset
                    : DateTimeOffset.MinValue;
            }
            else
            {
                // Any other T is read as the stored string, and a missing key gives null.
                value = Preferences.Get(key, null);
            }

            return (T)value;
        }

        public void SetValue(string key, object value)
        {
            switch (value)
            {
                case null:
                    Preferences.Remove(key);
                    break;
                case bool boolValue:
                    Preferences.Set(key, boolValue);
                    break;
                case int intValue:
                    Preferences.Set(key, intValue);
                    break;
                case double doubleValue:
                    Preferences.Set(key, doubleValue);
                    break;
                case DateTime dateValue:
                    Preferences.Set(key, dateValue);
                    break;
                case DateTimeOffset offsetValue:
                    // The round-trip "o" format keeps the offset, so a value saved here parses
                    // back in GetValue to the same instant and offset.
                    Preferences.Set(key, offsetValue.ToString("o", CultureInfo.InvariantCulture));
                    break;
                default:
                    // Other types are stored as invariant text, for example the long 42 is stored
                    // as "42".
                    Preferences.Set(key, Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
            }
        }

        public Task<string> GetSecureValueAsync(string key) => SecureStorage.GetAsync(key);

        public Task SetSecureValueAsync(string key, string value)
        {
            // A null value removes the secret instead of storing it.
            if (value == null)
            {
                SecureStorage.Remove(key);
                return Task.CompletedTask;
            }

            return SecureStorage.SetAsync(key, value);
        }

        public string GetTenantKey()
        {
            var tenant = GetValue<string>(StorageKeys.Tenant);
            // An empty or missing stored tenant falls back to the tenant key configured in
            // GlobalSettings.
            return string.IsNullOrEmpty(tenant) ? GlobalSettings.Instance.TenantKey : tenant;
        }

        public void HideManualCodeEntry(bool hide) => SetValue(StorageKeys.IsManualCodeEntryHidden, hide);

        public bool IsManualCodeEntryHidden() => GetValue<bool>(StorageKeys.IsManualCodeEntryHidden);

        public bool IsGpsAvailable()
        {
            try
            {
                // Blocks on the last known location. Any exception, and a device with no known
                // location yet, both count as no GPS.
                return Geolocation.GetLastKnownLocationAsync().GetAwaiter().GetResult() != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void OpenSettings() => AppInfo.ShowSettingsUI();
    }
}

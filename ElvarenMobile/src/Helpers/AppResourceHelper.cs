/*
 * Reads named colours and styles from the running application's resource dictionary and replaces
 * three of the colours from hex text. The getters look the value up on every access, so they see
 * later replacements.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elvaren.Mobile.Helpers
{
    /// <summary>
    /// Colours and styles of the application resources; the tenant's colours replace the
    /// variant's at run time.
    /// </summary>
    public static class AppResourceHelper
    {
        public static Color PrimaryColor => GetColor(nameof(PrimaryColor));
        public static Color SecondaryColor => GetColor(nameof(SecondaryColor));
        public static Color AccentColor => GetColor(nameof(AccentColor));
        public static Color InfoColor => GetColor(nameof(InfoColor));
        public static Color WarningColor => GetColor(nameof(WarningColor));
        public static Color ErrorColor => GetColor(nameof(ErrorColor));
        public static Color SuccessColor => GetColor(nameof(SuccessColor));
        public static Color DefaultBorderColor => GetColor(nameof(DefaultBorderColor));

        public static Style PrimaryButtonStyle => GetStyle(nameof(PrimaryButtonStyle));
        public static Style SecondaryButtonStyle => GetStyle(nameof(SecondaryButtonStyle));

        public static void SetPrimaryColor(string hex) => SetColor(nameof(PrimaryColor), hex);

        public static void SetSecondaryColor(string hex) => SetColor(nameof(SecondaryColor), hex);

        public static void SetAccentColor(string hex) => SetColor(nameof(AccentColor), hex);

        /// <summary>
        /// Returns null when no application is running, the key is missing or the resource under it
        /// is not a Style.
        /// </summary>
        public static Style GetStyle(string key)
        {
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var style) ? style as Style : null;
        }

        private static Color GetColor(string key)
        {
            // Falls back to Color.Default instead of throwing when there is no application, no
            // such key, or a non-Color value under the key.
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out var color) && color is Color value
                ? value
                : Color.Default;
        }

        private static void SetColor(string key, string hex)
        {
            // The hex text is parsed on the calling thread, but the dictionary write is queued to
            // the main thread. Called from another thread, a getter read right afterwards may
            // still return the old colour.
            var color = Color.FromHex(hex);
            // Pages bound to the colour through DynamicResource follow the change.
            MainThread.BeginInvokeOnMainThread(() => Application.Current.Resources[key] = color);
        }
    }
}

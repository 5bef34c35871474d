/*
 * Fills the application resources in a fixed order: shared colours, then the colours of the
 * variant named by GlobalSettings.Instance.MainPage, then two merged style dictionaries, then a
 * keyed search bar style. It must run once Application.Current exists, since it writes straight
 * into its Resources.
 */
using System.Collections.Generic;
using Elvaren.Mobile.Styles;
using Xamarin.Forms;

namespace Elvaren.Mobile.Helpers
{
    /// <summary>
    /// Loads the app's style dictionaries and the colours of the customer variant that
    /// GlobalSettings.MainPage selects.
    /// </summary>
    public static class BrandingSelector
    {
        /// <summary>
        /// Set for every variant. None of these keys appears in the variant tables, so the variant
        /// colours never replace them.
        /// </summary>
        private static readonly IDictionary<string, string> _commonColors = new Dictionary<string, string>
        {
            { "DarkModeSurfaceColor", "#212121" },
            { "ErrorColor", "#D32F2F" },
            { "WarningColor", "#F57C00" },
            { "InfoColor", "#1976D2" },
            { "SuccessColor", "#388E3C" },
            { "DefaultBorderColor", "#BDBDBD" }
        };

        /// <summary>
        /// Keyed by the exact MainPage value. "MainPage" has no entry, so the default variant gets
        /// no PrimaryColor, SecondaryColor or AccentColor from this class, and Ess2MainPage sets no
        /// SecondaryColor.
        /// </summary>
        private static readonly IDictionary<string, IDictionary<string, string>> _variantColors = new Dictionary<string, IDictionary<string, string>>
        {
            {
                "Ess2MainPage", new Dictionary<string, string>
                {
                    { "PrimaryColor", "#8CC263" },
                    { "AccentColor", "#C3DE76" }
                }
            },
            {
                "BrameMexMainPage", new Dictionary<string, string>
                {
                    { "PrimaryColor", "#1D3C6E" },
                    { "SecondaryColor", "#444444" },
                    { "AccentColor", "#E8EEF6" }
                }
            }
        };

        public static void LoadStyles()
        {
            var resources = Application.Current.Resources;

            // CommonStyle reads DarkModeSurfaceColor and ErrorColor while it loads, so the colours
            // come first. Keys of the application dictionary itself win over the merged ones.
            AddColors(resources, _commonColors);
            // The lookup is case-sensitive: "ess2mainpage" matches nothing and loads no variant
            // colours.
            if (_variantColors.TryGetValue(GlobalSettings.Instance.MainPage, out var variantColors))
            {
                AddColors(resources, variantColors);
            }

            resources.MergedDictionaries.Add(new GlobalStyle());
            resources.MergedDictionaries.Add(new CommonStyle());

            // Stored under the explicit key AppBarSearch, so it applies only to search bars that
            // name that key, not to every SearchBar.
            var searchBarStyle = new Style(typeof(SearchBar));
            searchBarStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            searchBarStyle.Setters.Add(new Setter { Property = SearchBar.TextColorProperty, Value = Color.White });
            searchBarStyle.Setters.Add(new Setter { Property = SearchBar.PlaceholderColorProperty, Value = Color.WhiteSmoke });
            searchBarStyle.Setters.Add(new Setter { Property = SearchBar.CancelButtonColorProperty, Value = Color.White });
            resources["AppBarSearch"] = searchBarStyle;
        }

        private static void AddColors(ResourceDictionary resources, IDictionary<string, string> colors)
        {
            // Each assignment replaces a key already present, so a later write to the same key
            // wins.
            foreach (var color in colors)
            {
                resources[color.Key] = Color.FromHex(color.Value);
            }
        }
    }
}

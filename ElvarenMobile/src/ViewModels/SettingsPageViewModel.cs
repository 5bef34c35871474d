/*
 * Backs the settings page. The constructor reads GPS availability, the app version and the current
 * OS theme. InitializeAsync then loads the crash report, analytics and sound effect values. The
 * crash report and analytics setters push each change straight to the App Center SDKs. Sound
 * effects are saved only when their command runs. OnNavigatedTo marks the page as initialized,
 * which decides whether changing the location toggle opens the device settings. Clearing the cache
 * asks for confirmation, empties the barrel and broadcasts a message.
 */
using MonkeyCache;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.ViewModels.Base;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using Elvaren.Mobile.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Resources;
using Microsoft.Extensions.Logging;

namespace Elvaren.Mobile.ViewModels
{
    public class SettingsPageViewModel : BaseViewModel, IInitializeAsync
    {
        private string _version;
        private bool _isInitialized;
        private bool _isLocationEnabled;
        private bool _isCrashReportsEnabled;
        private bool _isAnalyticsEnabled;
        private bool _isThemeLightDarkToggled;
        /// <summary>
        /// Captured once at construction and used only to set the initial theme toggle.
        /// </summary>
        private readonly OSAppTheme _currentTheme;
        private readonly IBarrel _barrel;
        private readonly IPageDialogService _pageDialogService;
        private bool _soundEffectsEnabled;

        #region Properties
        public string Version
        {
            get => _version;
            set => SetProperty(ref _version, value);
        }

        public bool IsLocationEnabled
        {
            get => _isLocationEnabled;
            set
            {
                // The constructor also sets this property, but _isInitialized is still false then,
                // so the device settings open only for changes made after the page was shown.
                if (_isInitialized) SettingsService.OpenSettings();
                // The field is first overwritten with the actual GPS state. SetProperty then
                // raises a change only if the requested value differs from that state.
                _isLocationEnabled = SettingsService.IsGpsAvailable();
                SetProperty(ref _isLocationEnabled, value);
            }
        }

        public bool IsCrashReportsEnabled
        {
            get => _isCrashReportsEnabled;
            set
            {
                SetProperty(ref _isCrashReportsEnabled, value);
                // Runs on every assignment, including the load in InitializeAsync, which writes
                // the same value back to the SDK.
                ToggleCrashReports();
            }
        }

        public bool IsAnalyticsEnabled
        {
            get => _isAnalyticsEnabled;
            set
            {
                SetProperty(ref _isAnalyticsEnabled, value);
                ToggleAnalytics();
            }
        }

        public bool IsThemeLightDarkToggled
        {
            get => _isThemeLightDarkToggled;
            set => SetProperty(ref _isThemeLightDarkToggled, value);
        }

        public bool SoundEffectsEnabled
        {
            get => _soundEffectsEnabled;
            set => SetProperty(ref _soundEffectsEnabled, value);
        }

        #endregion

        #region Commands

        public DelegateCommand ClearCacheCommand =>
            CreateCommand(async () =>
                await RunSafe(ExecuteClearCacheCommand()));

        public DelegateCommand ToggleThemeLightDarkCommand =>
            CreateCommand(async () =>
                await RunSafe(ExecuteToggleThemeLightDarkCommand()));

        public DelegateCommand ToggleSoundEffectsCommand =>
            CreateCommand(() =>
            {
                // The property holds the toggle state, but it is persisted only here. The binding
                // must update SoundEffectsEnabled before this command runs.
                SettingsService.SetValue(StorageKeys.UseSoundEffects, SoundEffectsEnabled);
            });
        #endregion

        public SettingsPageViewModel(IAppServicesFacade appServicesFacade,
            IBarrel barrel,
            IPageDialogService pageDialogService) : 
            base(appServicesFacade, pageDialogService)
        {
            _barrel = barrel;
            _pageDialogService = pageDialogService;
            Title = AppResources.Settings;

            IsLocationEnabled = SettingsService.IsGpsAvailable();

            Version = VersionTracking.CurrentVersion;

            _currentTheme = Application.Current.RequestedTheme;
            // The toggle starts on only for the dark theme; light and unspecified both show it as
            // off.
            IsThemeLightDarkToggled = _currentTheme == OSAppTheme.Dark;
        }

        #region Override Methods

        public async Task InitializeAsync(INavigationParameters parameters)
        {
            // The SDK states are read after construction. Each assignment goes through the setter
            // that calls back into the SDK.
            IsCrashReportsEnabled = await Crashes.IsEnabledAsync();
            IsAnalyticsEnabled = await Analytics.IsEnabledAsync();
            SoundEffectsEnabled = SettingsService.GetValue<bool>(StorageKeys.UseSoundEffects);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The base implementation is not called here. This flag is never reset, so it stays
            // true for the lifetime of this view model.
            _isInitialized = true;
        }
        #endregion

        #region Helper Methods

        private async Task ExecuteClearCacheCommand()
        {
            var answer = await _pageDialogService.DisplayAlertAsync(AppResources.Confirm, AppResources.CacheConfirmMessage, AppResources.Ok, AppResources.Cancel); 

            // Cancelling leaves the cache untouched and broadcasts nothing.
            if (!answer)
            {
                return;
            }
            
            _barrel.EmptyAll();

            // LogLevel.None is passed with the confirmation message shown after clearing.
            EventAggregator.BroadcastMessage(new Message(AppResources.CacheClearedMessage, LogLevel.None));
        }

        private async void ToggleCrashReports()
        {
            await Crashes.SetEnabledAsync(IsCrashReportsEnabled);
        }

        private async void ToggleAnalytics()
        {
            await Analytics.SetEnabledAsync(IsAnalyticsEnabled);
        }

        private async Task ExecuteToggleThemeLightDarkCommand()
        {
            // Queued to the main thread, so the theme may not yet be applied when the delay below
            // starts. True maps to Dark, and false maps to Light, not to the system default.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                Application.Current.UserAppTheme = IsThemeLightDarkToggled ? OSAppTheme.Dark : OSAppTheme.Light;
            });

            //Below is Required to allow Theme Change
            await Task.Delay(1000);
        }
        #endregion
    }
}

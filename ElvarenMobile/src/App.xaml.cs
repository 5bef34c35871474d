/*
 * Boots the Prism and Xamarin.Forms application: Prism calls CreateContainerExtension and
 * RegisterTypes to build the DryIoc container before OnInitialized applies styles, culture and
 * theme, starts App Center and navigates to either the main menu or the login page. Network
 * changes reach the rest of the app as messages published through the event aggregator; the
 * handler is attached on initialization and resume and detached on sleep. Authentication events
 * published elsewhere drive navigation to the destination they carry. Crash reports are held until
 * the user picks an option in an action sheet, and only then does App Center send or drop them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Events;
using Prism.Navigation;
using Prism;
using MonkeyCache;
using MonkeyCache.SQLite;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Elvaren.Mobile.Services.Abstract;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Extensions;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Refit;
using Elvaren.Mobile.Resources;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.Services.ElementType;
using Elvaren.Mobile.Services.FileService;
using Elvaren.Mobile.Services.Identity;
using Elvaren.Mobile.Services.Operation;
using Elvaren.Mobile.Services.Records;
using Elvaren.Mobile.Services.RecordTypes;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Tenant;
using Elvaren.Mobile.Services.Transaction;
using Elvaren.Mobile.Services.TransactionType;
using Elvaren.Mobile.Views;
using Elvaren.Mobile.Views.Customer;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Elvaren.Mobile
{
    public partial class App : PrismApplicationBase
    {
        /// <summary>
        /// LogTag is used both as the App Center log tag and as the Barrel application id, so
        /// changing it also changes where cached entries are looked up.
        /// </summary>
        public const string LogTag = "Elvaren.Mobile";
        /// <summary>
        /// Stays null until the first connectivity change resolves it from the container.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Chains to the other constructor with no platform initializer.
        /// </summary>
        public App()
            : this(null)
        {
        }

        /// <summary>
        /// A platform project can pass an initializer whose registrations Prism adds to the
        /// container alongside RegisterTypes.
        /// </summary>
        public App(IPlatformInitializer initializer)
            : base(initializer)
        { }

        /// <summary>
        /// The container is already built when this runs, so Resolve works here; being async void,
        /// any exception after the first await is not seen by Prism.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            BrandingSelector.LoadStyles();
            // ResourceManager lookups use the UI culture, so AppResources strings follow the
            // device language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // The light theme is forced only when the OS reports no theme. Otherwise the device
            // theme applies.
            if (Current.RequestedTheme == OSAppTheme.Unspecified)
            {
                Current.UserAppTheme = OSAppTheme.Light;
            }

            // App Center is started before navigation so that a failed first navigation can be
            // tracked.
            InitializeAppCenter();

            // With Prism's default options the handler runs on the publisher's thread, which is
            // why OnAuthentication posts its navigation to the main thread.
            Container.Resolve<IEventAggregator>().GetEvent<AuthenticationEvent>().Subscribe(OnAuthentication);

            await Navigate();
        }

        protected override IContainerExtension CreateContainerExtension()
        {
            var container = new DryIocContainerExtension();
            // This registers the container with ContainerLocator, so the locator and the
            // application use the same instance.
            ContainerLocator.SetContainerExtension(() => container);
            return ContainerLocator.Current;
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The cache folder is named after the app; the id has to be set before Barrel.Current is
            // first read.
            Barrel.ApplicationId = LogTag;
            // Barrel.Current is first read here, after ApplicationId has been set.
            containerRegistry.RegisterInstance<IBarrel>(Barrel.Current);
            // The media plugin is registered as an instance so view models get it through
            // injection instead of the static accessor.
            containerRegistry.RegisterInstance<IMedia>(CrossMedia.Current);

            // Shared state (settings, cache, event subscriptions) lives in singletons; the facade is
            // created per view model, so it carries that page's navigation service.
            containerRegistry.RegisterSingleton<ISettingsService, SettingsService>();
            containerRegistry.RegisterSingleton<ICacheService, CacheService>();
            containerRegistry.Register<IAppServicesFacade, AppServicesFacade>();
            // Each closed generic ApiService is a separate singleton, one per API interface.
            containerRegistry.RegisterSingleton<IApiService<IElementApi>, ApiService<IElementApi>>();
            containerRegistry.RegisterSingleton<IApiService<IElementTypeApi>, ApiService<IElementTypeApi>>();
            containerRegistry.RegisterSingleton<IApiService<ITenantApi>, ApiService<ITenantApi>>();
            containerRegistry.RegisterSingleton<IApiService<ITransactionApi>, ApiService<ITransactionApi>>();
            containerRegistry.RegisterSingleton<IApiService<ITransactionTypeApi>, ApiService<ITransactionTypeApi>>();
            containerRegistry.RegisterSingleton<IApiService<IOperationApi>, ApiService<IOperationApi>>();
            containerRegistry.RegisterSingleton<IIdentityService, IdentityService>();
            containerRegistry.RegisterSingleton<ITenantService, TenantService>();
            containerRegistry.RegisterSingleton<IElementService, ElementService>();
            containerRegistry.RegisterSingleton<IElementTypeService, ElementTypeService>();
            containerRegistry.RegisterSingleton<IRecordTypeService, RecordTypeService>();
            containerRegistry.RegisterSingleton<ITransactionService, TransactionService>();
            containerRegistry.RegisterSingleton<ITransactionTypeService, TransactionTypeService>();
            containerRegistry.RegisterSingleton<IOperationService, OperationService>();
            containerRegistry.RegisterSingleton<IRecordService, RecordService>();
            containerRegistry.RegisterSingleton<IFileReaderService, FileReaderService>();

            // Registering NavigationPage lets the "NavigationPage" segment in the route built by
            // Navigate resolve.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<MainMenuPage>();
            containerRegistry.RegisterForNavigation<MainPage>();
            containerRegistry.RegisterForNavigation<MainReportPage>();
            containerRegistry.RegisterForNavigation<SitesListPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<SupportPage>();
            containerRegistry.RegisterForNavigation<ScannerPage>();
            containerRegistry.RegisterForNavigation<CodeEntryPage>();
            containerRegistry.RegisterForNavigation<NoElementResultPage>();
            containerRegistry.RegisterForNavigation<OcrPopupPage>();
            containerRegistry.RegisterForNavigation<DataObjectDetailsPage>();
            containerRegistry.RegisterForNavigation<DisplayImagePage>();
            containerRegistry.RegisterForNavigation<MessagePage>();
            containerRegistry.RegisterForNavigation<ElementListPage>();
            containerRegistry.RegisterForNavigation<ElementFilterPage>();
            containerRegistry.RegisterForNavigation<ElementSavePage>();
            containerRegistry.RegisterForNavigation<FormPopupPage>();
            containerRegistry.RegisterForNavigation<ListPopupPage>();
            containerRegistry.RegisterForNavigation<TransactionListPage>();
            containerRegistry.RegisterForNavigation<TransactionFilterPage>();
            containerRegistry.RegisterForNavigation<TransactionDetailsPage>();
            containerRegistry.RegisterForNavigation<OperationCreatePage>();
            containerRegistry.RegisterForNavigation<ResultPage>();
            containerRegistry.RegisterForNavigation<FeedListPage>();
            containerRegistry.RegisterForNavigation<Ess2MainPage>();
            containerRegistry.RegisterForNavigation<Ess2AboutPage>();
            containerRegistry.RegisterForNavigation<BrameMexMainPage>();
            containerRegistry.RegisterForNavigation<BrameMexCcPage>();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Connectivity is subscribed on resume and unsubscribed on sleep, so no network
            // messages are broadcast while the app is in the background.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Removing the handler here matches the subscription added in OnResume.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            // This removes expired cache entries each time the app goes to sleep.
            Barrel.Current.EmptyExpired();
        }

        /// <summary>
        /// Picks the first page. The skip-login setting and an authenticated user lead to the same
        /// route with ShouldRestoreState set to true; otherwise the login page opens alone.
        /// </summary>
        private async Task Navigate()
        {
            INavigationResult result;
            // The route opens the main menu, then a navigation page holding the configured main
            // page.
            var mainPageRoute = $"{nameof(Views.MainMenuPage)}/NavigationPage/{GlobalSettings.Instance.MainPage}";

            // SkipLoginFlow is checked first, so IsAuthenticated is not called when login is
            // skipped.
            if (GlobalSettings.Instance.SkipLoginFlow)
            {
                result = await NavigationService.NavigateAsync(mainPageRoute, ("ShouldRestoreState", true));
            }
            else if (ApplicationHelper.IsAuthenticated())
            {
                result = await NavigationService.NavigateAsync(mainPageRoute, ("ShouldRestoreState", true));
            }
            else
            {
                // The login page gets no ShouldRestoreState parameter.
                result = await NavigationService.NavigateAsync(nameof(Views.LoginPage));
            }

            // Only failed navigations are sent to App Center.
            if (result != null)
            {
                if (!result.Success)
                {
                    // The exception carried by the navigation result is what gets tracked.
                    await AppCenterHelper.TrackErrorAsync(result.Exception);
                }
            }
        }

        /// <summary>
        /// After a sign-in or sign-out the app opens the event's destination, when it names one.
        /// </summary>
        private void OnAuthentication(AuthenticationEventDetails details)
        {
            // A null destination means the event triggers no navigation.
            if (details.Destination != null)
            {
                // Navigation changes the UI, so it is posted to the main thread rather than run on
                // the publisher's thread.
                MainThread.BeginInvokeOnMainThread(async () => await NavigationService.NavigateAsync(details.Destination));
            }
        }

        private void InitializeAppCenter()
        {
            // This keeps App Center from being started a second time if initialization runs again.
            if (AppCenter.Configured)
            {
                return;
            }

            // These three handlers only write log lines; the report flow itself is controlled by
            // ShouldAwaitUserConfirmation.
            Crashes.SendingErrorReport += SendingErrorReportHandler;
            Crashes.SentErrorReport += SentErrorReportHandler;
            Crashes.FailedToSendErrorReport += FailedToSendErrorReportHandler;
            // The callback is assigned before Start so it is in place when App Center processes
            // pending crash reports.
            Crashes.ShouldAwaitUserConfirmation = ConfirmationHandler;
            // Starts the Analytics and Crashes modules; the string carries one app secret per
            // platform, keyed by android and ios.
            AppCenter.Start("android=<android-app-secret>;ios=<ios-app-secret>;", typeof(Analytics), typeof(Crashes));
        }
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The event aggregator is resolved from the container on the first change and then
            // reused.
            if (_eventAggregator is null)
            {
                _eventAggregator = Container.Resolve<IEventAggregator>();
            }

            // GetMessage turns the NetworkAccess value into a message, and BroadcastMessage
            // publishes it through the aggregator to any subscribers.
            _eventAggregator.BroadcastMessage(e.NetworkAccess.GetMessage());
        }

        /// <summary>
        /// Returning true tells App Center to hold crash reports until NotifyUserConfirmation is
        /// called with the user's choice from the action sheet.
        /// </summary>
        public bool ConfirmationHandler()
        {
            try
            {
                // The callback can run off the UI thread, and the dialog has to be shown on the
                // main thread.
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // The sheet has no cancel or destruction button, only the three choices, and
                    // the continuation runs once the user answers.
                    Current.MainPage
                            .DisplayActionSheet(AppResources.CrashesReportDialog, null, null, AppResources.CrashesSend, AppResources.CrashesAlwaysSend, AppResources.CrashesDontSend)
                            .ContinueWith((arg) =>
                            {
                                // The answer is compared with the same resource strings shown as
                                // buttons, so matching works in any language; for example, tapping
                                // the CrashesSend label gives UserConfirmation.Send.
                                var answer = arg.Result;
                                // Every branch below assigns a value, so this initial value is
                                // always replaced.
                                var userConfirmation = UserConfirmation.AlwaysSend;
                                if (answer == AppResources.CrashesSend)
                                {
                                    userConfirmation = UserConfirmation.Send;
                                }
                                else if (answer == AppResources.CrashesAlwaysSend)
                                {
                                    userConfirmation = UserConfirmation.AlwaysSend;
                                }
                                else
                                {
                                    // Any other answer, including no choice at all, is treated as
                                    // a refusal to send.
                                    userConfirmation = UserConfirmation.DontSend;
                                }

                                AppCenterLog.Debug(LogTag, "User selected confirmation option: " + answer);
                                // This releases the held reports according to the user's choice.
                                Crashes.NotifyUserConfirmation(userConfirmation);
                            });
                });
            }
            catch (Exception)
            {
            }

            // True is returned on every path, whether or not scheduling the dialog threw.
            return true;
        }

        /// <summary>
        /// Logs at Info level under LogTag when App Center begins sending a report.
        /// </summary>
        private void SendingErrorReportHandler(object sender, SendingErrorReportEventArgs e)
        {
            AppCenterLog.Info(LogTag, "Sending error report");
        }

        /// <summary>
        /// Logs at Info level once a report has been sent.
        /// </summary>
        private void SentErrorReportHandler(object sender, SentErrorReportEventArgs e)
        {
            AppCenterLog.Info(LogTag, "Sent error report");
        }

        /// <summary>
        /// Logs at Info level when sending a report fails; the report content is not logged.
        /// </summary>
        private void FailedToSendErrorReportHandler(object sender, FailedToSendErrorReportEventArgs e)
        {
            AppCenterLog.Info(LogTag, "Failed to send error report");
        }
    }
}

/*
 * Runs the login screen: it tracks whether the device has internet and signs in through the
 * identity service. The constructor reads the current network state and subscribes to Connectivity
 * changes, and Destroy unsubscribes. Initialize can start the sign-in at once. After sign-in the
 * page goes back only when the login flow is skipped.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Identity;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// Offers the sign-in while the device is online; the app navigates on the AuthenticationEvent
    /// the identity service publishes.
    /// </summary>
    public class LoginPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        /// <summary>
        /// Updated by the Connectivity event, so the view can follow the device going online or
        /// offline.
        /// </summary>
        private bool _isConnected;
        private readonly IIdentityService _identityService;

        #endregion

        #region --- Public members ---

        public bool IsConnected
        {
            get => _isConnected;
            set => SetProperty(ref _isConnected, value);
        }

        public DelegateCommand LoginCommand => CreateCommand(async () =>
        {
            // The sign-in runs under RunSafe with the page-busy loading type.
            await RunSafe(SignIn(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public LoginPageViewModel(IAppServicesFacade appServicesFacade, IIdentityService identityService, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
            _identityService = identityService;

            // The event only reports changes, so the current state is read here first. Only full
            // internet counts as connected.
            IsConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // Opened from a main page's login button: sign in at once.
            if (parameters.TryGetValue<bool>("executeLogin", out var executeLogin) && executeLogin)
            {
                // Execute returns without awaiting the async sign-in, so Initialize finishes
                // before sign-in does.
                LoginCommand.Execute();
            }
        }

        public override void Destroy()
        {
            // The event is static and would otherwise keep this view model reachable and updating
            // after the page is gone.
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            base.Destroy();
        }

        #endregion

        private async Task SignIn()
        {
            await _identityService.SignInAsync();

            // Without the login flow the sign-in names no destination: back to the main page that
            // opened the login.
            if (GlobalSettings.Instance.SkipLoginFlow)
            {
                await NavigationService.GoBackAsync();
            }
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Any state other than Internet, such as ConstrainedInternet or Local, sets
            // IsConnected to false.
            IsConnected = e.NetworkAccess == NetworkAccess.Internet;
        }
    }
}

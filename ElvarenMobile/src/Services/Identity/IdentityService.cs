/*
 * Runs OpenID Connect sign-in and sign-out through a lazily built OidcClient, stores the resulting
 * tokens and user details in settings, and publishes an AuthenticationEvent so navigation can
 * react. SignInAsync runs the browser login, fills an AuthContext from the result and from claims
 * in the ID token, saves it with UpdateAuthContext and announces the signed-in state. SignOutAsync
 * sends the stored ID token as a logout hint, then overwrites stored values with an empty context
 * and clears the cache. Both throw NotConnectedException when IsConnected is false.
 */
using IdentityModel.OidcClient;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Exceptions;
using Elvaren.Mobile.Services.Settings;
using Elvaren.Mobile.Services.Storage;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Services.Identity
{
    public class IdentityService : BaseService, IIdentityService
    {
        /// <summary>
        /// Created on first access of Client and reused afterwards, so GlobalSettings changes made
        /// after that point do not reach it.
        /// </summary>
        private OidcClient _client;
        private readonly IAppServicesFacade _appServicesFacade;

        public IdentityService(IAppServicesFacade appServicesFacade) : base(appServicesFacade)
        {
            _appServicesFacade = appServicesFacade;
        }

        public async Task<AuthContext> SignInAsync()
        {
            if (!IsConnected)
                throw new NotConnectedException();

            var context = new AuthContext();

            try
            {
                var result = await Client.LoginAsync(new LoginRequest());

                if (result.IsError)
                {
                    // The message is the error, a '|' and the user's ToString, with nothing after
                    // the bar when User is null.
                    throw new LoginException(result.Error + "|" + result.User?.ToString());
                }

                context.AccessToken = result.AccessToken;
                context.ExpiresAt = result.AccessTokenExpiration;
                context.IdToken = result.IdentityToken;
                context.RefreshToken = result.RefreshToken;
                context.FullName = result.User?.Identity?.Name;
                if (result?.User?.Claims != null)
                {
                    // Email comes from the first claim of type "email"; without one, Email stays
                    // unset.
                    if (result.User.Claims.Any(c => c.Type == "email"))
                        context.Email = result.User.Claims.FirstOrDefault(c => c.Type == "email").Value;
                }

                context.IsAuthenticated = true;

                // The ID token is only decoded here, not validated, to read tenant, sub and
                // system_role; a missing claim leaves the field null.
                var decodedIdToken = new JwtSecurityToken(result.IdentityToken);
                context.Tenant = GetClaimValue(decodedIdToken, "tenant");
                context.SubjectId = GetClaimValue(decodedIdToken, "sub");
                context.SystemRole = GetClaimValue(decodedIdToken, "system_role");

                await UpdateAuthContext(context);
                // Destination stays default when SkipLoginFlow is set; otherwise it is the
                // main-menu navigation path ending in the configured MainPage.
                _appServicesFacade.EventAggregator.GetEvent<AuthenticationEvent>()
                    .Publish(new AuthenticationEventDetails
                    {
                        Destination = GlobalSettings.Instance.SkipLoginFlow ? default : $"/MainMenuPage/NavigationPage/{GlobalSettings.Instance.MainPage}",
                        IsAuthenticated = true,
                        ReloadPage = true
                    });
            }
            catch (Exception e)
            {
                // Saves whatever the context holds at the point of failure; if login failed before
                // any field was set, null tokens and IsLoggedOn false are written over the stored
                // values.
                await UpdateAuthContext(context);
                // Cancellation becomes a LoginException carrying the same message and inner
                // exception; any other exception is rethrown as is.
                if (!(e is TaskCanceledException))
                    throw e;

                if (e is TaskCanceledException)
                    throw new LoginException(e.Message, e.InnerException);
            }

            // Reached only on success, since every path through the catch throws.
            return context;
        }

        public async Task SignOutAsync()
        {
            if (!IsConnected)
                throw new NotConnectedException();
            try
            {
                // The ID token from the last sign-in serves as the logout hint, and the hidden
                // display mode keeps the logout browser window out of view.
                var idToken = await _appServicesFacade.SettingsService.GetSecureValueAsync(StorageKeys.IdToken);
                var request = new LogoutRequest
                {
                    IdTokenHint = idToken,
                    BrowserDisplayMode = IdentityModel.OidcClient.Browser.DisplayMode.Hidden
                };
                var result = await Client.LogoutAsync(request);
                if (result.IsError)
                {
                    throw new LogoutException(result.Error);
                }

                // Saving an empty context sets every token and user field to null and IsLoggedOn
                // to false before the cache is cleared.
                await UpdateAuthContext(new AuthContext());
                _appServicesFacade.Cache.RemoveAll(false);
                _appServicesFacade.EventAggregator.GetEvent<AuthenticationEvent>()
                    .Publish(new AuthenticationEventDetails
                    {
                        Destination = GlobalSettings.Instance.SkipLoginFlow ? default : $"/LoginPage",
                        IsAuthenticated = false,
                        ReloadPage = true
                    });
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Tokens and identity fields go to secure storage; tenant, role, expiry and the login flag
        /// go to plain settings. LastRefreshedAt is reset to DateTime.MinValue on every call.
        /// </summary>
        private async Task UpdateAuthContext(AuthContext context)
        {
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.AccessToken, context.AccessToken);
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.IdToken, context.IdToken);
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.RefreshToken, context.RefreshToken);
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.UserId, context.SubjectId);
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.Name, context.FullName);
            await _appServicesFacade.SettingsService.SetSecureValueAsync(StorageKeys.Email, context.Email);
            _appServicesFacade.SettingsService.SetValue(StorageKeys.Tenant, context.Tenant);
            _appServicesFacade.SettingsService.SetValue(StorageKeys.SystemRole, context.SystemRole);
            _appServicesFacade.SettingsService.SetValue(StorageKeys.AccessTokenExpiresAt, context.ExpiresAt);
            _appServicesFacade.SettingsService.SetValue(StorageKeys.IsLoggedOn, context.IsAuthenticated);
            _appServicesFacade.SettingsService.SetValue(StorageKeys.LastRefreshedAt, DateTime.MinValue);
            // With ShouldResetConfig set, anonymous requests are turned off and the stored site is
            // cleared as well.
            if (GlobalSettings.Instance.ShouldResetConfig)
            {
                _appServicesFacade.SettingsService.SetValue(StorageKeys.AllowAnonymousRequests, false);
                _appServicesFacade.SettingsService.SetValue(StorageKeys.Site, null);
            }
        }

        /// <summary>
        /// Returns the value of the first claim of the given type, or null when the token has none.
        /// </summary>
        private string GetClaimValue(JwtSecurityToken jwtToken, string key)
        {
            return jwtToken.Claims.FirstOrDefault(claim => claim.Type == key)?.Value;
        }

        private OidcClient Client
        {
            get
            {
                if (_client != null)
                    return _client;

                // The same Callback serves as both redirect URIs, and authorize responses come
                // back as a form post.
                var options = new OidcClientOptions
                {
                    ClientId = GlobalSettings.Instance.ClientId,
                    Authority = GlobalSettings.Instance.AuthorityEndpoint,
                    ClientSecret = GlobalSettings.Instance.ClientSecret,
                    Scope = GlobalSettings.Instance.Scope,
                    PostLogoutRedirectUri = GlobalSettings.Instance.Callback,
                    RedirectUri = GlobalSettings.Instance.Callback,
                    ResponseMode = OidcClientOptions.AuthorizeResponseMode.FormPost,
                    Browser = new Browser()
                };

                _client = new OidcClient(options);

                return _client;
            }
        }
    }
}

using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Services.Base
{
    /// <summary>
    /// Adds the signed-in user's access token, and the tenant the request is for (what the server
    /// uses when there is no token).
    /// </summary>
    public class DelegatedHttpClientHandler : HttpClientHandler
    {
        public const string TenantHeader = "X-Tenant";

        private readonly SettingsService _settingsService = new SettingsService();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var accessToken = await _settingsService.GetSecureValueAsync(StorageKeys.AccessToken).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            request.Headers.TryAddWithoutValidation(TenantHeader, _settingsService.GetTenantKey());

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}

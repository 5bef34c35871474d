using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Services.Identity
{
    /// <summary>
    /// Runs the sign-in and sign-out pages in the device browser and hands the callback back to
    /// the OIDC client.
    /// </summary>
    public class Browser : IBrowser
    {
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            try
            {
                var result = await WebAuthenticator.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));
                var query = string.Join("&", result.Properties.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}"));

                return new BrowserResult
                {
                    ResultType = BrowserResultType.Success,
                    Response = $"{options.EndUrl}?{query}"
                };
            }
            catch (TaskCanceledException)
            {
                // The user closed the browser.
                return new BrowserResult { ResultType = BrowserResultType.UserCancel };
            }
        }
    }
}

// Stand-in for Xamarin.Essentials WebAuthenticator: instead of a browser it follows the sign-in URL with
// HttpClient (redirects followed one by one, cookies kept like a browser) until the server sends the app's
// callback URI as a redirect Location; it then returns the parameters.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public static class WebAuthenticator
    {
        private const int MaxRedirects = 20;
        private static readonly HttpClient _client = new HttpClient(new HttpClientHandler
        {
            AllowAutoRedirect = false,
            CookieContainer = new CookieContainer()
        });

        /// <summary>
        /// Throws TaskCanceledException when the server cannot be reached, answers with an error, or
        /// never comes back to the callback URI, as a browser the user closed.
        /// </summary>
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            DeviceHost.Send("web-auth " + url.GetLeftPart(UriPartial.Path));
            var callback = callbackUrl.OriginalString;
            var current = url;

            try
            {
                for (var hop = 0; hop < MaxRedirects; hop++)
                {
                    using (var response = await _client.GetAsync(current))
                    {
                        var location = response.Headers.Location;
                        if ((int)response.StatusCode >= 300 && (int)response.StatusCode < 400 && location != null)
                        {
                            var target = location.IsAbsoluteUri ? location.OriginalString : new Uri(current, location).AbsoluteUri;
                            if (target.StartsWith(callback, StringComparison.OrdinalIgnoreCase))
                            {
                                return new WebAuthenticatorResult(ParseCallback(target.Substring(callback.Length)));
                            }

                            current = new Uri(target);
                            continue;
                        }

                        throw new TaskCanceledException($"Sign-in stopped at {current.GetLeftPart(UriPartial.Path)} ({(int)response.StatusCode}).");
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                throw new TaskCanceledException(ex.Message, ex);
            }

            throw new TaskCanceledException("Too many redirects during sign-in.");
        }

        private static Dictionary<string, string> ParseCallback(string rest)
        {
            var properties = new Dictionary<string, string>();
            foreach (var part in rest.Split('?', '#'))
            {
                foreach (var pair in part.Split('&'))
                {
                    var equals = pair.IndexOf('=');
                    if (equals > 0)
                    {
                        properties[Unescape(pair.Substring(0, equals))] = Unescape(pair.Substring(equals + 1));
                    }
                }
            }

            return properties;
        }

        private static string Unescape(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));
    }
}

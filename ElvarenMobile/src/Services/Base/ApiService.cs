/*
 * Builds Refit clients for the API interface T over an HttpClient whose base address is the
 * configured services endpoint, with Newtonsoft JSON that writes enums as strings. GetApi turns a
 * Fusillade priority into a client whose requests pass through a RateLimitedHttpMessageHandler for
 * that priority. Each priority property makes a new Lazy and reads its Value at once, so every
 * GetApi call builds a new handler, HttpClient and client.
 */
using System;

using Refit;
using Microsoft.Rest;
using Fusillade;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Polly;
using Elvaren.Mobile.Services.Exceptions;

namespace Elvaren.Mobile.Services.Base
{
    public class ApiService<T> : IApiService<T>
    {
        /// <summary>
        /// Factory from a message handler to a client; the priority properties differ only in the
        /// handler they pass in.
        /// </summary>
        private Func<System.Net.Http.HttpMessageHandler, T> _createClient;

        public ApiService()
        {
            // The lambda reads ServicesEndpoint each time it runs, so a changed endpoint applies
            // to clients built after the change.
            _createClient = messageHandler => RestService.For<T>(
                new System.Net.Http.HttpClient(messageHandler)
                {
                    BaseAddress = new Uri(GlobalSettings.Instance.ServicesEndpoint)
                },
                new RefitSettings
                {
                    ContentSerializer = new NewtonsoftJsonContentSerializer(new JsonSerializerSettings {
                        Converters = { new StringEnumConverter() }
                    })
                }
            );
        }

        public T GetApi(Priority priority = Priority.UserInitiated)
        {
            // Any value outside the four named priorities falls back to the UserInitiated client,
            // as the default argument does.
            return priority switch
            {
                Priority.Explicit => ExplicitApiCall,
                Priority.Background => BackgroundApiCall,
                Priority.UserInitiated => UserInitiatedApiCall,
                Priority.Speculative => SpeculativeApiCall,
                _ => UserInitiatedApiCall
            };
        }

        private T ExplicitApiCall => new Lazy<T>(() => _createClient(new RateLimitedHttpMessageHandler(new DelegatedHttpClientHandler(), Priority.Explicit))).Value;
        private T BackgroundApiCall => new Lazy<T>(() => _createClient(new RateLimitedHttpMessageHandler(new DelegatedHttpClientHandler(), Priority.Background))).Value;
        private T UserInitiatedApiCall => new Lazy<T>(() => _createClient(new RateLimitedHttpMessageHandler(new DelegatedHttpClientHandler(), Priority.UserInitiated))).Value;
        private T SpeculativeApiCall => new Lazy<T>(() => _createClient(new RateLimitedHttpMessageHandler(new DelegatedHttpClientHandler(), Priority.Speculative))).Value;
    }
}

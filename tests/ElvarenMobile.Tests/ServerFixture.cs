using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xamarin.Essentials;
using Xunit;

namespace ElvarenMobile.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, in this process, with the app's settings and
    /// device data (preferences, secure storage, cache) pointed at it and at a fresh folder.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        private string _dataDirectory, _servicesEndpoint, _authorityEndpoint, _data;

        public WebApplication Server { get; private set; }
        public string BaseUrl { get; private set; }

        public async Task InitializeAsync()
        {
            (_dataDirectory, _servicesEndpoint, _authorityEndpoint) = (DeviceHost.DataDirectory, Elvaren.Mobile.GlobalSettings.Instance.ServicesEndpoint, Elvaren.Mobile.GlobalSettings.Instance.AuthorityEndpoint);
            _data = Path.Combine(Path.GetTempPath(), "elvaren-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("ELVAREN_DATA", _data);
            DeviceHost.DataDirectory = _data;

            Server = ElvarenServer.Program.Create(new[] { "--urls", "http://127.0.0.1:0" });
            await Server.StartAsync();
            BaseUrl = Server.Urls.First().TrimEnd('/');

            Elvaren.Mobile.GlobalSettings.Instance.ServicesEndpoint = BaseUrl + "/api";
            Elvaren.Mobile.GlobalSettings.Instance.AuthorityEndpoint = BaseUrl + "/identity";
        }

        public async Task DisposeAsync()
        {
            await Server.DisposeAsync();
            DeviceHost.DataDirectory = _dataDirectory;
            Elvaren.Mobile.GlobalSettings.Instance.ServicesEndpoint = _servicesEndpoint;
            Elvaren.Mobile.GlobalSettings.Instance.AuthorityEndpoint = _authorityEndpoint;
        }
    }

    /// <summary>
    /// Tests that change the device state (preferences, secure storage, settings) run alone.
    /// </summary>
    [CollectionDefinition(nameof(ServerFixture), DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}

// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init installs headless platform services (main-thread
// dispatch and timers on the MainLoop, named sizes, system styles, device info, the image cache's store) so
// Xamarin.Forms runs with no renderer; FormsAppCompatActivity makes the loaded application the running one and,
// as renderers do, tells the pages on screen when they appear and go.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            var loop = MainLoop.Current ?? throw new InvalidOperationException("Forms.Init runs on the main loop.");
            Device.PlatformServices = new HeadlessPlatformServices(loop, activity);
            Device.Info = new HeadlessDeviceInfo();
            // This stub always reports Phone, unlike Xamarin.Forms on Android, which chooses Phone
            // or Tablet by the screen's smallest width.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Array.Empty<string>());
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private sealed class HeadlessPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _http = new HttpClient();
            private readonly MainLoop _loop;
            private readonly Activity _activity;

            public HeadlessPlatformServices(MainLoop loop, Activity activity)
            {
                _loop = loop;
                _activity = activity;
            }

            public bool IsInvokeRequired => !_loop.IsMainThread;

            /// <summary>
            /// This stub always reports Light, unlike Xamarin.Forms on Android, which follows the
            /// device's night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

            public Ticker CreateTicker() => new HeadlessTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Caption: return 12;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStore(IsolatedStorageFile.GetUserStoreForApplication());

            /// <summary>
            /// This stub always throws, unlike Xamarin.Forms on Android, which opens the URI in
            /// another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => throw new NotSupportedException("Open links through Xamarin.Essentials.Launcher.");

            public void StartTimer(TimeSpan interval, Func<bool> callback) => _loop.StartTimer(interval, callback);

            public void QuitApplication() => _activity.Finish();

            // Nothing is drawn: every view asks for the same plain size within the room it gets.
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
                => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
        }

        private sealed class IsolatedStore : IIsolatedStorageFile
        {
            private readonly IsolatedStorageFile _store;

            public IsolatedStore(IsolatedStorageFile store) => _store = store;

            public Task CreateDirectoryAsync(string path)
            {
                _store.CreateDirectory(path);
                return Task.CompletedTask;
            }

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(_store.DirectoryExists(path));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(_store.FileExists(path));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(_store.GetLastWriteTime(path));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
                => Task.FromResult<Stream>(_store.OpenFile(path, mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
                => Task.FromResult<Stream>(_store.OpenFile(path, mode, access, share));
        }

        // Animations end at once: with the system ticker off, Xamarin.Forms jumps to their last frame.
        private sealed class HeadlessTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        private sealed class HeadlessDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// This stub gives a fixed screen, unlike Xamarin.Forms on Android, which reads the
            /// device's display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(411, 891);

            public override double ScalingFactor => 2.625;
        }

        private sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                return new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = LabelStyle(NamedSize.Title),
                    [Device.Styles.SubtitleStyleKey] = LabelStyle(NamedSize.Subtitle),
                    [Device.Styles.BodyStyleKey] = LabelStyle(NamedSize.Body),
                    [Device.Styles.CaptionStyleKey] = LabelStyle(NamedSize.Caption),
                    [Device.Styles.ListItemTextStyleKey] = LabelStyle(NamedSize.Default),
                    [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(NamedSize.Small)
                };
            }

            private static Style LabelStyle(NamedSize size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
                return style;
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        private List<Page> _shown = new List<Page>();

        protected void LoadApplication(Application application)
        {
            Application.Current = application;
            MainLoop.Current.Idle += ShowPages;
            application.SendStart();
        }

        // What the renderers do on a device: the pages on screen run on the platform and are told when they
        // appear and when they go.
        private void ShowPages()
        {
            var shown = new List<Page>();
            var modals = Application.Current?.MainPage?.Navigation.ModalStack;
            AddShown(modals?.Count > 0 ? modals[modals.Count - 1] : Application.Current?.MainPage, shown);
            foreach (var page in _shown)
            {
                if (!shown.Contains(page))
                {
                    page.SendDisappearing();
                }
            }

            foreach (var page in shown)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }

            _shown = shown;
        }

        private static void AddShown(Page page, List<Page> shown)
        {
            if (page == null)
            {
                return;
            }

            shown.Add(page);
            if (page is FlyoutPage flyoutPage)
            {
                AddShown(flyoutPage.Flyout, shown);
                AddShown(flyoutPage.Detail, shown);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddShown(container.CurrentPage, shown);
            }
        }
    }
}

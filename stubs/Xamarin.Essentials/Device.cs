// Stand-in for Xamarin.Essentials Connectivity, MainThread, DeviceInfo, AppInfo, VersionTracking and Flashlight
// on the headless Android host: the network state is what the host sets, the main thread is DeviceHost.MainContext,
// the app's name and version come from the app's assembly.
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts as Internet and changes only when the host calls DeviceHost.SetNetworkAccess,
        /// where Xamarin.Essentials reads the device's real network state.
        /// </summary>
        public static NetworkAccess NetworkAccess { get; private set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void SetNetworkAccess(NetworkAccess access)
        {
            if (access == NetworkAccess)
            {
                return;
            }

            NetworkAccess = access;
            MainThread.BeginInvokeOnMainThread(() => ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access)));
        }
    }

    public static class MainThread
    {
        /// <summary>Posts the action to DeviceHost.MainContext (without one it runs at once).</summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            // The action is posted even when the caller is already on the main context, unlike
            // Xamarin.Essentials, which runs it at once when called on the main thread.
            var context = DeviceHost.MainContext;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await funcTask();
                    completion.SetResult(true);
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android, on whatever machine the host runs.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public static class AppInfo
    {
        private static Assembly AppAssembly => Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();

        /// <summary>
        /// Read from the app assembly's product attribute or its name, where Xamarin.Essentials
        /// reads the label of the installed package.
        /// </summary>
        public static string Name => AppAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? AppAssembly.GetName().Name;

        public static string VersionString
        {
            get
            {
                var version = AppAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion
                    ?? AppAssembly.GetName().Version.ToString(3);
                var build = version.IndexOf('+');
                return build < 0 ? version : version.Substring(0, build);
            }
        }

        public static void ShowSettingsUI() => DeviceHost.Send("app-settings " + Name);
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => AppInfo.VersionString;
    }

    public static class Flashlight
    {
        public static Task TurnOnAsync()
        {
            DeviceHost.Send("flashlight on");
            return Task.CompletedTask;
        }

        public static Task TurnOffAsync()
        {
            DeviceHost.Send("flashlight off");
            return Task.CompletedTask;
        }
    }
}

// Stand-in for the device under Xamarin.Essentials (the served package throws off-device): the host
// (stubs/AndroidHost) wires the main thread, the output line for what the app hands to the device, the file
// picker's answer and the network state here.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceHost
    {
        private static string _dataDirectory;

        public static SynchronizationContext MainContext { get; set; }

        /// <summary>Gets each thing handed to the device as one line (default: the console).</summary>
        public static Action<string> Output { get; set; } = Console.WriteLine;

        /// <summary>Answers the file picker with a path; null means cancelled.</summary>
        public static Func<string, Task<string>> AskPath { get; set; }

        public static string DataDirectory
        {
            get => _dataDirectory ??= DataFolder.FromEnvironment();
            set => _dataDirectory = value;
        }

        public static void SetNetworkAccess(NetworkAccess access) => Connectivity.SetNetworkAccess(access);

        internal static void Send(string line) => Output?.Invoke(line.Replace("\r\n", "\\n").Replace("\n", "\\n"));

        internal static string Directory(params string[] parts)
        {
            var path = Path.Combine(DataDirectory, Path.Combine(parts));
            System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }
}

// Stand-in for the Xam.Plugin.Media package (not served here): there is no camera or gallery; a photo request
// waits until the host supplies an image file (host command `photo FILE`, MediaHost.SupplyPhoto), and the
// MediaFile then reads that file.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        private static readonly Lazy<IMedia> _implementation = new Lazy<IMedia>(() => new HostMedia());

        public static IMedia Current => _implementation.Value;
    }

    public static class MediaHost
    {
        private static TaskCompletionSource<string> _pending;

        /// <summary>Raised with "camera" or "gallery" when the app waits for a photo.</summary>
        public static event Action<string> PhotoRequested;

        public static bool IsWaiting => _pending != null;

        /// <summary>
        /// Completes the waiting request with the file at path (null = cancelled). False when nothing waits or
        /// the file does not exist.
        /// </summary>
        public static bool SupplyPhoto(string path)
        {
            if (path != null && !File.Exists(path))
            {
                return false;
            }

            var pending = Interlocked.Exchange(ref _pending, null);
            return pending != null && pending.TrySetResult(path == null ? null : Path.GetFullPath(path));
        }

        internal static async Task<MediaFile> RequestAsync(string source, CancellationToken token)
        {
            var pending = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.Exchange(ref _pending, pending)?.TrySetResult(null);

            using (token.Register(() =>
            {
                Interlocked.CompareExchange(ref _pending, null, pending);
                pending.TrySetCanceled();
            }))
            {
                PhotoRequested?.Invoke(source);
                var path = await pending.Task;
                return path == null ? null : new MediaFile(path);
            }
        }
    }

    internal class HostMedia : IMedia
    {
        /// <summary>
        /// Always true in this stub, whatever the machine has, unlike the plugin, which reports
        /// whether the device has a camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// The options are ignored in this stub: the supplied file comes back as it is, with no
        /// resizing, rotating, cropping or saving to an album, all of which the plugin does as
        /// these options ask.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default) =>
            MediaHost.RequestAsync("camera", token);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default) =>
            MediaHost.RequestAsync("gallery", token);
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom
    }

    public class StoreCameraMediaOptions
    {
        public bool? AllowCropping { get; set; }

        public bool SaveMetaData { get; set; } = true;

        public bool SaveToAlbum { get; set; }

        public bool RotateImage { get; set; } = true;

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public class PickMediaOptions
    {
        public bool RotateImage { get; set; } = true;

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsPickPhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default);
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);

        public void Dispose()
        {
        }
    }
}

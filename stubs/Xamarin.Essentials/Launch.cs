// Stand-in for Xamarin.Essentials Launcher, Browser, Email, PhoneDialer, Map and FilePicker: what the app hands to
// another app on the device is written as one line to DeviceHost.Output; the file picker asks DeviceHost.AskPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }

        public FeatureNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public abstract class FileBase
    {
        protected FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class ReadOnlyFile : FileBase
    {
        public ReadOnlyFile(string fullPath)
            : base(fullPath)
        {
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            DeviceHost.Send("open-uri " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            if (!System.IO.File.Exists(request.File?.FullPath))
            {
                throw new FileNotFoundException("No file to open.", request.File?.FullPath);
            }

            DeviceHost.Send("open-file " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// The launch mode is ignored, so both modes write the same line, where Xamarin.Essentials
        /// opens an in-app browser for SystemPreferred and the browser app for External.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            DeviceHost.Send("browser " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = new List<string>(to ?? new string[0]);
        }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceHost.Send($"email to={string.Join(",", message?.To ?? new List<string>())} subject={message?.Subject} body={message?.Body}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }

            DeviceHost.Send("dial " + number);
        }
    }

    public enum NavigationMode
    {
        None,
        Default,
        Bicycling,
        Driving,
        Transit,
        Walking
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    public static class Map
    {
        public static Task OpenAsync(Location location, MapLaunchOptions options = null) =>
            OpenAsync(location.Latitude, location.Longitude, options);

        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options = null)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "map {0},{1}", latitude, longitude);
            if (!string.IsNullOrEmpty(options?.Name))
            {
                line += " " + options.Name;
            }

            if (options != null && options.NavigationMode != NavigationMode.None)
            {
                line += " navigation=" + options.NavigationMode;
            }

            DeviceHost.Send(line);
            return Task.CompletedTask;
        }
    }

    public static class FilePicker
    {
        /// <summary>Asks the host for a path; null (cancelled) gives null.</summary>
        public static async Task<FileResult> PickAsync()
        {
            // With no AskPath set, the picker returns null as if the user had cancelled, where
            // Xamarin.Essentials shows the device's file picker.
            var ask = DeviceHost.AskPath;
            var path = ask == null ? null : await ask("file");
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The picked file does not exist.", path);
            }

            return new FileResult(path);
        }
    }
}

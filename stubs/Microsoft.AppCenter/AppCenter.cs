// Stand-in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes packages,
// which are not served here. Nothing leaves the machine: tracked events and errors are dropped; the user's
// crash-report choice and the count of sent reports are kept for the tests. A crash report is pending when the
// environment variable ELVAREN_PENDING_CRASH is set or Crashes.HasPendingReport is set to true. Like the SDK, a
// service switched off stays off across restarts, and after Always send later reports go without asking (marker
// files in the device's data folder, env ELVAREN_DATA).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;

            if (Array.IndexOf(services, typeof(Crashes.Crashes)) >= 0)
            {
                Crashes.Crashes.ProcessPendingReport();
            }
        }
    }

    internal static class ServiceState
    {
        public static bool IsEnabled(string service) => !IsMarked(service + "-disabled");

        public static void SetEnabled(string service, bool enabled) => SetMarked(service + "-disabled", !enabled);

        /// <summary>Whether the marker file "appcenter-{name}" is in the data folder.</summary>
        public static bool IsMarked(string name) => File.Exists(MarkerOf(name));

        public static void SetMarked(string name, bool marked)
        {
            var marker = MarkerOf(name);
            if (!marked)
            {
                File.Delete(marker);
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(marker));
            File.WriteAllText(marker, string.Empty);
        }

        private static string MarkerOf(string name) => Path.Combine(DataFolder.FromEnvironment(), "appcenter-" + name);
    }

    public static class AppCenterLog
    {
        public static void Debug(string tag, string message) => Trace.WriteLine($"{tag}: {message}", "Debug");

        public static void Info(string tag, string message) => Trace.WriteLine($"{tag}: {message}", "Info");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task<bool> IsEnabledAsync() => Task.FromResult(ServiceState.IsEnabled(nameof(Analytics)));

        public static Task SetEnabledAsync(bool enabled)
        {
            ServiceState.SetEnabled(nameof(Analytics), enabled);
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public enum UserConfirmation
    {
        DontSend,
        Send,
        AlwaysSend
    }

    public delegate bool ShouldAwaitUserConfirmationCallback();

    public delegate void SendingErrorReportEventHandler(object sender, SendingErrorReportEventArgs e);

    public delegate void SentErrorReportEventHandler(object sender, SentErrorReportEventArgs e);

    public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);

    public class SendingErrorReportEventArgs : EventArgs
    {
    }

    public class SentErrorReportEventArgs : EventArgs
    {
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
    }

    public static class Crashes
    {
        public static event SendingErrorReportEventHandler SendingErrorReport;
        public static event SentErrorReportEventHandler SentErrorReport;
#pragma warning disable CS0067 // nothing fails to send here
        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;
#pragma warning restore CS0067

        public static ShouldAwaitUserConfirmationCallback ShouldAwaitUserConfirmation { get; set; }

        public static bool HasPendingReport { get; set; } = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ELVAREN_PENDING_CRASH"));

        public static UserConfirmation? LastUserConfirmation { get; private set; }

        /// <summary>Reports sent so far (the pending report once the user lets it go).</summary>
        public static int SentReports { get; private set; }

        public static Task<bool> IsEnabledAsync() => Task.FromResult(ServiceState.IsEnabled(nameof(Crashes)));

        public static Task SetEnabledAsync(bool enabled)
        {
            ServiceState.SetEnabled(nameof(Crashes), enabled);
            return Task.CompletedTask;
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }

        public static void NotifyUserConfirmation(UserConfirmation userConfirmation)
        {
            LastUserConfirmation = userConfirmation;
            if (userConfirmation == UserConfirmation.AlwaysSend)
            {
                ServiceState.SetMarked(AlwaysSendMarker, true);
            }

            if (!HasPendingReport)
            {
                return;
            }

            HasPendingReport = false;

            if (userConfirmation != UserConfirmation.DontSend)
            {
                SendReport();
            }
        }

        internal static void ProcessPendingReport()
        {
            if (!ServiceState.IsEnabled(nameof(Crashes)) || !HasPendingReport)
            {
                return;
            }

            // After Always send, without a callback, or when it says not to wait, the report goes at once.
            if (ServiceState.IsMarked(AlwaysSendMarker) || ShouldAwaitUserConfirmation?.Invoke() != true)
            {
                HasPendingReport = false;
                SendReport();
            }
        }

        private const string AlwaysSendMarker = "Crashes-always-send";

        private static void SendReport()
        {
            SendingErrorReport?.Invoke(null, new SendingErrorReportEventArgs());
            SentReports++;
            SentErrorReport?.Invoke(null, new SentErrorReportEventArgs());
        }
    }
}

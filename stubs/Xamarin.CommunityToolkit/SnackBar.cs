// Stand-in for Xamarin.CommunityToolkit's snack bar: DisplaySnackBarAsync hands the bar to SnackBarHost, which
// the screen host (stubs/AndroidHost) shows and dismisses. The bar also goes away after its Duration.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views.Options
{
    public class MessageOptions
    {
        public string Message { get; set; }
        public Color Foreground { get; set; }
    }

    public class SnackBarActionOptions
    {
        public Color ForegroundColor { get; set; }
        public Thickness Padding { get; set; }
        public Func<Task> Action { get; set; }
        public string Text { get; set; }
    }

    public class SnackBarOptions
    {
        public Color BackgroundColor { get; set; }
        public TimeSpan Duration { get; set; }
        public IEnumerable<SnackBarActionOptions> Actions { get; set; }
        public MessageOptions MessageOptions { get; set; }
    }
}

namespace Xamarin.CommunityToolkit.UI.Views
{
    public static class SnackBarHost
    {
        private static readonly object _lock = new object();
        private static TaskCompletionSource<bool> _pending;

        public static SnackBarOptions Current { get; private set; }

        /// <summary>
        /// Closes the bar shown now and completes its task: true when an action is given, which is then
        /// started (not awaited: it may wait for the person, e.g. an alert), false otherwise.
        /// </summary>
        public static void Dismiss(SnackBarActionOptions action)
        {
            if (Close(null, action != null))
            {
                action?.Action?.Invoke();
            }
        }

        internal static Task<bool> Show(SnackBarOptions options)
        {
            var pending = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_lock)
            {
                _pending?.TrySetResult(false);
                _pending = pending;
                Current = options;
            }

            Task.Delay(options.Duration).ContinueWith(t => Close(pending, false));
            return pending.Task;
        }

        private static bool Close(TaskCompletionSource<bool> only, bool result)
        {
            TaskCompletionSource<bool> pending;
            lock (_lock)
            {
                pending = _pending;
                if (pending == null || (only != null && only != pending))
                {
                    return false;
                }

                _pending = null;
                Current = null;
            }

            pending.TrySetResult(result);
            return true;
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        public static Task<bool> DisplaySnackBarAsync(this VisualElement visualElement, SnackBarOptions snackBarOptions)
            => SnackBarHost.Show(snackBarOptions);
    }
}

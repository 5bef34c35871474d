// The headless phone: starts the head's MainLauncher activity on a main thread of its own, waits until the
// app is quiet, shows the screen as text and carries out typed commands. Program and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Plugin.Media;
using Prism.Ioc;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AndroidHost
{
    public sealed partial class Device
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
        private static readonly TimeSpan OperationsGrace = TimeSpan.FromSeconds(3);
        private static readonly TimeSpan Cap = TimeSpan.FromSeconds(15);
        private static int _idleWorkers = int.MaxValue;

        private readonly List<object> _dialogs = new List<object>();
        private readonly List<string> _output = new List<string>();
        private MainLoop _loop;
        private Thread _thread;
        private Activity _activity;
        private string _photoSource;
        private TaskCompletionSource<string> _askedPath;
        private string _askedTitle;

        /// <summary>Gets whether the app has ended (quit, or the activity finished).</summary>
        public bool HasQuit => _loop == null || _activity?.IsFinishing == true;

        /// <summary>
        /// Starts the app as Android does: the MainLauncher activity of the head, OnCreate on the main thread. The
        /// device's data folder is read anew from ELVAREN_DATA.
        /// </summary>
        public void Start()
        {
            HttpTracker.Install();
            // The caller blocks a pool thread while it waits (so do test runners): the app's pool work is not to
            // wait for the pool to grow.
            ThreadPool.GetMinThreads(out var workers, out var ports);
            ThreadPool.SetMinThreads(Math.Max(workers, 16), ports);
            _loop = new MainLoop();
            DeviceHost.MainContext = _loop;
            DeviceHost.DataDirectory = null;
            DeviceHost.Output = line =>
            {
                lock (_output)
                {
                    _output.Add(line);
                }
            };
            DeviceHost.AskPath = AskPath;
            MediaHost.PhotoRequested += OnPhotoRequested;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => AddDialog(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => AddDialog(args));
            var activityType = Assembly.Load("Elvaren.Mobile.Droid").GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            _thread = new Thread(() => _loop.Run(() =>
            {
                _activity = (Activity)Activator.CreateInstance(activityType);
                _activity.PerformCreate(null);
            }))
            { IsBackground = true, Name = "main" };
            _thread.Start();
            OnMain(() => _activity);
        }

        /// <summary>Waits until the app is quiet and returns the screen as text.</summary>
        public string Screen()
        {
            WaitIdle();
            try
            {
                return OnMain(Render);
            }
            catch (Exception e)
            {
                return "! the screen cannot be shown: " + e;
            }
        }

        /// <summary>Carries out one command line (a blank one only waits), waits until the app is quiet and returns the new screen (or an error line).</summary>
        public string Run(string command)
        {
            var parts = (command ?? "quit").Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty;
            if (verb == "quit")
            {
                Stop();
                return "bye";
            }

            if (_lines == null || verb.Length == 0)
            {
                var screen = Screen();
                if (verb.Length == 0)
                {
                    return screen;
                }
            }

            lock (_output)
            {
                _output.Clear();
            }

            string error;
            try
            {
                error = OnMain(() => Execute(verb, parts));
            }
            catch (Exception e)
            {
                error = e.GetType().Name + ": " + e.Message;
            }

            return error != null ? "! " + error : Screen();
        }

        /// <summary>Gets the number of the first line of the last screen that contains text (0 when none does).</summary>
        public int Find(string text) => _lines?.FindIndex(l => l.Text.Contains(text, StringComparison.OrdinalIgnoreCase)) + 1 ?? 0;

        /// <summary>Closes the app as a person does (it goes to sleep) and ends the main thread.</summary>
        public void Stop()
        {
            if (_loop != null && !HasQuit)
            {
                OnMain(() =>
                {
                    PopupNavigation.Instance.PopAllAsync();
                    Application.Current?.SendSleep();
                    return 0;
                });
                WaitIdle();
            }

            // A snack bar shown now goes with the app (it is static: the next start would see it).
            SnackBarHost.Dismiss(null);
            MediaHost.PhotoRequested -= OnPhotoRequested;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            _loop?.Stop();
            _thread?.Join(TimeSpan.FromSeconds(5));
            if (DeviceHost.MainContext == _loop)
            {
                DeviceHost.MainContext = null;
            }

            _loop = null;
            Application.ClearCurrent();
        }

        private string Execute(string verb, string[] parts)
        {
            var argument = parts.Length > 1 ? string.Join(" ", parts.Skip(1)) : null;
            switch (verb)
            {
                case "tap":
                    var tapped = Line(parts.ElementAtOrDefault(1), out var error);
                    if (tapped?.Tap == null)
                    {
                        return error ?? $"{parts[1]} cannot be tapped";
                    }

                    Unfocus();
                    tapped.Tap();
                    return null;
                case "type":
                    var typed = Line(parts.ElementAtOrDefault(1), out error);
                    if (typed?.Type == null)
                    {
                        return error ?? $"{parts[1]} takes no text";
                    }

                    Unfocus();
                    typed.Type(parts.ElementAtOrDefault(2) ?? string.Empty);
                    return null;
                case "back":
                    Back();
                    return null;
                case "scan" when argument != null:
                    if (_scanners.Count == 0)
                    {
                        return "no scanner on screen";
                    }

                    return _scanners.Select(s => s.ScanFile(argument)).ToList().Any(r => r != null) ? null : "no code found in " + argument;
                case "photo" when argument != null:
                    return MediaHost.SupplyPhoto(argument) ? null : MediaHost.IsWaiting ? "no such file: " + argument : "no photo asked for";
                case "file" when argument != null:
                    var asked = Interlocked.Exchange(ref _askedPath, null);
                    asked?.SetResult(argument);
                    return asked == null ? "no file asked for" : null;
                case "net" when argument == "on" || argument == "off":
                    DeviceHost.SetNetworkAccess(argument == "on" ? NetworkAccess.Internet : NetworkAccess.None);
                    return null;
                default:
                    return "unknown command: " + string.Join(" ", parts) + " (tap N, type N TEXT, back, scan FILE, photo FILE, file FILE, net on|off, quit)";
            }
        }

        private ScreenLine Line(string number, out string error)
        {
            error = null;
            if (!int.TryParse(number, out var n) || n < 1 || n > _lines.Count)
            {
                error = $"no line {number} on screen";
                return null;
            }

            return _lines[n - 1];
        }

        // The device's back button: a dialog or an open choice is cancelled, an open menu closes, else the app goes back.
        private void Back()
        {
            var dialog = PendingDialog();
            if (dialog is AlertArguments alert)
            {
                alert.SetResult(false);
            }
            else if (dialog is ActionSheetArguments sheet)
            {
                sheet.SetResult(sheet.Cancel);
            }
            else if (_choice != null)
            {
                _choice = null;
            }
            else if (MediaHost.IsWaiting)
            {
                MediaHost.SupplyPhoto(null);
            }
            else if (Interlocked.Exchange(ref _askedPath, null) is TaskCompletionSource<string> asked)
            {
                asked.SetResult(null);
            }
            else if (FindPresentedFlyout() is FlyoutPage flyout)
            {
                flyout.IsPresented = false;
            }
            else
            {
                ContainerLocator.Container.Resolve<INavigationService>().GoBackAsync();
            }
        }

        private void OnPhotoRequested(string source) => _photoSource = source;

        // The file picker waits until the person names a file (file FILE) or goes back.
        private Task<string> AskPath(string title)
        {
            var asked = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            _askedTitle = title;
            Interlocked.Exchange(ref _askedPath, asked)?.TrySetResult(null);
            return asked.Task;
        }

        private void AddDialog(object dialog)
        {
            lock (_dialogs)
            {
                _dialogs.Add(dialog);
            }
        }

        private object PendingDialog()
        {
            lock (_dialogs)
            {
                _dialogs.RemoveAll(d => d is AlertArguments a ? a.Result.Task.IsCompleted : ((ActionSheetArguments)d).Result.Task.IsCompleted);
                return _dialogs.FirstOrDefault();
            }
        }

        private bool WaitsForPerson() => PendingDialog() != null || SnackBarHost.Current != null || MediaHost.IsWaiting || _askedPath != null;

        private static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available;
        }

        // Quiet: no work queued or running on the main thread or the thread pool, no HTTP request in flight, no
        // timer due soon, nothing new for a short while, and no async method still running unless the app waits
        // for the person.
        private void WaitIdle()
        {
            var start = DateTime.UtcNow;
            var poolActivity = DateTime.MinValue;
            var poolSettled = start;
            var wasPoolBusy = false;
            while (_loop != null && DateTime.UtcNow - start < Cap)
            {
                Thread.Sleep(20);
                var now = DateTime.UtcNow;
                // Thread-pool work (ContinueWith, ConfigureAwait(false) chains) is queued or keeps more workers busy
                // than when quiet (workers busy beyond the grace block for good: the test runner's); seen twice in a
                // row, as the runner's own short ticks are not.
                var busy = BusyWorkers();
                if (busy <= _idleWorkers || now - poolSettled > OperationsGrace)
                {
                    _idleWorkers = busy;
                    poolSettled = now;
                }

                var poolBusy = busy > _idleWorkers || ThreadPool.PendingWorkItemCount > 0;
                if (poolBusy && wasPoolBusy)
                {
                    poolActivity = now;
                }

                wasPoolBusy = poolBusy;

                if (_loop.IsBusy || HttpTracker.InFlight > 0)
                {
                    continue;
                }

                var last = new[] { _loop.LastActivity, HttpTracker.LastChange, poolActivity }.Max();
                if (now - last < Quiet || _loop.NextTimer - now < TimeSpan.FromSeconds(1))
                {
                    continue;
                }

                if (_loop.Operations > 0 && now - last < OperationsGrace && !WaitsForPerson())
                {
                    continue;
                }

                return;
            }
        }

        private T OnMain<T>(Func<T> func)
        {
            if (_loop == null)
            {
                throw new InvalidOperationException("The app is not running.");
            }

            var result = default(T);
            _loop.Send(_ => result = func(), null);
            return result;
        }
    }
}

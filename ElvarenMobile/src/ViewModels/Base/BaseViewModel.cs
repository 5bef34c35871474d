/*
 * Gives every view model the navigation, event and settings services taken from the app services
 * facade, loading flags the pages bind to, cached commands and RunSafe. Derived view models build
 * commands through CreateCommand inside property getters and hand their work to RunSafe. RunSafe
 * sets IsBusy or IsContentLoading while it awaits that work and turns any exception into a
 * snackbar message and an error report. Prism calls Initialize, OnNavigatedTo, OnNavigatedFrom and
 * Destroy, which derived classes override.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Exceptions;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.ViewModels.Base
{
    /// <summary>
    /// Base of every view model: the app's services, the loading flags, commands and safe runs.
    /// </summary>
    public class BaseViewModel : BindableBase, IInitialize, INavigationAware, IDestructible
    {
        #region --- Private members ---

        /// <summary>
        /// Compared case-insensitively with the stored system role, so "Admin" also matches.
        /// </summary>
        private const string AdminRole = "admin";

        /// <summary>
        /// Maps a command property's name to the one command built for it; GetCommand guards it
        /// with a lock.
        /// </summary>
        private readonly IDictionary<string, ICommand> _commands = new Dictionary<string, ICommand>();

        private string _title;
        private bool _isBusy;
        private bool _isNavigating;
        private bool _isContentLoading;
        private bool _isInForm;

        #endregion

        #region --- Public members ---

        public INavigationService NavigationService { get; }

        public IEventAggregator EventAggregator { get; }

        public ISettingsService SettingsService { get; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsNavigating
        {
            get => _isNavigating;
            set => SetProperty(ref _isNavigating, value);
        }

        public bool IsContentLoading
        {
            get => _isContentLoading;
            set => SetProperty(ref _isContentLoading, value);
        }

        /// <summary>
        /// True while a form page is shown.
        /// </summary>
        public bool IsInForm
        {
            get => _isInForm;
            set => SetProperty(ref _isInForm, value);
        }

        /// <summary>
        /// If the stored role is null, the comparison is false.
        /// </summary>
        public bool IsAdminUser => string.Equals(SettingsService.GetValue<string>(StorageKeys.SystemRole), AdminRole, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Back to the main page of the menu.
        /// </summary>
        public DelegateCommand ReturnCommand => CreateCommand(async () =>
        {
            // RunSafe sets IsBusy while the new root is opened.
            await RunSafe(NavigateToMainPage(), LoadingType.PageBusy);
        });

        /// <summary>
        /// Lets the user choose an option of the component from a searchable list; a picker also
        /// runs it without a component on every selection change, which does nothing.
        /// </summary>
        public DelegateCommand<OptionsComponent> DisplayListPopUpPage => CreateCommand<OptionsComponent>(async (component) =>
        {
            if (component == null)
            {
                return;
            }

            // Opened without a loading flag; a navigation failure becomes a message.
            await RunSafe(NavigationService.NavigateAsync("ListPopupPage", ("component", component)));
        });

        #endregion

        #region --- Constructor ---

        public BaseViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
        {
            NavigationService = appServicesFacade.NavigationService;
            EventAggregator = appServicesFacade.EventAggregator;
            SettingsService = appServicesFacade.SettingsService;
        }

        #endregion

        #region --- Navigation ---

        public virtual void Initialize(INavigationParameters parameters)
        {
            // App passes ShouldRestoreState when it opens the main route after a restart.
            if (parameters.TryGetValue<bool>("ShouldRestoreState", out var shouldRestore) && shouldRestore)
            {
                _ = RunSafe(RestoreState(parameters));
            }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual void Destroy()
        {
        }

        /// <summary>
        /// Does nothing by default; pages that can rebuild their state after a restart override it.
        /// </summary>
        protected virtual Task RestoreState(INavigationParameters parameters = null) => Task.CompletedTask;

        /// <summary>
        /// Opens the menu's main page as the new root.
        /// </summary>
        protected Task NavigateToMainPage() => NavigationService.NavigateAsync($"/MainMenuPage/NavigationPage/{GlobalSettings.Instance.MainPage}");

        #endregion

        #region --- Commands ---

        /// <summary>
        /// Commands are kept per property, since view models expose them through getters.
        /// </summary>
        protected DelegateCommand CreateCommand(Func<Task> execute, [CallerMemberName] string name = null)
        {
            // The wrapper awaits execute inside an async lambda, so the command hands nothing back
            // to its caller; exceptions from execute are not caught here.
            return GetCommand(name, () => new DelegateCommand(async () => await execute()));
        }

        protected DelegateCommand CreateCommand(Action execute, [CallerMemberName] string name = null)
        {
            return GetCommand(name, () => new DelegateCommand(execute));
        }

        protected DelegateCommand<T> CreateCommand<T>(Func<T, Task> execute, [CallerMemberName] string name = null)
        {
            return GetCommand(name, () => new DelegateCommand<T>(async parameter => await execute(parameter)));
        }

        protected DelegateCommand<T> CreateCommand<T>(Action<T> execute, [CallerMemberName] string name = null)
        {
            return GetCommand(name, () => new DelegateCommand<T>(execute));
        }

        /// <summary>
        /// The first call for a name runs create and stores the result; later calls for that name
        /// return the stored command, so create runs once per name. The cast assumes each name is
        /// always used with the same command type.
        /// </summary>
        private TCommand GetCommand<TCommand>(string name, Func<TCommand> create) where TCommand : ICommand
        {
            lock (_commands)
            {
                if (!_commands.TryGetValue(name, out var command))
                {
                    command = create();
                    _commands[name] = command;
                }

                return (TCommand)command;
            }
        }

        #endregion

        #region --- Safe runs ---

        /// <summary>
        /// Awaits the task with the loading flag of the type set; a failure is shown as a message
        /// and reported, never thrown.
        /// </summary>
        public async Task RunSafe(Task task, LoadingType loadingType = LoadingType.None)
        {
            // The caller created the task, so it may already be running before the flag is set;
            // RunSafe only awaits it.
            SetLoading(loadingType, true);
            try
            {
                await task;
            }
            catch (Exception exception)
            {
                // API failures show the status-code message and carry their error list as details;
                // any other exception shows its own message and no details.
                EventAggregator.GetEvent<MessageEvent>().Publish(new SnackBarContent
                {
                    Message = new Message(GetErrorMessage(exception), LogLevel.Error),
                    Details = (exception as ApiRequestException)?.Errors
                });
                // The report is sent after the message is published and before the flag is
                // cleared.
                await AppCenterHelper.TrackErrorAsync(exception, SettingsService);
            }
            finally
            {
                // Runs on success and failure alike, so a page does not stay busy after a failed
                // call.
                SetLoading(loadingType, false);
            }
        }

        private void SetLoading(LoadingType loadingType, bool value)
        {
            // LoadingType.None, or any other value, matches no case and leaves both flags
            // untouched.
            switch (loadingType)
            {
                case LoadingType.PageBusy:
                    IsBusy = value;
                    break;
                case LoadingType.ContentLoading:
                    IsContentLoading = value;
                    break;
            }
        }

        private static string GetErrorMessage(Exception exception)
        {
            return exception is ApiRequestException apiException
                ? apiException.GetStatusCodeErrorMessage()
                : exception.Message;
        }

        #endregion
    }
}

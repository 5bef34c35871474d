/*
 * Holds the looked-up code and a "TriggerScan" flag taken from navigation. Adding opens
 * ElementSavePage with the code, where it becomes the new element's Code value. Closing goes back
 * and, when the flag is set, publishes ToggleScannerEvent with true.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    /// <summary>
    /// No element has the looked-up code: an admin may add one with it, anyone may close and,
    /// when the lookup came from the scanner, scan again.
    /// </summary>
    public class NoElementResultPageViewModel : BaseViewModel
    {
        #region --- Private members ---

        private string _code;
        private bool _triggerScan;

        #endregion

        #region --- Public members ---

        public DelegateCommand AddCommand => CreateCommand(async () =>
        {
            // A missing "code" passes null, which leaves the new element without a code.
            await RunSafe(NavigationService.NavigateAsync("ElementSavePage", ("code", _code)), LoadingType.PageBusy);
        });

        public DelegateCommand CloseCommand => CreateCommand(async () =>
        {
            await RunSafe(ExecuteCloseCommand(), LoadingType.PageBusy);
        });

        #endregion

        #region --- Constructor ---

        public NoElementResultPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        #endregion

        #region --- Overrides ---

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            parameters.TryGetValue("code", out _code);
            // A missing "TriggerScan" leaves the flag false, so closing then only goes back.
            parameters.TryGetValue("TriggerScan", out _triggerScan);
        }

        #endregion

        #region --- Private helpers ---

        private async Task ExecuteCloseCommand()
        {
            await NavigationService.GoBackAsync();

            if (_triggerScan)
            {
                // Published only after the back navigation has completed.
                EventAggregator.GetEvent<ToggleScannerEvent>().Publish(true);
            }
        }

        #endregion
    }
}

using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Controls.Components.Base;
using Elvaren.Mobile.Helpers;
using Elvaren.Mobile.Models;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.ViewModels.Base
{
    /// <summary>
    /// Scanner screen. With a "component" parameter the scanned code fills that form field.
    /// </summary>
    public class BaseScannerPageViewModel : BaseViewModel
    {
        protected BaseComponent _component;

        public BaseScannerPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService)
            : base(appServicesFacade, pageDialogService)
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            if (parameters.TryGetValue<BaseComponent>("component", out var component))
            {
                _component = component;
            }
        }

        /// <summary>
        /// A code was recognised: the scan is signalled with a sound and announced to the app.
        /// </summary>
        protected virtual Task ExecuteScanResultCommand(ScannerResult result)
        {
            if (SettingsService.GetValue<bool>(StorageKeys.UseSoundEffects))
            {
                SoundHelper.PlaySound("scan.mp3");
            }

            EventAggregator.GetEvent<ScannerEvent>().Publish(new ScanDetails(result.Text));
            return Task.CompletedTask;
        }
    }
}

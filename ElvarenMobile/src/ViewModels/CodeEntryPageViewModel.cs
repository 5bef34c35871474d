/*
 * Code-entry page view model that inherits all of its behaviour from BaseCodeEntryViewModel except
 * what happens on leaving the page, where it publishes ToggleScannerEvent with the value true.
 */
using Prism.Navigation;
using Prism.Services;
using Elvaren.Mobile.Common;
using Elvaren.Mobile.Models.Events;
using Elvaren.Mobile.Services.Base;
using Elvaren.Mobile.Services.Element;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels
{
    public class CodeEntryPageViewModel : BaseCodeEntryViewModel
    {
        public CodeEntryPageViewModel(IAppServicesFacade appServicesFacade
            , IElementService elementService
            , IPageDialogService pageDialogService)
            : base(appServicesFacade, elementService, pageDialogService)
        {
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // This runs on every navigation away, whatever the parameters hold, and the parameters
            // are never read.
            EventAggregator.GetEvent<ToggleScannerEvent>()
                .Publish(true);
        }
    }
}

/*
 * Backs the about page with no behaviour of its own, passing the services facade and dialog
 * service straight to BaseViewModel.
 */
using Elvaren.Mobile.Services.Base;
using Prism.Services;
using Elvaren.Mobile.ViewModels.Base;

namespace Elvaren.Mobile.ViewModels.Customer
{
    public class Ess2AboutPageViewModel : BaseViewModel
    {
        public Ess2AboutPageViewModel(IAppServicesFacade appServicesFacade, IPageDialogService pageDialogService) : base(appServicesFacade, pageDialogService)
        {

        }
    }
}

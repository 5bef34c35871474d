/*
 * Base of the services: it keeps the shared facade for subclasses and reports whether the device
 * currently has internet access.
 */
using Xamarin.Essentials;

namespace Elvaren.Mobile.Services.Base
{
    public class BaseService
    {
        protected readonly IAppServicesFacade _appServicesFacade;

        public BaseService(IAppServicesFacade appServicesFacade)
        {
            _appServicesFacade = appServicesFacade;
        }

        protected bool IsConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;
    }
}

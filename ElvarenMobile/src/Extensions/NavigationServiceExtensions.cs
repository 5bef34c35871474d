using System.Threading.Tasks;
using Prism.Navigation;
using Xamarin.Essentials;

namespace Elvaren.Mobile.Extensions
{
    public static class NavigationServiceExtensions
    {
        /// <summary>
        /// Navigates from a worker thread, e.g. after a service call.
        /// </summary>
        public static Task NavigateOnMainThreadAsync(this INavigationService navigationService, string name, params (string Key, object Value)[] parameters)
        {
            return MainThread.InvokeOnMainThreadAsync(() => navigationService.NavigateAsync(name, parameters));
        }
    }
}

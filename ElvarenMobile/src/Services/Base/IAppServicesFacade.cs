/*
 * Bundles the settings, event aggregator, cache and navigation services into one object, which
 * BaseService stores for its subclasses.
 */
using Prism.Events;
using Prism.Navigation;
using Elvaren.Mobile.Services.Settings;

namespace Elvaren.Mobile.Services.Base
{
    /// <summary>
    /// The services every view model and service needs, in one constructor argument.
    /// </summary>
    public interface IAppServicesFacade
    {
        ISettingsService SettingsService { get; }
        IEventAggregator EventAggregator { get; }
        /// <summary>
        /// This is the cache that RequestManager writes query results to and that OperationService
        /// clears after a submit.
        /// </summary>
        ICacheService Cache { get; }
        INavigationService NavigationService { get; }
    }

    /// <summary>
    /// Holds the four services passed to the constructor in get-only properties, so they cannot be
    /// replaced after construction.
    /// </summary>
    public class AppServicesFacade : IAppServicesFacade
    {
        public AppServicesFacade(ISettingsService settingsService, IEventAggregator eventAggregator, ICacheService cache, INavigationService navigationService)
        {
            SettingsService = settingsService;
            EventAggregator = eventAggregator;
            Cache = cache;
            NavigationService = navigationService;
        }

        public ISettingsService SettingsService { get; }
        public IEventAggregator EventAggregator { get; }
        public ICacheService Cache { get; }
        public INavigationService NavigationService { get; }
    }
}

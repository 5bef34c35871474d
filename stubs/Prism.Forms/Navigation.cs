// Stands in for Prism 8 (Prism.Forms application and navigation, Prism.Core parameters, and the popup
// navigation of Prism.Plugin.Popups), which is not served here. Pages are created through the container,
// placed on the Xamarin.Forms stacks (MainPage, Flyout detail, NavigationPage, modal stack, popup stack)
// and told of navigation in Prism's order. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        private readonly IContainerExtension _container;

        protected PrismApplicationBase(IPlatformInitializer initializer)
        {
            var container = CreateContainerExtension();
            ContainerLocator.SetContainerExtension(() => container);
            _container = ContainerLocator.Current;

            // Only these services are registered here, while Prism's application also registers
            // others such as IDialogService, IDeviceService and IModuleManager.
            _container.RegisterSingleton<IEventAggregator, EventAggregator>();
            _container.RegisterSingleton<IPageDialogService, PageDialogService>();
            _container.Register<INavigationService, PageNavigationService>();
            _container.RegisterForNavigation<NavigationPage>();

            initializer?.RegisterTypes(_container);
            RegisterTypes(_container);

            NavigationService = _container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container => _container;

        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }
}

namespace Prism.Navigation
{
    #region --- Parameters and results ---

    /// <summary>
    /// No navigation mode (new or back) is stored in the parameters, so unlike Prism there is
    /// nothing for GetNavigationMode to read.
    /// </summary>
    public interface INavigationParameters : IParameters
    {
    }

    /// <summary>
    /// Prism's NavigationParameters also parses a query string in a constructor and has an indexer,
    /// Count and Keys, but this stub has none of them.
    /// </summary>
    public class NavigationParameters : INavigationParameters
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value)
        {
            _entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return _entries.Any(e => e.Key == key);
        }

        public T GetValue<T>(string key)
        {
            return TryGetValue(key, out T value) ? value : default;
        }

        /// <summary>True when the key is there and its value is null or converts to <typeparamref name="T"/>.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;
            foreach (var entry in _entries.Where(e => e.Key == key))
            {
                if (entry.Value == null || entry.Value is T)
                {
                    value = (T)entry.Value;
                    return true;
                }

                try
                {
                    var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                    if (type.IsEnum)
                    {
                        value = (T)(entry.Value is string text ? Enum.Parse(type, text, true) : Enum.ToObject(type, entry.Value));
                        return true;
                    }

                    if (entry.Value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                    {
                        value = (T)Convert.ChangeType(entry.Value, type, System.Globalization.CultureInfo.InvariantCulture);
                        return true;
                    }
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
                {
                }
            }

            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface INavigationResult
    {
        bool Success { get; }

        Exception Exception { get; }
    }

    internal sealed class NavigationResult : INavigationResult
    {
        public NavigationResult(Exception exception = null)
        {
            Exception = exception;
        }

        public bool Success => Exception == null;

        public Exception Exception { get; }
    }

    #endregion

    #region --- Lifecycle ---

    /// <summary>
    /// Prism's IConfirmNavigation and IConfirmNavigationAsync are not offered here, so no page or
    /// view model can veto a navigation.
    /// </summary>
    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface IInitializeAsync
    {
        Task InitializeAsync(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatedAware
    {
    }

    public interface IDestructible
    {
        void Destroy();
    }

    #endregion

    #region --- Navigation service ---

    public interface INavigationService
    {
        /// <summary>
        /// Prism also navigates by Uri and has GoBackToRootAsync, but neither exists in this stub.
        /// </summary>
        Task<INavigationResult> GoBackAsync();

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);

        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated);
    }

    public static class INavigationServiceExtensions
    {
        public static Task<INavigationResult> NavigateAsync(this INavigationService navigationService, string name, params (string Key, object Value)[] parameters)
        {
            var navigationParameters = new NavigationParameters();
            foreach (var (key, value) in parameters)
            {
                navigationParameters.Add(key, value);
            }

            return navigationService.NavigateAsync(name, navigationParameters);
        }
    }

    /// <summary>
    /// Navigates from its page; without a page (the application's service) from the top page on screen.
    /// </summary>
    public sealed class PageNavigationService : INavigationService
    {
        private static readonly ConditionalWeakTable<Page, PageNavigationService> PageServices = new ConditionalWeakTable<Page, PageNavigationService>();

        private readonly IContainerProvider _container;
        private Page _page;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        /// <summary>The service bound to <paramref name="page"/>, made on first use.</summary>
        internal static PageNavigationService For(Page page)
        {
            return PageServices.GetValue(page, p => new PageNavigationService(ContainerLocator.Container) { _page = p });
        }

        #region --- INavigationService ---

        public Task<INavigationResult> GoBackAsync()
        {
            return GoBackAsync(null);
        }

        public Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            return Run(() => GoBack(parameters ?? new NavigationParameters()));
        }

        public Task<INavigationResult> NavigateAsync(string name)
        {
            return NavigateAsync(name, null, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            return NavigateAsync(name, parameters, null, true);
        }

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated)
        {
            // The animated flag is ignored and every push, pop and replacement runs without
            // animation, while Prism passes the flag on to Xamarin.Forms.
            return Run(() => Navigate(name, parameters ?? new NavigationParameters(), useModalNavigation));
        }

        #endregion

        #region --- Navigation ---

        private static async Task<INavigationResult> Run(Func<Task> navigation)
        {
            try
            {
                await navigation();
                return new NavigationResult();
            }
            catch (Exception e)
            {
                return new NavigationResult(e);
            }
        }

        private async Task Navigate(string route, INavigationParameters parameters, bool? useModalNavigation)
        {
            // Only '/' splits the route here. Prism also reads a '?key=value' part of a segment as
            // parameters, while this stub keeps that text in the page name, so the lookup in Build
            // fails.
            var segments = new Queue<string>(route.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            if (segments.Count == 0)
            {
                throw new ArgumentException("The navigation route is empty.", nameof(route));
            }

            var source = _page ?? Screen.TopPage();
            if (route.StartsWith("/") || source == null)
            {
                await NavigateAbsolute(segments, parameters);
            }
            else
            {
                await NavigateRelative(source, segments, parameters, useModalNavigation);
            }
        }

        private async Task NavigateAbsolute(Queue<string> segments, INavigationParameters parameters)
        {
            var left = Screen.TopPage();
            var removed = Screen.PopupsAndModals();
            var created = new List<Page>();
            var root = await Build(segments, parameters, created);

            await PopupNavigation.Instance.PopAllAsync(false);
            var application = Application.Current;
            while (application.MainPage?.Navigation.ModalStack.Count > 0)
            {
                await application.MainPage.Navigation.PopModalAsync(false);
            }

            removed.AddRange(Screen.AllPages(application.MainPage));
            application.MainPage = root;
            Screen.Notify(left, removed, created, parameters);

            if (segments.Count > 0)
            {
                await NavigateRelative(Screen.Leaf(root), segments, parameters, null);
            }
        }

        private async Task NavigateRelative(Page source, Queue<string> segments, INavigationParameters parameters, bool? useModalNavigation)
        {
            var left = Screen.TopPage();
            var removed = new List<Page>();

            // "../" takes away the page navigated from (and one more page below it for each further "../").
            var replaced = new List<Page>();
            while (segments.Count > 0 && segments.Peek() == "..")
            {
                segments.Dequeue();
                if (source is PopupPage popup)
                {
                    await PopupNavigation.Instance.RemovePageAsync(popup, false);
                    removed.Add(popup);
                    source = Screen.TopPage();
                }
                else if (source.Parent is NavigationPage owner)
                {
                    var stack = owner.Navigation.NavigationStack.ToList();
                    var index = replaced.Count == 0 ? stack.IndexOf(source) : stack.IndexOf(replaced[replaced.Count - 1]) - 1;
                    if (index >= 0)
                    {
                        replaced.Add(stack[index]);
                    }
                }
                else if (Application.Current.MainPage?.Navigation.ModalStack.Contains(Screen.RootOf(source)) == true)
                {
                    removed.AddRange(Screen.AllPages(await Application.Current.MainPage.Navigation.PopModalAsync(false)));
                    source = Screen.TopPage();
                }
                else
                {
                    await NavigateAbsolute(segments, parameters);
                    return;
                }
            }

            if (segments.Count == 0)
            {
                return;
            }

            var created = new List<Page>();
            var root = await Build(segments, parameters, created);
            var flyout = source as FlyoutPage ?? (source.Parent is FlyoutPage parent && parent.Flyout == source ? parent : null);
            var application = Application.Current;

            if (root is PopupPage newPopup)
            {
                await PopupNavigation.Instance.PushAsync(newPopup);
            }
            else
            {
                if (source is PopupPage)
                {
                    // A full page closes the popups it is navigated to from.
                    removed.AddRange(PopupNavigation.Instance.PopupStack.Reverse());
                    await PopupNavigation.Instance.PopAllAsync(false);
                    source = Screen.TopPage();
                    flyout = source as FlyoutPage;
                }

                var navigationPage = source as NavigationPage ?? source?.Parent as NavigationPage;
                if (useModalNavigation != true && flyout != null)
                {
                    removed.AddRange(Screen.AllPages(flyout.Detail));
                    flyout.Detail = root;
                    flyout.IsPresented = false;
                }
                else if (useModalNavigation != true && navigationPage != null && !(root is NavigationPage))
                {
                    await navigationPage.PushAsync(root, false);
                }
                else if (application.MainPage == null)
                {
                    application.MainPage = root;
                }
                else
                {
                    await application.MainPage.Navigation.PushModalAsync(root, false);
                }
            }

            foreach (var page in replaced.Where(p => p.Parent is NavigationPage))
            {
                ((NavigationPage)page.Parent).Navigation.RemovePage(page);
                removed.Add(page);
            }

            Screen.Notify(left, removed, created, parameters);

            if (segments.Count > 0)
            {
                await NavigateRelative(Screen.Leaf(root), segments, parameters, null);
            }
        }

        private async Task GoBack(INavigationParameters parameters)
        {
            var source = _page ?? Screen.TopPage() ?? throw new InvalidOperationException("No page is shown.");
            var navigation = Application.Current.MainPage.Navigation;
            var navigationPage = source as NavigationPage ?? source.Parent as NavigationPage;
            Page removedRoot;

            if (source is PopupPage popup && PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                removedRoot = popup;
                await PopupNavigation.Instance.RemovePageAsync(popup, false);
            }
            else if (navigationPage != null && navigationPage.Navigation.NavigationStack.Count > 1)
            {
                removedRoot = navigationPage.CurrentPage;
                await navigationPage.PopAsync(false);
            }
            else if (navigation.ModalStack.Count > 0 && navigation.ModalStack.Contains(Screen.RootOf(source)))
            {
                removedRoot = navigation.ModalStack[navigation.ModalStack.Count - 1];
                await navigation.PopModalAsync(false);
            }
            else
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }

            var removed = Screen.AllPages(removedRoot);
            Screen.Notify(Screen.Leaf(removedRoot), removed, new[] { Screen.TopPage() }, parameters);
        }

        /// <summary>Creates the pages of the first segments: a NavigationPage takes all that follow, a FlyoutPage the next as its detail.</summary>
        private async Task<Page> Build(Queue<string> segments, INavigationParameters parameters, List<Page> created)
        {
            var name = segments.Dequeue();
            if (!NavigationRegistry.TryGet(name, out var type))
            {
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            }

            // NavigationPage is made empty: its constructor taking a root page is not for the container.
            var page = typeof(NavigationPage).IsAssignableFrom(type) ? (Page)Activator.CreateInstance(type) : (Page)_container.Resolve(type);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
            {
                ViewModelLocator.SetAutowireViewModel(page, true);
            }

            created.Add(page);
            await Screen.Initialize(page, parameters);

            if (page is NavigationPage navigationPage)
            {
                while (segments.Count > 0)
                {
                    await navigationPage.PushAsync(await Build(segments, parameters, created), false);
                }
            }
            else if (page is FlyoutPage flyout && segments.Count > 0)
            {
                flyout.Detail = await Build(segments, parameters, created);
            }

            return page;
        }

        #endregion
    }

    internal static class NavigationRegistry
    {
        private static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        public static void Register(string name, Type type)
        {
            lock (Pages)
            {
                Pages[name] = type;
            }
        }

        public static bool TryGet(string name, out Type type)
        {
            lock (Pages)
            {
                return Pages.TryGetValue(name, out type);
            }
        }
    }

    /// <summary>What is on screen, and the lifecycle calls on pages and their view models.</summary>
    internal static class Screen
    {
        /// <summary>The top popup, else the current page of the top modal, else that of MainPage.</summary>
        public static Page TopPage()
        {
            var popups = PopupNavigation.Instance.PopupStack;
            return popups.Count > 0 ? popups[popups.Count - 1] : Leaf(Root());
        }

        public static Page Root()
        {
            var main = Application.Current?.MainPage;
            var modals = main?.Navigation.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : main;
        }

        public static Page RootOf(Element element)
        {
            while (element?.Parent is Page parent)
            {
                element = parent;
            }

            return element as Page;
        }

        public static Page PageOf(Element element)
        {
            while (element != null && !(element is Page))
            {
                element = element.Parent;
            }

            return element as Page;
        }

        public static Page Leaf(Page page)
        {
            switch (page)
            {
                case FlyoutPage flyout when flyout.Detail != null:
                    return Leaf(flyout.Detail);
                case NavigationPage navigationPage when navigationPage.CurrentPage != null:
                    return Leaf(navigationPage.CurrentPage);
                default:
                    return page;
            }
        }

        /// <summary>All pages inside <paramref name="page"/>, innermost first.</summary>
        public static List<Page> AllPages(Page page)
        {
            var pages = new List<Page>();
            switch (page)
            {
                case null:
                    return pages;
                case FlyoutPage flyout:
                    pages.AddRange(AllPages(flyout.Detail));
                    pages.AddRange(AllPages(flyout.Flyout));
                    break;
                case NavigationPage navigationPage:
                    foreach (var child in navigationPage.Navigation.NavigationStack.Reverse())
                    {
                        pages.AddRange(AllPages(child));
                    }

                    break;
            }

            pages.Add(page);
            return pages;
        }

        public static List<Page> PopupsAndModals()
        {
            var pages = PopupNavigation.Instance.PopupStack.Reverse().Cast<Page>().ToList();
            var modals = Application.Current?.MainPage?.Navigation.ModalStack ?? new List<Page>();
            foreach (var modal in modals.Reverse())
            {
                pages.AddRange(AllPages(modal));
            }

            return pages;
        }

        public static async Task Initialize(Page page, INavigationParameters parameters)
        {
            foreach (var target in Targets(page))
            {
                (target as IInitialize)?.Initialize(parameters);
                if (target is IInitializeAsync initializeAsync)
                {
                    await initializeAsync.InitializeAsync(parameters);
                }
            }
        }

        /// <summary>OnNavigatedFrom on the page left and the pages removed, OnNavigatedTo on the pages shown, then Destroy on the removed.</summary>
        public static void Notify(Page left, IEnumerable<Page> removed, IEnumerable<Page> shown, INavigationParameters parameters)
        {
            var removedPages = removed.Distinct().ToList();
            foreach (var page in new[] { left }.Concat(removedPages).Where(p => p != null).Distinct())
            {
                foreach (var target in Targets(page))
                {
                    (target as INavigatedAware)?.OnNavigatedFrom(parameters);
                }
            }

            foreach (var page in shown.Where(p => p != null))
            {
                foreach (var target in Targets(page))
                {
                    (target as INavigatedAware)?.OnNavigatedTo(parameters);
                }
            }

            foreach (var page in removedPages)
            {
                foreach (var target in Targets(page))
                {
                    (target as IDestructible)?.Destroy();
                }
            }
        }

        /// <summary>The page and its own view model (not one inherited from the page holding it).</summary>
        private static IEnumerable<object> Targets(Page page)
        {
            yield return page;
            var viewModel = page.BindingContext;
            if (viewModel != null && viewModel != page && viewModel != (page.Parent as BindableObject)?.BindingContext)
            {
                yield return viewModel;
            }
        }
    }

    #endregion
}

namespace Prism.Services
{
    /// <summary>
    /// Prism's dialog service also offers action sheets built from IActionSheetButton and overloads
    /// that take a FlowDirection, but this interface has only these three methods.
    /// </summary>
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>Shows dialogs on the top page on screen; Xamarin.Forms hands them on through MessagingCenter.</summary>
    public sealed class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return Top().DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return Top().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return Top().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }

        private static Page Top()
        {
            return Screen.TopPage() ?? throw new InvalidOperationException("No page is shown.");
        }
    }
}

// Stands in for Prism 8 (Prism.Core's Mvvm, Events and Commands; Prism.Forms' view-model locator, behaviours
// and XAML navigation extensions), which is not served here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Prism also has an overload that takes an onChanged callback and runs it after the value
        /// is stored, but this stub has none.
        /// </summary>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// AutowireViewModel = true sets the view's BindingContext to its view model: the registered one, else
    /// X.Views.[Sub.]NamePage → X.ViewModels.[Sub.]NamePageViewModel, resolved with the page's navigation service.
    /// </summary>
    public static class ViewModelLocator
    {
        private static readonly Dictionary<Type, Type> ViewModels = new Dictionary<Type, Type>();

        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireViewModelChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable)
        {
            return (bool?)bindable.GetValue(AutowireViewModelProperty);
        }

        public static void SetAutowireViewModel(BindableObject bindable, bool? value)
        {
            bindable.SetValue(AutowireViewModelProperty, value);
        }

        internal static void Register(Type viewType, Type viewModelType)
        {
            lock (ViewModels)
            {
                ViewModels[viewType] = viewModelType;
            }
        }

        private static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var container = ContainerLocator.Container;
            var viewModelType = (bool?)newValue == true && container != null ? FindViewModelType(bindable.GetType()) : null;
            if (viewModelType == null)
            {
                return;
            }

            var navigationService = bindable is Page page ? PageNavigationService.For(page) : container.Resolve<INavigationService>();
            bindable.BindingContext = container.Resolve(viewModelType, (typeof(INavigationService), navigationService));
        }

        private static Type FindViewModelType(Type viewType)
        {
            lock (ViewModels)
            {
                if (ViewModels.TryGetValue(viewType, out var registered))
                {
                    return registered;
                }
            }

            var name = viewType.FullName?.Replace(".Views.", ".ViewModels.");
            return name == viewType.FullName ? null : viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
        }
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var pubSubEvent))
                {
                    _events[typeof(TEventType)] = pubSubEvent = new TEventType();
                }

                return (TEventType)pubSubEvent;
            }
        }
    }

    public sealed class SubscriptionToken
    {
    }

    /// <summary>Keeps its subscribers strongly and calls them on the publisher's thread.</summary>
    public abstract class EventBase
    {
        private readonly List<(SubscriptionToken Token, Delegate Action)> _subscriptions = new List<(SubscriptionToken, Delegate)>();

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (_subscriptions)
            {
                _subscriptions.Add((token, action ?? throw new ArgumentNullException(nameof(action))));
            }

            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(s => s.Action.Equals(action));
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        protected IEnumerable<TAction> Subscribers<TAction>() where TAction : Delegate
        {
            lock (_subscriptions)
            {
                return _subscriptions.Select(s => (TAction)s.Action).ToList();
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Only the plain Subscribe exists here, while Prism's overloads also take a ThreadOption,
        /// a keep-alive flag and a filter.
        /// </summary>
        public SubscriptionToken Subscribe(Action action)
        {
            return InternalSubscribe(action);
        }

        public virtual void Unsubscribe(Action subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual void Publish()
        {
            foreach (var subscriber in Subscribers<Action>())
            {
                subscriber();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return InternalSubscribe(action);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public virtual void Publish(TPayload payload)
        {
            foreach (var subscriber in Subscribers<Action<TPayload>>())
            {
                subscriber(payload);
            }
        }
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // Handlers run on the calling thread here, while Prism posts the event to the
            // synchronization context it captured when the command was created.
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);
    }

    /// <summary>
    /// Prism's ObservesProperty, ObservesCanExecute and IsActive are absent from this stub.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _executeMethod;
        private readonly Func<bool> _canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            _executeMethod();
        }

        public bool CanExecute()
        {
            return _canExecuteMethod();
        }

        protected override void Execute(object parameter)
        {
            Execute();
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _executeMethod;
        private readonly Func<T, bool> _canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter)
        {
            _executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return _canExecuteMethod(parameter);
        }

        protected override void Execute(object parameter)
        {
            Execute(Cast(parameter));
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute(Cast(parameter));
        }

        /// <summary>
        /// Prism's DelegateCommand&lt;T&gt; rejects a non-nullable value type for T in its
        /// constructor and casts the parameter directly, while this stub accepts any T and converts
        /// a parameter of another type: the string "3" becomes 3 for an int through
        /// Convert.ChangeType with the invariant culture, and "Red" becomes an enum member through
        /// a case-sensitive Enum.Parse.
        /// </summary>
        private static T Cast(object parameter)
        {
            if (parameter == null || parameter is T)
            {
                return (T)parameter;
            }

            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, parameter.ToString()) : Convert.ChangeType(parameter, type, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

namespace Prism.Behaviors
{
    /// <summary>A behaviour that takes the BindingContext of the element it is attached to.</summary>
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnAssociatedBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.BindingContextChanged -= OnAssociatedBindingContextChanged;
            AssociatedObject = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnAssociatedBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = AssociatedObject.BindingContext;
        }
    }

    /// <summary>Executes Command when the named event of the element is raised (parameter: CommandParameter, else the event args).</summary>
    public class EventToCommandBehavior : BehaviorBase<BindableObject>
    {
        /// <summary>
        /// Prism's EventArgsParameterPath, EventArgsConverter and EventArgsConverterParameter are
        /// absent, so the event args reach the command unchanged.
        /// </summary>
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(BindableObject bindable)
        {
            base.OnAttachedTo(bindable);
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, typeof(EventToCommandBehavior).GetMethod(nameof(OnEventRaised), BindingFlags.NonPublic | BindingFlags.Instance));
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(BindableObject bindable)
        {
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEventRaised(object sender, EventArgs eventArgs)
        {
            // The element may raise the event while it takes a new binding context, before passing it on.
            BindingContext = AssociatedObject?.BindingContext;
            var parameter = CommandParameter ?? (eventArgs == EventArgs.Empty ? null : eventArgs);
            if (Command?.CanExecute(parameter) == true)
            {
                Command.Execute(parameter);
            }
        }
    }
}

namespace Prism.Navigation.Xaml
{
    public class NavigationParameter : BindableObject
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(NavigationParameter));

        public string Key { get; set; }

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }

    /// <summary>A command that navigates from the page holding the element it is set on.</summary>
    public abstract class NavigationExtensionBase : IMarkupExtension<ICommand>, ICommand
    {
        private Element _target;

        /// <summary>
        /// CanExecute always returns true and these accessors do nothing, while Prism returns false
        /// during a navigation the extension started and raises CanExecuteChanged around it, and
        /// also offers Animated and UseModalNavigation, which are absent here.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public async void Execute(object parameter)
        {
            var page = Screen.PageOf(_target);
            var navigationService = page != null ? PageNavigationService.For(page) : ContainerLocator.Container.Resolve<INavigationService>();
            await Navigate(navigationService, parameter, _target?.BindingContext);
        }

        protected abstract System.Threading.Tasks.Task Navigate(INavigationService navigationService, object parameter, object bindingContext);
    }

    public class GoBackExtension : NavigationExtensionBase
    {
        protected override System.Threading.Tasks.Task Navigate(INavigationService navigationService, object parameter, object bindingContext)
        {
            // The command parameter is dropped here, while Prism's GoBackExtension passes it on as
            // navigation parameters.
            return navigationService.GoBackAsync();
        }
    }

    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : NavigationExtensionBase
    {
        public string Name { get; set; }

        /// <summary>The parameter may be a NavigationParameter, a collection of them, or navigation parameters.</summary>
        protected override System.Threading.Tasks.Task Navigate(INavigationService navigationService, object parameter, object bindingContext)
        {
            var parameters = parameter as INavigationParameters ?? new NavigationParameters();
            var items = parameter is NavigationParameter single ? new[] { single } : (parameter as IEnumerable)?.OfType<NavigationParameter>();
            foreach (var item in items ?? Enumerable.Empty<NavigationParameter>())
            {
                // A parameter set as a property value has no inherited binding context: it takes the element's.
                item.BindingContext ??= bindingContext;
                parameters.Add(item.Key, item.Value);
            }

            return navigationService.NavigateAsync(Name, parameters);
        }
    }
}

namespace Prism.Collections
{
    // Prism has no such namespace; the app imports it, so it holds this one type.
    internal static class NamespaceMarker
    {
    }
}

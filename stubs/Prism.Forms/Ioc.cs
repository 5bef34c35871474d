// Stands in for Prism 8 (Prism.Core's Prism.Ioc and Prism.DryIoc.Forms), which is not served here: a small
// container reached only through Prism's interfaces (constructor injection, singletons, Lazy<T>/Func<T>,
// concrete types without registration, per-resolution overrides). No DryIoc type is exposed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// This interface has only the two Resolve forms, while Prism's also resolves by registration
    /// name.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>
    /// Only these three registration forms exist, none of them named, while Prism's registry also
    /// has named, scoped and factory registrations, RegisterMany and IsRegistered.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry registry)
        {
            return registry.Register(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        {
            return registry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            return registry.RegisterInstance(typeof(T), instance);
        }

        /// <summary>Makes the page reachable by navigation under <paramref name="name"/> (default: its class name).</summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            // The registry argument is ignored: the page goes into a static name table that the
            // navigation service reads, whereas Prism registers the page in the container under
            // that name.
            NavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            NavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
        }
    }

    public static class ContainerLocator
    {
        private static Func<IContainerExtension> _factory;
        private static IContainerExtension _current;

        public static IContainerExtension Current => _current ??= _factory?.Invoke();

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            _factory = factory;
            _current = null;
        }
    }
}

namespace Prism.DryIoc
{
    public class DryIocContainerExtension : IContainerExtension
    {
        #region --- Private members ---

        private sealed class Registration
        {
            public Type Type;
            public bool IsSingleton;
            public bool IsCreated;
            public object Instance;
        }

        private static readonly (Type Type, object Instance)[] NoOverrides = new (Type, object)[0];

        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();

        #endregion

        #region --- Constructor ---

        public DryIocContainerExtension()
        {
            RegisterInstance(typeof(IContainerExtension), this);
            RegisterInstance(typeof(IContainerProvider), this);
            RegisterInstance(typeof(IContainerRegistry), this);
        }

        #endregion

        #region --- IContainerRegistry ---

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            return Add(type, new Registration { Type = type, IsSingleton = true, IsCreated = true, Instance = instance });
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            return Add(from, new Registration { Type = to, IsSingleton = true });
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            return Add(from, new Registration { Type = to });
        }

        #endregion

        #region --- IContainerProvider ---

        public object Resolve(Type type)
        {
            return Get(type, NoOverrides);
        }

        /// <summary>The given instances stand for their service types everywhere in this one resolution (singletons excepted).</summary>
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            return Get(type, parameters ?? NoOverrides);
        }

        #endregion

        #region --- Private helpers ---

        private IContainerRegistry Add(Type type, Registration registration)
        {
            lock (_registrations)
            {
                _registrations[type] = registration;
            }

            return this;
        }

        private Registration Find(Type type)
        {
            lock (_registrations)
            {
                return _registrations.TryGetValue(type, out var registration) ? registration : null;
            }
        }

        private object Get(Type type, (Type Type, object Instance)[] overrides)
        {
            foreach (var item in overrides)
            {
                if (item.Type == type)
                {
                    return item.Instance;
                }
            }

            var registration = Find(type);
            if (registration != null)
            {
                if (!registration.IsSingleton)
                {
                    return Create(registration.Type, overrides);
                }

                lock (registration)
                {
                    if (!registration.IsCreated)
                    {
                        registration.Instance = Create(registration.Type, NoOverrides);
                        registration.IsCreated = true;
                    }

                    return registration.Instance;
                }
            }

            if (IsLazyOrFunc(type))
            {
                var name = type.GetGenericTypeDefinition() == typeof(Lazy<>) ? nameof(MakeLazy) : nameof(MakeFunc);
                return GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(type.GetGenericArguments())
                    .Invoke(this, new object[] { overrides });
            }

            if (IsConstructible(type))
            {
                return Create(type, overrides);
            }

            // Prism 8 reports a failed resolution as a ContainerResolutionException, while this
            // stub throws InvalidOperationException here and in Create.
            throw new InvalidOperationException($"Unable to resolve {type.FullName}: it is not registered.");
        }

        private Lazy<T> MakeLazy<T>((Type Type, object Instance)[] overrides)
        {
            return new Lazy<T>(() => (T)Get(typeof(T), overrides));
        }

        private Func<T> MakeFunc<T>((Type Type, object Instance)[] overrides)
        {
            return () => (T)Get(typeof(T), overrides);
        }

        private object Create(Type type, (Type Type, object Instance)[] overrides)
        {
            // The greediest constructor whose parameters can all be given.
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, overrides)))
                ?? throw new InvalidOperationException($"Unable to resolve {type.FullName}: no constructor has parameters that all resolve.");

            var arguments = constructor.GetParameters()
                .Select(p => !p.HasDefaultValue || CanResolve(p.ParameterType, overrides) ? Get(p.ParameterType, overrides) : p.DefaultValue)
                .ToArray();

            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private bool CanResolve(Type type, (Type Type, object Instance)[] overrides)
        {
            return overrides.Any(o => o.Type == type) || Find(type) != null || IsLazyOrFunc(type) || IsConstructible(type);
        }

        private static bool IsLazyOrFunc(Type type)
        {
            return type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Lazy<>) || type.GetGenericTypeDefinition() == typeof(Func<>));
        }

        private static bool IsConstructible(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsArray && !type.ContainsGenericParameters
                && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructors().Length > 0;
        }

        #endregion
    }
}

// Stand-in for FreshMvvm (not served here): the members FenraLix calls. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FreshMvvm
{
    /// <summary>
    /// The app-wide container (FreshIOC.Container).
    /// </summary>
    public static class FreshIOC
    {
        public static FreshIOCContainer Container { get; } = new FreshIOCContainer();
    }

    public class ResolutionException : Exception
    {
        public ResolutionException(Type type, string reason)
            : base($"Unable to resolve type: {type.FullName}" + (reason == null ? "" : " (" + reason + ")"))
        {
        }
    }

    /// <summary>
    /// Interface-to-type registrations are singletons; a named or plain instance is returned as it
    /// is; an unregistered concrete class is built anew on each Resolve. Constructors are chosen
    /// greediest first, taking the first whose parameters can all be resolved.
    /// </summary>
    public class FreshIOCContainer
    {
        private class Registration
        {
            public Type ImplementationType;
            public object Instance;
        }

        private readonly object _gate = new object();
        private readonly Dictionary<(Type, string), Registration> _registrations = new Dictionary<(Type, string), Registration>();

        /// <summary>
        /// Returns nothing in this stub, so no registration options can be chained; FreshMvvm's
        /// Register overloads return IRegisterOptions for calls such as AsMultiInstance.
        /// </summary>
        public void Register<TInterface, TImplementation>()
            where TInterface : class
            where TImplementation : class, TInterface
        {
            lock (_gate)
            {
                _registrations[(typeof(TInterface), "")] = new Registration { ImplementationType = typeof(TImplementation) };
            }
        }

        /// <summary>
        /// Registers an instance, under a name when one is given (the navigation containers use
        /// this). A later registration under the same type and name replaces the earlier one.
        /// </summary>
        public void Register<T>(T instance, string name = null) where T : class
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }
            lock (_gate)
            {
                _registrations[(typeof(T), name ?? "")] = new Registration { ImplementationType = instance.GetType(), Instance = instance };
            }
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public T Resolve<T>(string name) where T : class
        {
            return (T)Resolve(typeof(T), name);
        }

        public object Resolve(Type type)
        {
            return Resolve(type, null);
        }

        public object Resolve(Type type, string name)
        {
            return Resolve(type, name ?? "", new Stack<Type>());
        }

        private object Resolve(Type type, string name, Stack<Type> building)
        {
            Registration registration;
            lock (_gate)
            {
                _registrations.TryGetValue((type, name), out registration);
            }

            if (registration != null)
            {
                if (registration.Instance != null)
                {
                    return registration.Instance;
                }

                lock (registration)
                {
                    if (registration.Instance == null)
                    {
                        registration.Instance = Construct(registration.ImplementationType, building);
                    }
                    return registration.Instance;
                }
            }

            if (name != "")
            {
                throw new ResolutionException(type, $"nothing registered under the name '{name}'");
            }

            if (!IsConstructible(type))
            {
                throw new ResolutionException(type, "not registered");
            }

            return Construct(type, building);
        }

        private static bool IsConstructible(Type type)
        {
            var info = type.GetTypeInfo();
            return info.IsClass && !info.IsAbstract && !info.IsGenericTypeDefinition && type != typeof(string) && type != typeof(object)
                && !typeof(Delegate).IsAssignableFrom(type);
        }

        private bool CanResolve(Type type, Stack<Type> building)
        {
            lock (_gate)
            {
                if (_registrations.ContainsKey((type, "")))
                {
                    return true;
                }
            }
            if (!IsConstructible(type) || building.Contains(type))
            {
                return false;
            }

            building.Push(type);
            try
            {
                return FindConstructor(type, building) != null;
            }
            finally
            {
                building.Pop();
            }
        }

        private ConstructorInfo FindConstructor(Type type, Stack<Type> building)
        {
            return type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || CanResolve(p.ParameterType, building)));
        }

        private object Construct(Type type, Stack<Type> building)
        {
            if (building.Contains(type))
            {
                throw new ResolutionException(type, "its constructor needs itself");
            }

            building.Push(type);
            try
            {
                var constructor = FindConstructor(type, building);
                if (constructor == null)
                {
                    throw new ResolutionException(type, "no constructor whose parameters can all be resolved");
                }

                var arguments = constructor.GetParameters()
                    .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType, building)
                        ? p.DefaultValue
                        : Resolve(p.ParameterType, "", building))
                    .ToArray();

                // The constructor's own exception is rethrown with its stack trace, whereas
                // TinyIoC, which FreshIOC is built on, wraps a constructor failure in its
                // resolution exception.
                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException ex) when (ex.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                building.Pop();
            }
        }
    }
}

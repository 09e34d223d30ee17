// Stand-in for MvvmCross (IoC): the static Mvx.IoCProvider, a container with constructor injection, and CreatableTypes() registration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// IoCProvider can be assigned here and starts as an empty container; in MvvmCross it has no
    /// setter and returns the provider singleton.
    /// </summary>
    public static class Mvx
    {
        /// <summary>The app's container; assign a new MvxIoCProvider for a fresh start.</summary>
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<TInterface>(TInterface instance);
        void RegisterType<TFrom, TTo>() where TTo : TFrom;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface;
        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor);
        void LazyConstructAndRegisterSingleton(Type type, Func<object> constructor);
        T Resolve<T>();
        object Resolve(Type type);
        bool CanResolve<T>();
        bool CanResolve(Type type);
        T Create<T>();
        T IoCConstruct<T>();
        object IoCConstruct(Type type);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> resolvers = new Dictionary<Type, Func<object>>();

        public void RegisterSingleton<TInterface>(TInterface instance) => Register(typeof(TInterface), () => instance);

        /// <summary>Every Resolve of TFrom constructs a new TTo.</summary>
        public void RegisterType<TFrom, TTo>() where TTo : TFrom => Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TType : TInterface =>
            LazyConstructAndRegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) =>
            LazyConstructAndRegisterSingleton(typeof(TInterface), () => constructor());

        /// <summary>The constructor runs once, on the first Resolve.</summary>
        public void LazyConstructAndRegisterSingleton(Type type, Func<object> constructor) => Register(type, Once(constructor));

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>
        /// A missing registration throws InvalidOperationException here rather than MvvmCross's
        /// MvxIoCResolveException, so handlers written for that exception type do not catch it.
        /// </summary>
        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (resolvers)
            {
                if (!resolvers.TryGetValue(type, out resolver))
                    throw new InvalidOperationException($"No registration for {type.FullName}");
            }
            return resolver();
        }

        public bool CanResolve<T>() => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (resolvers) return resolvers.ContainsKey(type);
        }

        /// <summary>Resolves T when it is registered (a new instance for RegisterType), else constructs T itself.</summary>
        public T Create<T>() => CanResolve<T>() ? Resolve<T>() : IoCConstruct<T>();

        public T IoCConstruct<T>() => (T)IoCConstruct(typeof(T));

        /// <summary>Calls the longest public constructor whose parameters can all be resolved.</summary>
        public object IoCConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"No registration for {type.FullName}");
            // There is no check for dependency cycles here: a constructor parameter that leads
            // back to a type still being constructed recurses until the stack overflows, while
            // MvvmCross's container by default detects circular references and throws.
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                ?? throw new InvalidOperationException($"No constructor of {type.FullName} can be satisfied");
            try
            {
                return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException);
                throw;
            }
        }

        private void Register(Type type, Func<object> resolver)
        {
            lock (resolvers) resolvers[type] = resolver;
        }

        internal static Func<object> Once(Func<object> constructor)
        {
            var gate = new object();
            object value = null;
            var made = false;
            return () =>
            {
                lock (gate)
                {
                    if (!made)
                    {
                        value = constructor();
                        made = true;
                    }
                    return value;
                }
            };
        }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix) =>
            types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));

        public static IEnumerable<(Type Type, Type[] Interfaces)> AsInterfaces(this IEnumerable<Type> types) =>
            types.Select(t => (t, t.GetInterfaces()));

        /// <summary>Each type gets one lazily created instance, shared by all its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<(Type Type, Type[] Interfaces)> pairs)
        {
            foreach (var (type, interfaces) in pairs)
            {
                var shared = MvxIoCProvider.Once(() => Mvx.IoCProvider.IoCConstruct(type));
                foreach (var face in interfaces)
                    Mvx.IoCProvider.LazyConstructAndRegisterSingleton(face, shared);
            }
        }
    }
}

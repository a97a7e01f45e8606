// Stand-in for the XLabs.Ioc package: a small working dependency container and the static Resolver.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public interface IDependencyContainer
    {
        IResolver GetResolver();

        /// <summary>Every Resolve of T gives this instance.</summary>
        void Register<T>(T instance) where T : class;

        /// <summary>The factory runs on each Resolve of T.</summary>
        void Register<T>(Func<IResolver, T> factory) where T : class;

        /// <summary>One TImpl, created on the first Resolve of TInterface.</summary>
        void RegisterSingle<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface, new();
    }

    public class SimpleContainer : IDependencyContainer, IResolver
    {
        private readonly Dictionary<Type, Func<object>> registrations = new Dictionary<Type, Func<object>>();

        public IResolver GetResolver()
        {
            return this;
        }

        public void Register<T>(T instance) where T : class
        {
            Add(typeof(T), () => instance);
        }

        public void Register<T>(Func<IResolver, T> factory) where T : class
        {
            Add(typeof(T), () => factory(this));
        }

        public void RegisterSingle<TInterface, TImpl>() where TInterface : class where TImpl : class, TInterface, new()
        {
            var single = new Lazy<TImpl>(() => new TImpl());
            Add(typeof(TInterface), () => single.Value);
        }

        public T Resolve<T>() where T : class
        {
            Func<object> create;
            lock (registrations)
            {
                if (!registrations.TryGetValue(typeof(T), out create))
                {
                    throw new InvalidOperationException("Nothing is registered for " + typeof(T).FullName + ".");
                }
            }

            return (T)create();
        }

        private void Add(Type type, Func<object> create)
        {
            lock (registrations)
            {
                registrations[type] = create;
            }
        }
    }

    /// <summary>The resolver the whole app resolves through, once the app has set it.</summary>
    public static class Resolver
    {
        private static IResolver current;

        public static void ResetResolver()
        {
            current = null;
        }

        /// <summary>Refuses to replace a resolver that is set: reset it first.</summary>
        public static void SetResolver(IResolver resolver)
        {
            if (current != null)
            {
                throw new InvalidOperationException("A resolver is already set; call ResetResolver first.");
            }

            current = resolver;
        }

        public static T Resolve<T>() where T : class
        {
            if (current == null)
            {
                throw new InvalidOperationException("No resolver is set, so " + typeof(T).FullName + " cannot be resolved.");
            }

            return current.Resolve<T>();
        }
    }
}

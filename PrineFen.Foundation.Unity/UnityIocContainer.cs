/*
 * Exposes a TinyIoC container to Unity code as an IDependencyContainer behaviour. Every register
 * and resolve call goes through IocContainer. That property hands back the container assigned to
 * it, or makes a private one on first read if none was assigned.
 */
using System;
using TinyIoC;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
    /// <summary>
    /// Dependency container behaviour over a TinyIoC container; without one set, it makes a container
    /// of its own on first use.
    /// </summary>
    internal class UnityIocContainer : MonoBehaviour, IDependencyContainer
    {
        private TinyIoCContainer _iocContainer;

        public TinyIoCContainer IocContainer
        {
            // Assigning null later makes the next read create a fresh, empty container, so
            // registrations held in the old one are no longer reachable from this behaviour.
            get { return _iocContainer ?? (_iocContainer = new TinyIoCContainer()); }
            set { _iocContainer = value; }
        }

        public void Register(Type ifaceType, Type implType, bool asSingleton = true)
        {
            // Type registrations default to one shared instance; passing asSingleton false makes
            // each Resolve build a new one.
            var options = IocContainer.Register(ifaceType, implType);
            if (asSingleton)
                options.AsSingleton();
            else
                options.AsMultiInstance();
        }

        public void Register<T, TImpl>(bool asSingleton = true) where T : class where TImpl : class, T
        {
            Register(typeof(T), typeof(TImpl), asSingleton);
        }

        public void Register(Type type, object instance)
        {
            IocContainer.Register(type, instance);
        }

        public void Register<T>(T instance) where T : class
        {
            IocContainer.Register<T>(instance);
        }

        public T Resolve<T>() where T : class
        {
            return IocContainer.Resolve<T>();
        }

        public object Resolve(Type resolveType)
        {
            return IocContainer.Resolve(resolveType);
        }
    }
}

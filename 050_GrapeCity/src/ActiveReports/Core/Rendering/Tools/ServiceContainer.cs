/*
 * A type-keyed service registry that answers from its own entries first and otherwise asks an
 * optional parent provider. A generic helper adds typed lookups.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ServiceContainer : IServiceContainer
    {
        readonly Dictionary<Type, object> _services;
        readonly IServiceProvider _parent;

        /// <summary>
        /// The casts only choose an overload; in every case the parent ends up null.
        /// </summary>
        public ServiceContainer() : this((IServiceContainer)null) { }

        public ServiceContainer(IServiceContainer parent) : this((IServiceProvider)parent) { }

        public ServiceContainer(IServiceProvider parent)
        {
            _services = new Dictionary<Type, object>();
            _parent = parent;
        }

        private IServiceProvider Parent => _parent;

        /// <summary>
        /// Registering the same type twice throws, because Dictionary.Add rejects duplicate keys;
        /// remove the old entry first.
        /// </summary>
        public void AddService(Type serviceType, object serviceInstance)
        {
            if (serviceType == null) throw new ArgumentNullException(nameof(serviceType));
            if (serviceInstance == null) throw new ArgumentNullException(nameof(serviceInstance));
            _services.Add(serviceType, serviceInstance);
        }

        public void RemoveService(Type serviceType)
        {
            // Removes only the local entry, so a parent's service of the same type becomes visible
            // again.
            _services.Remove(serviceType);
        }

        public object GetService(Type serviceType)
        {
            if (!_services.TryGetValue(serviceType, out var instance))
            {
                if (Parent == null) 
                    return null;
                instance = Parent.GetService(serviceType);
            }
            return instance;
        }
    }

    public static class ServiceProviderExtension
    {
        public static T GetService<T>(this IServiceProvider provider) where T : class
        {
            // A null provider, a missing service and a service of another type all come back as
            // null.
            var svc = provider?.GetService(typeof(T));
            return svc as T;
        }
    }
}

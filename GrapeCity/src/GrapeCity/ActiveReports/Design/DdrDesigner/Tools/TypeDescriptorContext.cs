/*
 * Builds a fixed ITypeDescriptorContext from an instance, property descriptor and container that
 * the caller supplies, so converters and editors can be called outside a live property grid.
 * Service lookups are forwarded to the wrapped provider, and change notifications are no-ops.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
    {
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeDescriptorContext"/> class.
        /// </summary>
        public TypeDescriptorContext(IServiceProvider serviceProvider, object instance, PropertyDescriptor propertyDescriptor, IContainer container)
        {
            _serviceProvider = serviceProvider;
            Instance = instance;
            PropertyDescriptor = propertyDescriptor;
            Container = container;
        }

        /// <summary>
        /// Gets the service associated with the type.
        /// </summary>
        public object GetService(Type serviceType)
        {
            // Delegates without a null check, so the provider passed to the constructor must not
            // be null or every lookup throws.
            return _serviceProvider.GetService(serviceType);
        }

        public bool OnComponentChanging()
        {
            // Always allows the change; nothing is asked of any change service.
            return true;
        }

        /// <summary>
        /// Raises no change notification, so callers that need undo or dirty tracking must handle
        /// it themselves.
        /// </summary>
        public void OnComponentChanged()
        {
        }

        public IContainer Container { get; }

        public object Instance { get; }

        public PropertyDescriptor PropertyDescriptor { get; }
    }
}

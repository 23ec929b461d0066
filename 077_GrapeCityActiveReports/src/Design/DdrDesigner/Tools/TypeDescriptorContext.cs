/*
 * Minimal ITypeDescriptorContext for calling converters and editors with a given instance,
 * property and container: services come from the wrapped provider, changes are always allowed, and
 * no change notice is sent.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal class TypeDescriptorContext : ITypeDescriptorContext
	{
		private readonly IServiceProvider _serviceProvider;
		public TypeDescriptorContext(IServiceProvider serviceProvider, object instance, PropertyDescriptor propertyDescriptor, IContainer container)
		{
			_serviceProvider = serviceProvider;
			Instance = instance;
			PropertyDescriptor = propertyDescriptor;
			Container = container;
		}

		public IContainer Container { get; }

		public object Instance { get; }

		public PropertyDescriptor PropertyDescriptor { get; }

		public object GetService(Type serviceType)
		{
			return _serviceProvider.GetService(serviceType);
		}

		public bool OnComponentChanging()
		{
			return true;
		}

		public void OnComponentChanged()
		{
		}
	}
}

/*
 * Pairs a service type with the factory that creates it; the factory receives the resolving
 * provider.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	internal class ServiceDescriptor
	{
		public Type ServiceType { get; }

		public Func<IServiceProvider, object> Factory { get; }

		public ServiceDescriptor(Type serviceType, Func<IServiceProvider, object> factory)
		{
			ServiceType = serviceType;
			Factory = factory;
		}
	}
}

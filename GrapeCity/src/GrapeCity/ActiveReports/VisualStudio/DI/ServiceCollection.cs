/*
 * Records registrations as type-and-factory descriptors in insertion order; SimpleServiceProvider
 * reads them through GetDescriptors and caches each factory's result, which is what makes every
 * registration a singleton.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	internal sealed class ServiceCollection : IServiceCollection
	{
		public void AddSingleton<TService>(Func<IServiceProvider, TService> factory) where TService : class
		{
			_descriptors.Add(new ServiceDescriptor(typeof(TService), factory));
		}

		public void AddSingleton<TService, TImplementation>() where TService : class where TImplementation : TService, new()
		{
			// The parameterless constructor runs on first resolve, not at registration.
			_descriptors.Add(new ServiceDescriptor(typeof(TService), _ => new TImplementation()));
		}

		public void AddSingleton<TService>(TService instance) where TService : class
		{
			_descriptors.Add(new ServiceDescriptor(typeof(TService), _ => instance));
		}

		internal IEnumerable<ServiceDescriptor> GetDescriptors() => _descriptors;

		private readonly List<ServiceDescriptor> _descriptors = new List<ServiceDescriptor>();
	}
}

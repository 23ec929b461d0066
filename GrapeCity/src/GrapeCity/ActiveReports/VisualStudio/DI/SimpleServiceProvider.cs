/*
 * Resolves services lazily: the constructor copies each descriptor's factory into a map keyed by
 * type, and GetService runs a factory only on the first request, caching the result.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	internal sealed class SimpleServiceProvider : IServiceProvider
	{
		public SimpleServiceProvider(ServiceCollection collection)
		{
			// A type registered twice keeps its last factory, because the indexer overwrites.
			foreach (var desc in collection.GetDescriptors())
				_factories[desc.ServiceType] = desc.Factory;
		}

		public object GetService(Type serviceType)
		{
			if (_instances.TryGetValue(serviceType, out var instance))
				return instance;
			if (_factories.TryGetValue(serviceType, out var factory))
			{
				// The factory gets this provider so it can resolve other services; a null result
				// is cached too, so the factory is not rerun.
				instance = factory(this);
				_instances[serviceType] = instance;
				return instance;
			}
			return null;
		}

		public T GetService<T>() where T : class => GetService(typeof(T)) as T;

		private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
		private readonly Dictionary<Type, Func<IServiceProvider, object>> _factories
												= new Dictionary<Type, Func<IServiceProvider, object>>();
	}
}

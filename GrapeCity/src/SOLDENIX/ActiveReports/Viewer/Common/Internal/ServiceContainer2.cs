/*
 * Holds one service instance per type, keyed by the generic type argument.
 */
using System;
using System.Collections.Generic;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	sealed internal class ServiceContainer2 : GrapeCity.Viewer.Common.IServiceContainer
	{
		private readonly IDictionary<Type, object> _services = new Dictionary<Type, object>();

		public void AddService<T>(T serviceInstance)
		{
			// Dictionary.Add throws if the type is already registered.
			_services.Add(typeof(T), serviceInstance);
		}

		public void RemoveService<T>()
		{
			_services.Remove(typeof(T));
		}

		public T GetService<T>()
		{
			if (_services.TryGetValue(typeof(T), out var ret))
			{
				return (T)ret;
			}
			// Returns default (null for reference types) when the type is unregistered.
			return default;
		}
	}
}

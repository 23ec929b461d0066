/*
 * Maps service types to instances in a local dictionary and falls back to an optional parent
 * provider when a type is not registered here. Adding and removing affect only the local
 * dictionary, never the parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
	/// <summary>
	/// Simple service container
	/// </summary> 
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class ServiceContainer : IServiceContainer, IServiceProvider
	{
		private readonly Dictionary<Type, object> _services;

		private readonly IServiceProvider _parent;

		/// <summary>
		/// The cast selects the IServiceContainer overload, which would otherwise be ambiguous for
		/// a plain null.
		/// </summary>
		public ServiceContainer() : this((IServiceContainer)null)
		{
		}

		public ServiceContainer(IServiceContainer parent) : this((IServiceProvider)parent)
		{
		}

		public ServiceContainer(IServiceProvider parent)
		{
			_services = new Dictionary<Type, object>();
			_parent = parent;
		}

		private IServiceProvider Parent => _parent;

		public void AddService(Type serviceType, object serviceInstance)
		{
			if (serviceType == null)
			{
				throw new ArgumentNullException("serviceType");
			}
			if (serviceInstance == null)
			{
				throw new ArgumentNullException("serviceInstance");
			}
			// Registering the same type twice throws from Dictionary.Add; call RemoveService first
			// to replace an entry.
			_services.Add(serviceType, serviceInstance);
		}

		public void RemoveService(Type serviceType)
		{
			_services.Remove(serviceType);
		}

		public object GetService(Type serviceType)
		{
			// A local entry shadows the parent's entry. With no match in either, the result is
			// null.
			if (!_services.TryGetValue(serviceType, out var value) && Parent != null)
			{
				value = Parent.GetService(serviceType);
			}
			return value;
		}
	}
}

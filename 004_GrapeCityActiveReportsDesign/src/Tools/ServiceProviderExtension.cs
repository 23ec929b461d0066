/*
 * Typed service helpers. FindService returns null when the service is absent, while GetService
 * throws. EnsureService calls the factory and registers its result only when no service of type T
 * exists.
 */
using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal static class ServiceProviderExtension {
		public static T FindService<T>(this IServiceProvider provider) where T : class {
			return provider.GetService(typeof(T)) as T;
		}

		public static T GetService<T>(this IServiceProvider provider) where T : class {
			T service = provider.GetService(typeof(T)) as T;
			if (service == null) {
				throw new Exception("Service of type " + typeof(T).FullName + " was not found.");
			}
			return service;
		}

		public static void EnsureService<T>(this IServiceContainer container, Func<T> factory) {
			if (!(container.GetService(typeof(T)) is T)) {
				container.AddService(typeof(T), factory.Invoke());
			}
		}
	}
}

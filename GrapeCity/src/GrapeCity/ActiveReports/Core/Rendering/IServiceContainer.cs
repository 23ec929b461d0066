using System;

namespace GrapeCity.ActiveReports.Core.Rendering
{
	/// <summary>
	/// Provides a container for services.
	/// </summary>
	public interface IServiceContainer : IServiceProvider
	{
		/// <summary>
		/// Adds the specified service to the container.
		/// </summary>
		/// <param name="serviceType">The type of service to add.</param>
		/// <param name="serviceInstance">The service instance.</param>
		void AddService(Type serviceType, object serviceInstance);
		/// <summary>
		/// Removes the specified service type from the container.
		/// </summary>
		/// <param name="serviceType">The type of service to remove.</param>
		void RemoveService(Type serviceType);
	}
}

/*
 * Registers service under type T, first removing any service already registered for T, so the new
 * one takes its place.
 */
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

internal static class ServiceContainerExtensions
{
	public static void ReplaceService<T>(this IServiceContainer serviceContainer, T service)
	{
		if (serviceContainer.GetService(typeof(T)) != null)
		{
			serviceContainer.RemoveService(typeof(T));
		}
		serviceContainer.AddService(typeof(T), service);
	}
}

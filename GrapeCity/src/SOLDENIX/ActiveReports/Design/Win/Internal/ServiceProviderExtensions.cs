/*
 * Typed GetService: returns the service as T, or null when the service is missing or is not a T.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ServiceProviderExtensions
	{
		public static T? FindService<T>(this IServiceProvider provider) where T : class
		{
			return provider.GetService(typeof(T)) as T;
		}
	}
}

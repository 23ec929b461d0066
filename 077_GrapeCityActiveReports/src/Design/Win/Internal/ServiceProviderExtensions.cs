/*
 * Gets a service by its type, returning null when the result isn't a T.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;

	internal static class ServiceProviderExtensions
	{
		public static T FindService<T>( this IServiceProvider provider ) where T : class
		{
			return provider.GetService( typeof( T ) ) as T;
		}
	}
}

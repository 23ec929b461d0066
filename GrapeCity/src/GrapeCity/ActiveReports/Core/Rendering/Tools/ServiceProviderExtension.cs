/*
 * Typed service lookup: a null provider, or a service that is not a T, yields null instead of
 * throwing.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.Tools
{
	/// <summary>
	/// IServiceProvider GetService{T} helper extension
	/// </summary> 
	public static class ServiceProviderExtension
	{
		public static T GetService<T>(this IServiceProvider provider) where T : class
		{
			if (provider == null)
			{
				return null;
			}
			return provider.GetService(typeof(T)) as T;
		}
	}
}

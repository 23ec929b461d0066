using System;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Looks up a service directly first, then through the designer host.
	/// </summary>
	internal static class DesignServiceExtensions
	{
		/// <summary>
		/// Gets design service either from IServiceProvider or from IDesignerHost
		/// </summary>
		/// <typeparam name="T">Type of service</typeparam>
		/// <param name="provider">Service provider</param>
		/// <returns>Service object</returns>
		public static T GetDesignService<T>(this IServiceProvider provider) where T : class
		{
			var service = provider.GetService(typeof(T)) as T;
			if (service != null)
			{
				return service;
			}
			var svc = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (svc == null)
			{
				return null;
			}
			return svc.GetService(typeof(T)) as T;
		}
	}
}

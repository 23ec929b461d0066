/*
 * Holds a service provider reference passed in at construction. It never reads or exposes it, and
 * is hidden from editor browsing.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ServiceProviderHolder
	{
		// ReSharper disable once NotAccessedField.Local
		// ReSharper disable once InconsistentNaming
		private readonly IServiceProvider serviceProvider;

		public ServiceProviderHolder(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}
	}
}

/*
 * Holds one IServiceProvider reference, fixed at construction, in a sealed type hidden from editor
 * browsing.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ServiceProviderHolder
	{
		private readonly IServiceProvider serviceProvider;

		public ServiceProviderHolder(IServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}
	}
}

/*
 * A class attribute that reads its DisplayName from the dashboard resources by the stored key on
 * every access, so it follows the current UI culture. A key with no resource gives null.
 */
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceKey;

		public override string DisplayName => DashboardResources.ResourceManager.GetString(_resourceKey);

		public LocalizedDisplayNameAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}
	}
}

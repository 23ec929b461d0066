/*
 * A property attribute whose Description is looked up in the dashboard resources by the stored key
 * each time it is read. ResourceManager.GetString yields null for a missing key.
 */
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceKey;

		public override string Description => DashboardResources.ResourceManager.GetString(_resourceKey);

		public LocalizedDescriptionAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}
	}
}

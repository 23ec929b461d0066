/*
 * Attributes that resolve a property description or display name from a resource manager by key,
 * so labels come from resource sets rather than fixed strings.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal class ResourceDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;

		internal ResourceDescriptionAttribute(string resourceName)
		{
			this._resourceName = resourceName;
		}

		/// <summary>
		/// Looked up on every read, using the current UI culture; an unknown key yields null.
		/// </summary>
		public override string Description => CommonResources.ResourceManager.GetString(_resourceName);
	}

	internal sealed class LocalizedDisplayNameAttribute2 : DisplayNameAttribute
	{
		private readonly string _resourceKey;

		public LocalizedDisplayNameAttribute2(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		public override string DisplayName => ToolboxResources.ResourceManager.GetString(_resourceKey);
	}
}

/*
 * A category attribute whose display text falls back to the assembly resources. When the base
 * lookup returns null, the category name is used as a resource key.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

namespace GrapeCity.ActiveReports.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string name) : base(name)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			string localizedName = base.GetLocalizedString(value);
			if (localizedName == null)
			{
				localizedName = Resources.ResourceManager.GetString(value);
			}
			return localizedName;
		}
	}
}

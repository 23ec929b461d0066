/*
 * Category attribute that tries the base localization first and, only if that returns null, looks
 * up the category name as a key in this assembly's resources.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category)
			: base(category)
		{
			
		}

		protected override string GetLocalizedString(string value)
		{
			var result=base.GetLocalizedString(value);
			if (result == null)
			{
				result = Resources.ResourceManager.GetString(value);
			}
			return result;
		}
	}
}

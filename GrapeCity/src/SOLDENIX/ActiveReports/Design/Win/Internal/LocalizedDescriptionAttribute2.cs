/*
 * Supplies a Description by looking up the stored resource name in CommonResources each time it is
 * read, so the text follows the current UI culture; an unknown name gives null.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute2 : System.ComponentModel.DescriptionAttribute
	{
		readonly string _resourceName;

		internal LocalizedDescriptionAttribute2(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description
		{
			get
			{
				string desc = CommonResources.ResourceManager.GetString(_resourceName);
				return desc;
			}
		}
	}
}

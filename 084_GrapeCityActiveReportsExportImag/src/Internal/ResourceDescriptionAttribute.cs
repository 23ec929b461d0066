/*
 * Description attribute that fetches its text from this assembly's resources by name on every
 * read. It returns whatever ResourceManager.GetString gives, including null for an unknown name.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;
using System;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	/// <summary>
	/// Localizable description
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class ResourceDescriptionAttribute : DescriptionAttribute
	{
		readonly string _resourceName;

		internal ResourceDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description
		{
			get
			{
				return Resources.ResourceManager.GetString(_resourceName);
			}
		}
	}
}

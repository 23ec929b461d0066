using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Xml.AR;

namespace GrapeCity.ActiveReports.Export.Xml.Internal
{
	/// <summary>
	/// A category read from the text export's string table by its resource name (the name itself when the table does not
	/// hold it).
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		internal LocalizedCategoryAttribute(string resourceName) : base(resourceName)
		{
		}

		protected override string GetLocalizedString(string value) => TextResources.ResourceManager.GetString(value, TextResources.Culture);
	}
}

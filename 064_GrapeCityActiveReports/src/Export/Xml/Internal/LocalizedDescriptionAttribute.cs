using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Xml.AR;

namespace GrapeCity.ActiveReports.Export.Xml.Internal
{
	/// <summary>
	/// A description read from the text export's string table by its resource name (null for a name it does not hold).
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;

		internal LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description => TextResources.ResourceManager.GetString(_resourceName, TextResources.Culture);
	}
}

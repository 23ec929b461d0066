/*
 * Description attribute whose text is looked up from the resource table by the stored name on
 * every read, so it follows the current UI culture.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
	[System.AttributeUsage(System.AttributeTargets.All)]
	internal class ResourceDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;
		public ResourceDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description => GrapeCity.ActiveReports.Core.Document.Resources.ResourceManager.GetString(_resourceName);
	}
}

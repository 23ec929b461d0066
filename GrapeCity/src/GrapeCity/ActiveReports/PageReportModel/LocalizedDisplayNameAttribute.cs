using System.ComponentModel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// The display name of a report item type, read from the library's resources under a key
	/// each time it is asked for (as 059's Core.Rdl.Serializers copy does).
	/// </summary>
	internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceKey;

		public LocalizedDisplayNameAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		public override string DisplayName => Resources.ResourceManager.GetString(_resourceKey);
	}
}

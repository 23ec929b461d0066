/*
 * A display-name attribute that holds a resource key and reads the name from the PDF export
 * resources each time DisplayName is read.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;
using ResourceManager = GrapeCity.ActiveReports.Export.Pdf.Localization.Resources;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	internal sealed class DisplayNameResourceAttribute : DisplayNameAttribute
	{
		/// <summary>
		/// Runs once per type before its first use, so embedded resources are injected before any
		/// DisplayName lookup.
		/// </summary>
		static DisplayNameResourceAttribute()
		{
			EmbeddedResourceManager.InjectTo(typeof(ResourceManager));
		}

		public DisplayNameResourceAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}
		
		/// <summary>
		/// The lookup uses the current UI culture at read time, and a missing key yields null.
		/// </summary>
		public override string DisplayName => ResourceManager.ResourceManager.GetString(_resourceKey);

		private readonly string _resourceKey;
	}
}

using GrapeCity.ActiveReports.Rendering.Properties;
using System;
using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Defines copyright data for GeoMap tile providers.
	/// </summary>
	internal abstract class CopyrightTileProviderBase
	{
		/// <summary>
		/// Gets copyright data for GeoMap based on class name.
		/// </summary>
		private string GetCopyright()
		{
			// The resource key comes from the runtime type name, so each subclass needs its own
			// "<TypeName>_TileProviderCopyright" entry.
			var resName = GetType().Name + "_TileProviderCopyright";
			var template = Resources.ResourceManager.GetString(resName);
			return !string.IsNullOrEmpty(template) && template != resName ? string.Format(template, DateTime.Now.Year) : string.Empty;
		}

		public virtual string Copyright => GetCopyright();
	}
}

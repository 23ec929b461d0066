/*
 * Lazily creates one ResourceManager over the dialog's embedded strings and shares it with
 * GetResource and the description attribute.
 */
using System.Resources;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class ExportResources
	{
		private static ResourceManager _resourceMan;
		private static System.Globalization.CultureInfo _resourceCulture;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (_resourceMan == null)
				{
					_resourceMan = new ResourceManager("GrapeCity.ActiveReports.Viewer.Win.Internal.Export.ExportResources", typeof(ExportResources).Assembly);
				}
				return _resourceMan;
			}
		}

		/// <summary>
		/// Null by default, in which case ResourceManager lookups use the current UI culture;
		/// setting it changes every later lookup.
		/// </summary>
		internal static System.Globalization.CultureInfo Culture
		{
			get
			{
				return _resourceCulture;
			}
			set
			{
				_resourceCulture = value;
			}
		}

		internal static string GetResource(string resourceName)
		{
			return ResourceManager.GetString(resourceName, _resourceCulture);
		}
	}
}

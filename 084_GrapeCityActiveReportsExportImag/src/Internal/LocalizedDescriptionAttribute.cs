/*
 * Description attribute that reads its text from this assembly's resources by key on every access.
 * The static constructor first calls EmbeddedResourceManager.InjectTo on the Resources type.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private readonly string _resourceKey;

		static LocalizedDescriptionAttribute()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		public LocalizedDescriptionAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}

		public override string Description
		{
			get { return Resources.ResourceManager.GetString(_resourceKey); }
		}
	}
}

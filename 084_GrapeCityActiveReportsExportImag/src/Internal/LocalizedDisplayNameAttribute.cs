/*
 * Display-name attribute that reads its text from this assembly's resources by key on every
 * access. The static constructor first calls EmbeddedResourceManager.InjectTo on the Resources
 * type.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Tools;

namespace GrapeCity.ActiveReports.Export.Image.Internal
{
	internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceKey;

		static LocalizedDisplayNameAttribute()
		{
			EmbeddedResourceManager.InjectTo(typeof(Resources));
		}

		public LocalizedDisplayNameAttribute(string resourceKey)
		{
			_resourceKey = resourceKey;
		}


		public override string DisplayName
		{
			get { return Resources.ResourceManager.GetString(_resourceKey); }
		}
	}
}

/*
 * Replaces the ResourceManager behind a generated resource class with one that serves zh-CN and ja
 * strings from embedded resources found by name prefix. InjectTo places an instance in the class's
 * resourceMan field. Afterwards GetString and GetObject first ask GetResourceManager for a
 * culture-specific manager and fall back to the base lookup when it returns null or finds nothing.
 * Localized managers are cached per culture name in a concurrent dictionary, and they are only
 * searched on Windows and for cultures other than en-US.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Licensing.Tools
{
	internal sealed class LicenseResourceManager : ResourceManager
	{
		private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

		private static readonly bool IsWindows;

		static LicenseResourceManager()
		{
			// Evaluated once per process; on other platforms every lookup goes straight to the
			// base ResourceManager.
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		private LicenseResourceManager(string baseName, Assembly assembly)
			: base(baseName, assembly)
		{
		}

		public static void InjectTo(Type resourceDesignerType)
		{
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;
			// Prefers a static property named ResourceManager, otherwise the first static property
			// of type ResourceManager.
			PropertyInfo property = resourceDesignerType.GetProperty("ResourceManager", flags) ??
				resourceDesignerType.GetProperties(flags).FirstOrDefault(x => x.PropertyType == typeof(ResourceManager));
			if (property == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");
			}

			FieldInfo field = resourceDesignerType.GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
			if (field == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");
			}

			// Reading the property yields the current manager; if it is already a
			// LicenseResourceManager nothing changes, so a second InjectTo keeps the first
			// instance.
			ResourceManager rm = (ResourceManager)property.GetValue(null);
			if (rm is LicenseResourceManager)
			{
				return;
			}

			LicenseResourceManager newRm = new LicenseResourceManager(rm.BaseName, resourceDesignerType.Assembly);
			field.SetValue(null, newRm);
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// On Windows a null culture is replaced through ref with the current UI culture, so
			// the base fallback also receives that resolved culture.
			return GetResourceManager(ref culture)?.GetString(name) ?? base.GetString(name, culture);
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			return GetResourceManager(ref culture)?.GetObject(name) ?? base.GetObject(name, culture);
		}

		private ResourceManager GetResourceManager(ref CultureInfo culture)
		{
			if (!IsWindows)
			{
				return null;
			}

			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}

			if (culture.Name == "en-US")
			{
				return null;
			}

			// zh-Hans is mapped to zh-CN, so both share one cache entry and one resource set.
			string actualCultureName = GetCultureName(culture);
			if (_localizedManagers.TryGetValue(actualCultureName, out var localizedRm))
			{
				return localizedRm;
			}

			if (FindResourceManager(actualCultureName, BaseName + "." + actualCultureName, out localizedRm))
			{
				// For example zh-Hans chinese.
				return localizedRm;
			}

			// The second attempt keeps the culture's own name for the zh-CN/ja filter but searches
			// under the parent culture's resource name.
			if (!culture.IsNeutralCulture && FindResourceManager(actualCultureName, BaseName + "." + GetCultureName(culture.Parent), out localizedRm))
			{
				// For example zh-Hans-US
				return localizedRm;
			}

			// A specific culture such as ja-JP lands here: the parent name ja is used both for the
			// filter and for the base name, and the manager found, or null, is returned.
			if (!culture.IsNeutralCulture)
			{
				FindResourceManager(GetCultureName(culture.Parent), BaseName + "." + GetCultureName(culture.Parent), out localizedRm);
				return localizedRm;
			}

			// A neutral culture with no matching resources ends here with null.
			return localizedRm;
		}

		private static string GetCultureName(CultureInfo culture)
		{
			string cultureName = culture.Name;
			if (cultureName.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
			{
				return "zh-CN";
			}

			return cultureName;
		}

		private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
		{
			// Only zh-CN and ja localized resources are available.
			if (cultureName != "zh-CN" && cultureName != "ja")
			{
				resourceManager = null;
				return false;
			}

			// Takes the first embedded resource, compared case-insensitively, whose name starts
			// with the given base name and ends in .resources; for example Base.ja.resources gives
			// the new base name Base.ja.
			var resourceFileName = MainAssembly.GetManifestResourceNames().FirstOrDefault(x => x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
			if (resourceFileName != null)
			{
				var newBaseName = resourceFileName.Remove(resourceFileName.Length - ".resources".Length);
				resourceManager = new ResourceManager(newBaseName, MainAssembly);
				// TryAdd keeps an entry that is already cached for this culture, but the newly
				// created manager is still returned.
				_ = _localizedManagers.TryAdd(cultureName, resourceManager);
				return true;
			}

			resourceManager = null;
			return false;
		}
	}
}

/*
 * Replaces the ResourceManager of generated resource classes with one that can serve zh-CN and ja
 * resources embedded in the main assembly when no satellite assembly carries them. InjectTo swaps
 * the instance in through reflection. Afterwards each GetString or GetObject call first checks,
 * with a per-culture cache, whether a real satellite assembly holds BaseName. Only if it does not,
 * the call looks for an embedded resource named BaseName.<culture>, and anything still missing
 * falls back to the standard lookup. On platforms other than Windows NT the embedded paths are
 * skipped and the base class behavior applies.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Tools
{
	/// <summary>
	/// Provides loading of any localization without satellite assemblies.
	/// </summary>
	public sealed class EmbeddedResourceManager : ResourceManager
	{
		private static readonly bool IsWindows;

		static EmbeddedResourceManager()
		{
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		/// <summary>
		/// Injects <see cref="EmbeddedResourceManager"/> to the type. It should contain property ResourceManager.
		/// <para>
		/// It is supposed to be only one resource in the assembly.
		/// </para>
		/// </summary>
		public static void InjectTo(Type resourceDesignerType)
		{
			// Outside Windows the type keeps its original manager.
			if (!IsWindows)
			{
				return;
			}
			BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// Prefers a property literally named ResourceManager, and otherwise takes the first
			// static property of that type.
			var propResourceManager =
				resourceDesignerType.GetProperty(nameof(ResourceManager), flags) ??
				resourceDesignerType.GetProperties(flags).FirstOrDefault(a => a.PropertyType == typeof(ResourceManager));

			if (propResourceManager == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
					$"Specified type '{resourceDesignerType.Name}' does not contain {nameof(ResourceManager)} property.");
			}

			// In the standard resx designer class, the ResourceManager getter returns this static
			// field once it is set, so writing it redirects later lookups.
			var fieldResourceMan = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
			if (fieldResourceMan == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
					$"Specified type '{resourceDesignerType.Name}' does not contain resourceMan private field");
			}

			var resourceManager = (ResourceManager)propResourceManager.GetValue(null);

			// Makes repeated injection of the same type a no-op.
			if (resourceManager is EmbeddedResourceManager)
			{
				return;
			}

			var manager = new EmbeddedResourceManager(resourceManager.BaseName, resourceDesignerType.Assembly);

			fieldResourceMan.SetValue(null, manager);
		}

		public static void InjectTo(params Type[] types)
		{
			foreach (var type in types)
			{
				InjectTo(type);
			}
		}

		/// <summary>
		/// The first cache records, per mapped culture name, whether a satellite holds BaseName
		/// resources. The second holds the managers found among embedded resources.
		/// </summary>
		private readonly ConcurrentDictionary<string, bool> _customSatellitesPresence = new ConcurrentDictionary<string, bool>();
		private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();
		
		internal EmbeddedResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// When a satellite exists, the embedded lookup is skipped. Otherwise a null culture is
			// replaced through ref by the current UI culture before the fallback base call.
			var manager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);

			string str = manager?.GetString(name);

			if (str == null)
			{
				str = base.GetString(name, culture);
			}

			return str;
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			var manager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);

			var obj = manager?.GetObject(name);

			if (obj == null)
			{
				obj = base.GetObject(name, culture);
			}

			return obj;
		}

		/// <summary>
		/// Worked example for ja-JP: the first two searches return false at once because only zh-CN
		/// and ja are searched. The third then tries BaseName.ja under the key ja. A zh-Hans
		/// culture maps to zh-CN and is found on the first attempt, and en-US always gets null.
		/// </summary>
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

			var cultureName = GetCultureName(culture);

			if (!_localizedManagers.TryGetValue(cultureName, out ResourceManager manager))
			{
				if (FindResourceManager(cultureName, BaseName + "." + cultureName, out manager))
				{
					return manager;
				}

				if (!culture.IsNeutralCulture &&
					FindResourceManager(cultureName, BaseName + "." + GetCultureName(culture.Parent), out manager))
				{
					return manager;
				}

				if (!culture.IsNeutralCulture)
				{
					var parentCultureName = GetCultureName(culture.Parent);
					FindResourceManager(parentCultureName, BaseName + "." + parentCultureName, out manager);
					return manager;
				}
			}

			return manager;
		}

		/// <summary>
		/// Treats zh-Hans as zh-CN, so both cultures share one cache entry and one resource name.
		/// </summary>
		private static string GetCultureName(CultureInfo culture)
		{
			var name = culture.Name;
			if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
			{
				return "zh-CN";
			}

			return name;
		}

		private bool SatelliteAssemblyExists(CultureInfo culture)
		{
			if (!IsWindows)
			{
				return false;
			}
			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}

			if (culture.Name == "en-US" || culture == CultureInfo.InvariantCulture)
			{
				return false;
			}

			var cultureName = GetCultureName(culture);
			if (_customSatellitesPresence.TryGetValue(cultureName, out bool isSatelliteExists))
			{
				return isSatelliteExists;
			}

			// GetSatelliteAssembly throws when no satellite is present. In that case a specific
			// culture inherits its parent's answer, for example fr-FR from fr, while a neutral
			// culture gets false.
			try
			{
				var assembly = MainAssembly.GetSatelliteAssembly(culture);

				isSatelliteExists = assembly.GetManifestResourceNames().Any(a => a.EndsWith(".resources") && a.StartsWith(BaseName));
			}
			catch
			{
				isSatelliteExists = !culture.IsNeutralCulture && SatelliteAssemblyExists(culture.Parent);
			}

			_customSatellitesPresence.TryAdd(cultureName, isSatelliteExists);

			return isSatelliteExists;
		}

		private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager manager)
		{
			// Only zh-CN and ja are looked up among embedded resources; every other culture name
			// gets no embedded manager.
			if (!cultureName.Equals("zh-CN") && !cultureName.Equals("ja"))
			{
				manager = null; 
				return false;
			}
			
			// The match is a case-insensitive prefix and suffix test. The trailing .resources is
			// then cut off to give the base name the new manager expects.
			var resourceName = MainAssembly.GetManifestResourceNames().FirstOrDefault(a =>
				a.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) &&
				a.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));

			if (resourceName != null)
			{
				var baseName = resourceName.Remove(resourceName.Length - ".resources".Length);
				manager = new ResourceManager(baseName, MainAssembly);
				_localizedManagers.TryAdd(cultureName, manager);
				return true;
			}

			manager = null;
			return false;
		}
	}
}

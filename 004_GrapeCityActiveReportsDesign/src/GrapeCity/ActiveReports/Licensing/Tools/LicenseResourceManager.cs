using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;

namespace GrapeCity.ActiveReports.Licensing.Tools
{
	/// <summary>
	/// Licensing resources is on of the smallest and most re-usable parts of
	/// ActiveReports where we want all 3 resource files to be automatically
	/// injected just by direct assembly refrence - this solves multiple problems:
	/// - We do not need to distribute satellite assembly
	/// - We do not need to implement any interfaces or pass any extra instances
	///   we can just couple with ActiveReports Data Provider dll and let the
	///   resources to be inejcted into Licensing resource manager.
	/// </summary>
	internal sealed class LicenseResourceManager : ResourceManager
	{
		/// <summary>
		/// Caches one manager per normalized culture name, filled lazily and shared across threads.
		/// </summary>
		private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers =
			new ConcurrentDictionary<string, ResourceManager>();

		private static readonly bool IsWindows;

		static LicenseResourceManager()
		{
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		/// <summary>
		/// Swaps a generated resource class's cached manager for this one through reflection. The
		/// class must expose a static ResourceManager property and a static resourceMan field.
		/// </summary>
		public static void InjectTo(Type resourceDesignerType)
		{
			const BindingFlags staticNonPublicProperty =
				BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

			// logic to find property "ResourceManager", try by standard name first 
			var resourceManagerProp = resourceDesignerType.GetProperty("ResourceManager", staticNonPublicProperty) ??

				// fallback: find first property with type ResourceManager
				resourceDesignerType.GetProperties(staticNonPublicProperty)
				.FirstOrDefault(x => x.PropertyType == typeof(ResourceManager));

			if (resourceManagerProp == null)
			{
				throw new ArgumentOutOfRangeException(
					nameof(resourceDesignerType),
					"Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property."
				);
			}

			var resourceManField = resourceDesignerType.GetField(
				"resourceMan", BindingFlags.NonPublic | BindingFlags.Static);

			if (resourceManField == null)
			{
				throw new ArgumentOutOfRangeException(
					nameof(resourceDesignerType),
					"Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field"
				);
			}

			// Reading the property first ensures the generated manager exists, so its BaseName can
			// be reused.
			var resourceManager = (ResourceManager)resourceManagerProp.GetValue(null);
			if (resourceManager is LicenseResourceManager)
			{
				// we don't need to inject twice, when accidentally did so.
				return;
			}

			var rm = new LicenseResourceManager(resourceManager.BaseName, resourceDesignerType.Assembly);
			// Writing the backing field makes every later access of the property return this
			// manager.
			resourceManField.SetValue(null, rm);
		}

		private LicenseResourceManager(string baseName, Assembly assembly)
			: base(baseName, assembly)
		{
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// When no localized manager applies or the key is missing there, the base resources
			// are used.
			return TryGetLocalizedResourceManager(ref culture)?.GetString(name)
				?? base.GetString(name, culture);
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			return TryGetLocalizedResourceManager(ref culture)?.GetObject(name)
				?? base.GetObject(name, culture);
		}

		/// <summary>
		/// Returns a manager for the culture, or null to use the base resources. A null culture is
		/// replaced with the current UI culture.
		/// </summary>
		private ResourceManager TryGetLocalizedResourceManager(ref CultureInfo culture)
		{
			// resources are only supposed to be used in Windows environment
			// so we do not do full localization for mono, xamarin, .net core (can change in the future)
			if (IsWindows == false)
			{
				return null;
			}

			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}

			// en-US is served directly by the base resources.
			if (culture.Name == "en-US")
			{
				return null;
			}

			var cultureName = GetCultureName(culture);
			if (_localizedManagers.TryGetValue(cultureName, out var localManager))
			{
				return localManager;
			}
			else if (FindResourceManager(cultureName, BaseName + "." + cultureName, out localManager))
			{
				return localManager;
			}

			// For a specific culture such as ja-JP, the parent's resources are tried next, cached
			// under the specific name.
			if (!culture.IsNeutralCulture)
			{
				if (FindResourceManager(cultureName, BaseName + "." + GetCultureName(culture.Parent), out localManager))
				{
					return localManager;
				}
			}

			if (!culture.IsNeutralCulture)
			{
				FindResourceManager(
					GetCultureName(culture.Parent),
					BaseName + "." + GetCultureName(culture.Parent),
					out localManager);
				return localManager;
			}

			return localManager;
		}

		/// <summary>
		/// Maps zh-Hans to zh-CN so both names share one resource set and cache entry.
		/// </summary>
		private static string GetCultureName(CultureInfo culture)
		{
			var cultureName = culture.Name;

			if (cultureName.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
			{
				return "zh-CN";
			}

			return cultureName;
		}

		private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
		{
			// Only zh-CN and ja resources are looked up. Every other culture falls back to the
			// base resources.
			if ((cultureName != "zh-CN") && (cultureName != "ja"))
			{
				resourceManager = null;
				return false;
			}

			// Matches any manifest resource whose name starts with the localized base name and
			// ends in ".resources".
			var expectedResourceName = MainAssembly.GetManifestResourceNames()
				.FirstOrDefault(x => x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase)
					&& x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));

			if (expectedResourceName != null)
			{
				// Strips the ".resources" extension, because ResourceManager expects the base name
				// without it.
				var baseName = expectedResourceName.Remove(expectedResourceName.Length - ".resources".Length);
				resourceManager = new ResourceManager(baseName, MainAssembly);
				// TryAdd keeps the first manager if two threads race on the same culture.
				_localizedManagers.TryAdd(cultureName, resourceManager);
				return true;
			}

			resourceManager = null;
			return false;
		}
	}
}

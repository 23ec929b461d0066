/*
 * Replaces the ResourceManager stored in a resource designer class with one that can load
 * localized resources embedded in the main assembly. InjectTo locates the designer's manager
 * property and its private resourceMan field, then stores an injector with the same base name
 * unless one is already installed. On Windows, lookups for cultures other than en-US try a
 * per-culture manager found by manifest resource name; these managers are cached in a concurrent
 * dictionary. A lookup falls back to the standard base lookup when no manager is found or the key
 * is missing.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
	internal sealed class ResourceInjector : ResourceManager
	{
		private readonly static bool IsWindows;
		/// <summary>
		/// Keyed by culture name; only managers that were actually found are added.
		/// </summary>
		private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

		static ResourceInjector()
		{
			ResourceInjector.IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		private ResourceInjector(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public static void InjectTo(Type resourceDesignerType)
		{
			BindingFlags bindingFlag = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// Looks for a property named ResourceManager first, then for any static property of
			// type ResourceManager.
			PropertyInfo property = resourceDesignerType.GetProperty("ResourceManager", bindingFlag) ?? resourceDesignerType.GetProperties(bindingFlag)
				.FirstOrDefault<PropertyInfo>((PropertyInfo x) => x.PropertyType == typeof(ResourceManager));
			if (property == null)
			{
				throw new ArgumentOutOfRangeException("resourceDesignerType", string.Concat("Specified type '", resourceDesignerType.Name, "' does not contain ResourceManager property."));
			}
			FieldInfo field = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
			if (field == null)
			{
				throw new ArgumentOutOfRangeException("resourceDesignerType", string.Concat("Specified type '", resourceDesignerType.Name, "' does not contain resourceMan private field"));
			}
			ResourceManager value = (ResourceManager)property.GetValue(null);
			// A repeat call finds the injector already in place and returns without replacing it.
			if (value is ResourceInjector)
			{
				return;
			}
			field.SetValue(null, new ResourceInjector(value.BaseName, resourceDesignerType.Assembly));
		}

		private static string GetCultureName(CultureInfo culture)
		{
			string name = culture.Name;
			// zh-Hans is mapped to zh-CN so it shares the resources named for zh-CN.
			if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
			{
				return "zh-CN";
			}
			return name;
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// A null from the localized manager, whether there is no manager or no key, falls back
			// to the base lookup.
			return this.GetResourceManager(ref culture)?.GetString(name) ?? base.GetString(name, culture);
		}

		private ResourceManager GetResourceManager(ref CultureInfo culture)
		{
			if (!ResourceInjector.IsWindows)
			{
				return null;
			}
			if (culture == null)
			{
				// culture is passed by ref, so the caller's base fallback uses this resolved
				// culture too.
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}
			if (culture.Name == "en-US")
			{
				return null;
			}
			string cultureName = ResourceInjector.GetCultureName(culture);
			ResourceManager resourceManager;
			// Order of lookups: the cache, then the exact culture, then (for specific cultures)
			// the parent's resource name cached under the child's name, then the parent under its
			// own name. For ja-JP, the first two searches fail because only zh-CN and ja are
			// scanned. The last search, FindResourceManager("ja", BaseName + ".ja"), finds and
			// caches the manager under "ja".
			if (!this._localizedManagers.TryGetValue(cultureName, out resourceManager) && !this.FindResourceManager(cultureName, string.Concat(this.BaseName, ".", cultureName), out resourceManager) && !culture.IsNeutralCulture)
			{
				if (this.FindResourceManager(cultureName, string.Concat(this.BaseName, ".", ResourceInjector.GetCultureName(culture.Parent)), out resourceManager))
				{
					return resourceManager;
				}
				if (!culture.IsNeutralCulture)
				{
					this.FindResourceManager(ResourceInjector.GetCultureName(culture.Parent), string.Concat(this.BaseName, ".", ResourceInjector.GetCultureName(culture.Parent)), out resourceManager);
				}
			}
			return resourceManager;
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			return this.GetResourceManager(ref culture)?.GetObject(name) ?? base.GetObject(name, culture);
		}

		private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
		{
			string resourceName;
			// Only zh-CN and ja are searched in the manifest; every other culture name returns
			// false.
			if (cultureName == "zh-CN" || cultureName == "ja")
			{
				resourceName = base.MainAssembly.GetManifestResourceNames()
					.FirstOrDefault<string>((string x) => {
						if (!x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase))
						{
							return false;
						}
						return x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase);
					});
			}
			else
			{
				resourceName = null;
			}
			if (resourceName != null)
			{
				// Strips the ".resources" suffix to get the manager's base name:
				// "A.B.ja.resources" becomes "A.B.ja". TryAdd keeps whichever entry was added
				// first.
				string resourceBaseName = resourceName.Remove(resourceName.Length - ".resources".Length);
				resourceManager = new ResourceManager(resourceBaseName, base.MainAssembly);
				this._localizedManagers.TryAdd(cultureName, resourceManager);
				return true;
			}
			resourceManager = null;
			return false;
		}
	}
}

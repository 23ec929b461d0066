/*
 * On Windows, swaps the ResourceManager of resource designer types for one that first checks
 * whether the satellite assembly holds resources under this base name. If it does not, the manager
 * looks for culture-named .resources embedded in the main assembly instead. GetString and
 * GetObject take the same path: CheckValid picks the plain base lookup, otherwise
 * GetResourceManager finds or builds a per-culture manager through TryFindResourceManager. Any
 * null result falls back to the base lookup. Both decisions are cached in concurrent dictionaries
 * keyed by normalized culture name.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Reflection;
	using System.Resources;
	using System.Threading;

	internal sealed class LocalizedResourceManager : ResourceManager
	{
		/// <summary>
		/// Caches the CheckValid answer per normalized culture name; true means a satellite
		/// assembly, its own or its parent culture's, holds resources for BaseName.
		/// </summary>
		private readonly ConcurrentDictionary<string, bool> _unsupportCultures =
			new ConcurrentDictionary<string, bool>();

		/// <summary>
		/// Managers over embedded resources, keyed per requested culture; misses are not stored, so
		/// a culture with no match rescans the manifest on every call.
		/// </summary>
		private readonly ConcurrentDictionary<string, ResourceManager> _supportedResourceManagers =
			new ConcurrentDictionary<string, ResourceManager>();

		internal LocalizedResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// When CheckValid is true, base.GetString uses the satellite. Otherwise a null culture
			// may become the current UI culture, which base.GetString also receives if no manager
			// or key is found.
			var resourceManager = CheckValid(culture)
				? null
				: GetResourceManager(ref culture);
			return resourceManager?.GetString(name) ?? base.GetString(name, culture);
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			var resourceManager = CheckValid(culture)
				? null
				: GetResourceManager(ref culture);
			// Same path as GetString, for objects.
			return resourceManager?.GetObject(name) ?? base.GetObject(name, culture);
		}

		private ResourceManager GetResourceManager(ref CultureInfo culture)
		{
			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}
			// An empty name means the invariant culture, which skips the embedded search and goes
			// straight to the base lookup.
			if (string.IsNullOrEmpty(culture.Name))
			{
				return null;
			}

			if (!_supportedResourceManagers.TryGetValue(NormalizeCultureName(culture), out ResourceManager resourceManager))
			{
				// Example: BaseName "A.Res" with de-AT first looks for a manifest name starting
				// "A.Res.de-AT", then "A.Res.de"; zh-Hans is searched as "A.Res.zh-CN".
				if (TryFindResourceManager(culture, BaseName + "." + NormalizeCultureName(culture), out resourceManager))
				{
					return resourceManager;
				}
				else if (!culture.IsNeutralCulture)
				{
					TryFindResourceManager(culture, BaseName + "." + NormalizeCultureName(culture.Parent), out resourceManager);
					return resourceManager;
				}
			}
			return resourceManager;
		}

		private static string NormalizeCultureName(CultureInfo info)
		{
			string name = info.Name;
			// Maps zh-Hans onto zh-CN so both share cache entries and resource names; other names
			// pass through unchanged.
			return name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase) ? "zh-CN" : name;
		}

		private bool CheckValid(CultureInfo culture)
		{
			// False sends the caller to the embedded lookup; off Windows, and for en-US or
			// invariant, this happens without loading a satellite or touching the cache.
			if (!IsWindows) return false;
			if (culture == null)
			{
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
			}

			if (culture.Name == "en-US" || culture == CultureInfo.InvariantCulture)
			{
				return false;
			}
			if (_unsupportCultures.TryGetValue(NormalizeCultureName(culture), out var unsupport))
			{
				return unsupport;
			}
			try
			{
				// A satellite counts only if one of its manifest names starts with BaseName and
				// ends with .resources.
				unsupport = MainAssembly.GetSatelliteAssembly(culture)
					.GetManifestResourceNames()
					.Any(CheckResourceManifestEligible);
			}
			catch
			{
				// Loading throws when no satellite exists, so a specific culture inherits its
				// parent's answer, which the recursive call also caches; a neutral culture gets
				// false.
				unsupport = !culture.IsNeutralCulture && CheckValid(culture.Parent);
			}
			_unsupportCultures.TryAdd(NormalizeCultureName(culture), unsupport);
			return unsupport;
		}
		private bool TryFindResourceManager(CultureInfo culture, string localBaseName, out ResourceManager rm)
		{
			var localKey = MainAssembly
				.GetManifestResourceNames()
				.FirstOrDefault(n => n.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase)
				                     && n.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
			if (localKey != null)
			{
				// Strips the suffix so the new manager's base name is the found resource, e.g.
				// "A.Res.de.resources" becomes "A.Res.de".
				var replaceBaseName = localKey.Remove(localKey.Length - ".resources".Length);
				rm = new ResourceManager(replaceBaseName, MainAssembly);
				// Keyed by the requested culture rather than the matched prefix, so a later de-AT
				// call reuses the de manager directly.
				_supportedResourceManagers.TryAdd(NormalizeCultureName(culture), rm);
				return true;
			}
			rm = null;
			return false;
		}

		private bool CheckResourceManifestEligible(string name)
		{
			return name.EndsWith(".resources") && name.StartsWith(BaseName);
		}

		private static readonly bool IsWindows;

		static LocalizedResourceManager()
		{
			// Set once; off Windows, InjectTo leaves types untouched and CheckValid always defers
			// to the embedded lookup.
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		public static void InjectTo(Type resourceDesignerType)
		{
			if (!IsWindows) return;
			var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// Prefers a static property named ResourceManager, then any static property of type
			// ResourceManager.
			var resourceManagerProperty = resourceDesignerType.GetProperty("ResourceManager", flags) ??
										  resourceDesignerType.GetProperties(flags).FirstOrDefault(
											  p => p.PropertyType == typeof(ResourceManager));
			if (resourceManagerProperty == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
					"Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");
			}
			var fieldInfo = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
			if (fieldInfo == null)
			{
				throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
					"Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");
			}
			// The existing manager supplies BaseName; one that is already a
			// LocalizedResourceManager ends the call, so repeated injection changes nothing.
			var resourceManager = (ResourceManager) resourceManagerProperty.GetValue(null);
			if (resourceManager is LocalizedResourceManager)
			{
				return;
			}

			var safetyResourceManager = new LocalizedResourceManager(resourceManager.BaseName, resourceDesignerType.Assembly);
			// Only the private static field is replaced, so the property reads the new manager
			// afterwards.
			fieldInfo.SetValue(null, safetyResourceManager);
		}

		public static void InjectTo(params Type[] types)
		{
			// Types are handled in order; an exception from one stops the rest.
			foreach (var type in types)
			{
				InjectTo(type);
			}
		}
	}
}

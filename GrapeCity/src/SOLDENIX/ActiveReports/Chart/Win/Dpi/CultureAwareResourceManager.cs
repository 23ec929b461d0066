/*
 * Wraps a type's static resource manager so that string and object lookups can be served from
 * culture-named resources embedded in the main assembly when no satellite assembly supplies them.
 * InjectResourceManager reads the type's existing manager through reflection and writes a wrapper
 * with the same base name into a static field of that type. Afterwards, GetString and GetObject
 * first ask HasSatelliteResources, and only when it answers false do they search the main
 * assembly's manifest through GetResourceSet. Satellite probe results and every manager found are
 * cached per normalized culture name in concurrent dictionaries, and the base lookup is the
 * fallback on both paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal sealed class CultureAwareResourceManager : ResourceManager
	{
		/// <summary>
		/// Computed once. On platforms other than Win32NT, injection is skipped and satellite
		/// probing always reports false.
		/// </summary>
		private static readonly bool IsWindows;

		static CultureAwareResourceManager()
		{
			IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		}

		public static void InjectResourceManager(Type type)
		{
			if (!IsWindows)
				return;

			var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
			// Prefers the property with the looked-up name, else the first static property typed
			// ResourceManager; both public and non-public members are accepted.
			var property = type.GetProperty(ResourceLoader.LookupData(11875), flags)
				?? type.GetProperties(flags).FirstOrDefault(p => p.PropertyType == typeof(ResourceManager));
			if (property == null)
				throw new ArgumentOutOfRangeException(ResourceLoader.LookupData(11859), ResourceLoader.LookupData(11848) + type.Name + ResourceLoader.LookupData(11961));

			var field = type.GetField(ResourceLoader.LookupData(11918), BindingFlags.Static | BindingFlags.NonPublic);
			if (field == null)
				throw new ArgumentOutOfRangeException(ResourceLoader.LookupData(11859), ResourceLoader.LookupData(11848) + type.Name + ResourceLoader.LookupData(12018));

			// If the property already returns a wrapper, injection stops here, so repeated calls
			// for a type leave one wrapper.
			var manager = (ResourceManager)property.GetValue(null);
			if (manager is CultureAwareResourceManager)
				return;

			// The wrapper keeps the original base name but searches the given type's assembly.
			var resourceManager = new CultureAwareResourceManager(manager.BaseName, type.Assembly);
			field.SetValue(null, resourceManager);
		}

		public static void InjectResourceManagers(params Type[] types)
		{
			foreach (var type in types)
				InjectResourceManager(type);
		}

		/// <summary>
		/// Satellite probe results keyed by GetCultureName; TryAdd keeps the first value if two
		/// threads probe the same culture.
		/// </summary>
		private readonly ConcurrentDictionary<string, bool> _HasSatelliteResources = new ConcurrentDictionary<string, bool>();
		/// <summary>
		/// Managers found by TryGetResourceSet, keyed by the requested culture's name even when the
		/// match came from its parent. Failed searches are not stored, so they rescan the manifest
		/// on every call.
		/// </summary>
		private readonly ConcurrentDictionary<string, ResourceManager> _Managers = new ConcurrentDictionary<string, ResourceManager>();

		internal CultureAwareResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public override string GetString(string name, CultureInfo culture)
		{
			// When a satellite assembly has resources, the embedded search is skipped and the base
			// lookup resolves the culture.
			var hasSatelliteResources = HasSatelliteResources(culture);
			var resourceSet = hasSatelliteResources ? null : GetResourceSet(ref culture);
			var str = resourceSet?.GetString(name);
			if (str != null)
				return str;
			// Reached when satellites exist, no embedded match exists, or the match lacks the
			// name. The ref call may have replaced a null culture with the current UI culture or
			// en-US.
			return base.GetString(name, culture);
		}

		public override object GetObject(string name, CultureInfo culture)
		{
			var hasSatelliteResources = HasSatelliteResources(culture);
			var resourceSet = hasSatelliteResources ? null : GetResourceSet(ref culture);
			var obj = resourceSet?.GetObject(name);
			if (obj != null)
				return obj;
			return base.GetObject(name, culture);
		}

		/// <summary>
		/// Returns a ResourceManager rather than a ResourceSet, or null. Example: for de-DE with
		/// base name "A.Res", it takes a manifest name starting "A.Res.de-DE", else one starting
		/// "A.Res.de".
		/// </summary>
		private ResourceManager GetResourceSet(ref CultureInfo culture)
		{
			if (culture == null)
				culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");

			var exists = _Managers.TryGetValue(GetCultureName(culture), out var resourceSet);
			if (exists)
				return resourceSet;

			if (TryGetResourceSet(culture, $"{BaseName}.{GetCultureName(culture)}", out resourceSet))
				return resourceSet;

			// A neutral culture such as "de" stops after its own name; resourceSet is still null
			// from the failed attempt.
			if (culture.IsNeutralCulture)
				return resourceSet;

			TryGetResourceSet(culture, $"{BaseName}.{GetCultureName(culture.Parent)}", out resourceSet);
			return resourceSet;
		}

		/// <summary>
		/// Maps the legacy "zh-CHS", in any casing, to "zh-Hans" so both spellings share cache keys
		/// and resource names.
		/// </summary>
		private static string GetCultureName(CultureInfo culture)
		{
			var name = culture.Name;
			if (name.Equals("zh-CHS", StringComparison.InvariantCultureIgnoreCase))
				return "zh-Hans";
			return name;
		}

		private bool HasSatelliteResources(CultureInfo culture)
		{
			if (!IsWindows) return false;

			if (culture == null)
			{
				if (Thread.CurrentThread.CurrentUICulture == null)
					culture = new CultureInfo("en-US");
				else
					culture = Thread.CurrentThread.CurrentUICulture;
			}

			// en-US and the invariant culture never count as having satellites, so they always
			// take the embedded search path.
			if (culture.Name == "en-US" || culture == CultureInfo.InvariantCulture)
				return false;

			if (_HasSatelliteResources.TryGetValue(GetCultureName(culture), out var found))
				return found;
			try
			{
				// True only if the culture's satellite assembly carries a ".resources" entry whose
				// name starts with BaseName.
				found = MainAssembly.GetSatelliteAssembly(culture).GetManifestResourceNames().Any(IsLocalDesignResourceName);
			}
			catch
			{
				// Loading failed, for example because no satellite exists, so a specific culture
				// such as fr-CA defers to fr, and a neutral culture gets false.
				found = !culture.IsNeutralCulture && HasSatelliteResources(culture.Parent);
			}
			_HasSatelliteResources.TryAdd(GetCultureName(culture), found);
			return found;
		}

		/// <summary>
		/// Takes the first manifest name that starts with baseName (ignoring case) and ends in
		/// ".resources", then strips that suffix to get the name the ResourceManager constructor
		/// expects.
		/// </summary>
		private bool TryGetResourceSet(CultureInfo culture, string baseName, out ResourceManager resourceManager)
		{
			foreach (var managerName in MainAssembly.GetManifestResourceNames())
			{
				if (managerName.StartsWith(baseName, StringComparison.InvariantCultureIgnoreCase) && managerName.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase))
				{
					var managerFullName = managerName.Remove(managerName.Length - ".resources".Length);
					resourceManager = new ResourceManager(managerFullName, MainAssembly);
					_Managers.TryAdd(GetCultureName(culture), resourceManager);
					return true;
				}
			}
			resourceManager = null;
			return false;
		}

		private bool IsLocalDesignResourceName(string name)
		{
			return name.EndsWith(".resources") && name.StartsWith(BaseName);
		}
	}
}

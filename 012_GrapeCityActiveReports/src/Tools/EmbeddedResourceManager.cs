using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Tools
{
    /// <summary>
    /// Represents extended <see cref="System.Resources.ResourceManager"/> allowing to inject it to existent resource manager.
    /// </summary>
    public sealed class EmbeddedResourceManager : System.Resources.ResourceManager
    {
        /// <summary>
        /// Caches, per culture name, whether the main assembly has a satellite resource for
        /// BaseName, so the satellite assembly is loaded at most once per culture.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _customSatellitesPresence = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Caches the embedded zh-CN and ja resource managers by culture name.
        /// </summary>
        private readonly ConcurrentDictionary<string, System.Resources.ResourceManager> _localizedManagers = new ConcurrentDictionary<string, System.Resources.ResourceManager>();
        /// <summary>
        /// All substitution is limited to Windows; on other platforms this class behaves like the
        /// base ResourceManager.
        /// </summary>
        private static readonly bool IsWindows = (Environment.OSVersion.Platform == PlatformID.Win32NT);

        internal EmbeddedResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
        }

        static EmbeddedResourceManager()
        {
        }

        #region API

        /// <summary>
        /// Injects EmbeddedResourceManager to the type containing resourceMan private field
        /// presenting a resource manager.
        /// </summary>
        /// <param name="resourceDesignerType">A type containing resourceMan private field.</param>
        /// <exception cref="ArgumentOutOfRangeException">Type does not contain resourceMan field</exception>
        public static void InjectTo(Type resourceDesignerType)
        {
            if (!IsWindows)
                return;

            var flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static;

            // Looks first for a property named ResourceManager, then for any static property of
            // type ResourceManager.
            var property = resourceDesignerType.GetProperty("ResourceManager", flags) ?? resourceDesignerType.GetProperties(flags)
                .FirstOrDefault(x => x.PropertyType == typeof(System.Resources.ResourceManager));
            if (property == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");
            var field = resourceDesignerType.GetField("resourceMan", BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");
            // Reading the property makes the designer class create and store its own manager
            // first, and this gives the base name to copy.
            var originResourceManager = (System.Resources.ResourceManager)property.GetValue(null);
            // Injecting twice is harmless: an already replaced manager is left as it is.
            if (originResourceManager is EmbeddedResourceManager)
                return;
            var newResourceManager = new EmbeddedResourceManager(originResourceManager.BaseName, resourceDesignerType.Assembly);
            // Overwrites the cached field so later calls to the designer property return this
            // manager.
            field.SetValue(null, newResourceManager);
        }

        /// <summary>
        /// Injects EmbeddedResourceManager to the types containing resourceMan private field
        /// presenting a resource manager.
        /// </summary>
        /// <param name="types">Types containing resourceMan private field.</param>
        /// <exception cref="ArgumentOutOfRangeException">Type does not contain resourceMan field</exception>
        public static void InjectTo(params Type[] types)
        {
            foreach (var type in types)
                InjectTo(type);
        }

        /// <summary>
        /// Returns the value of the specified string resource localized for the given culture.
        /// </summary>
        /// <param name="name">The name of the resource to get.</param>
        /// <param name="culture">The culture for which the resource is localized. If the resource is not localized for this culture, the resource manager uses fallback rules to locate an appropriate resource. If this value is null, the <see cref="P:System.Threading.Thread.CurrentUICulture"></see> property is used.</param>
        /// <returns>
        /// The value of the resource localized for the specified culture, or null if name cannot be found in a resource set.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">There is no value for the name resource in the assembly's default resource file.</exception>
        public override string GetString(string name, System.Globalization.CultureInfo culture)
        {
            // A real satellite assembly takes priority; the embedded managers are used only when
            // none exists. If they lack the name, base lookup with normal fallback is used.
            var resourceManager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);
            return resourceManager?.GetString(name) ?? base.GetString(name, culture);
        }

        /// <summary>
        /// Returns the value of the specified non-string resource localized for the given culture.
        /// </summary>
        /// <param name="name">The name of the resource to get.</param>
        /// <param name="culture">The culture for which the resource is localized. If the resource is not localized for this culture, the resource manager uses fallback rules to locate an appropriate resource. If this value is null, the <see cref="P:System.Threading.Thread.CurrentUICulture"></see> property is used.</param>
        /// <returns>
        /// The value of the resource, localized for the specified culture, or null if name cannot be found in a resource set.
        /// </returns>
        /// <exception cref="T:System.InvalidOperationException">There is no value for the name resource in the assembly's default resource file.</exception>
        public override object GetObject(string name, System.Globalization.CultureInfo culture)
        {
            var resourceManager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);
            return resourceManager?.GetObject(name) ?? base.GetObject(name, culture);
        }
        #endregion API

        #region Implementation

        /// <summary>
        /// Returns null for en-US, for cultures other than Chinese (Simplified) and Japanese, and
        /// off Windows, which sends callers to the base lookup. The culture is passed by ref so a
        /// null culture is replaced for the caller.
        /// </summary>
        private ResourceManager GetResourceManager(ref System.Globalization.CultureInfo culture)
        {
            if (!IsWindows)
                return null;

            if (culture == null)
                culture = Thread.CurrentThread.CurrentUICulture ?? new System.Globalization.CultureInfo("en-US");

            if (culture.Name == "en-US")
                return null;

            var cultureName = GetCultureName(culture);
            if (!_localizedManagers.TryGetValue(cultureName, out var resourceManager))
            {
                // Tries the exact culture's embedded resource first, for example "Base.zh-CN".
                if (FindResourceManager(cultureName, $"{BaseName}.{cultureName}", out resourceManager))
                    return resourceManager;

                // Next, the parent's resource cached under the child name, so ja-JP finds
                // "Base.ja" and stores it under "ja-JP".
                if (!culture.IsNeutralCulture && FindResourceManager(cultureName, $"{BaseName}.{GetCultureName(culture.Parent)}", out resourceManager))
                    return resourceManager;

                if (!culture.IsNeutralCulture)
                {
                    // Last, the parent's resource is cached under the parent's name. This runs
                    // only when the previous step failed, and the result may be null.
                    FindResourceManager(GetCultureName(culture.Parent), $"{BaseName}.{GetCultureName(culture.Parent)}", out resourceManager);
                    return resourceManager;
                }
            }

            // On a cache hit this returns the stored manager. A neutral culture that found nothing
            // returns null and is not cached.
            return resourceManager;
        }

        private static string GetCultureName(System.Globalization.CultureInfo culture)
        {
            var name = culture.Name;
            // zh-Hans is mapped to zh-CN so both names share one resource file and one cache
            // entry.
            return name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase) ? "zh-CN" : name;
        }

        private bool SatelliteAssemblyExists(System.Globalization.CultureInfo cultureInfo)
        {
            if (!IsWindows)
                return false;

            if (cultureInfo == null)
                cultureInfo = Thread.CurrentThread.CurrentUICulture ?? new System.Globalization.CultureInfo("en-US");

            // en-US and invariant are treated as having no satellite, so the main assembly's
            // resources are used.
            if (cultureInfo.Name == "en-US" || cultureInfo == System.Globalization.CultureInfo.InvariantCulture)
                return false;

            var name = GetCultureName(cultureInfo);
            if (_customSatellitesPresence.TryGetValue(name, out var flag))
                return flag;

            try
            {
                // Counts as present only when the satellite contains a .resources entry whose name
                // starts with this manager's BaseName.
                flag = MainAssembly
                    .GetSatelliteAssembly(cultureInfo)
                    .GetManifestResourceNames()
                    .Any(x => x.EndsWith(".resources") && x.StartsWith(BaseName));
            }
            catch (Exception)
            {
                // If the satellite cannot be loaded, a specific culture falls back to its parent's
                // result; for example fr-FR checks fr. The recursion ends at a neutral culture.
                flag = !cultureInfo.IsNeutralCulture && SatelliteAssemblyExists(cultureInfo.Parent);
            }

            // TryAdd keeps the first stored result if two threads compute the same culture at
            // once.
            _customSatellitesPresence.TryAdd(name, flag);

            return flag;
        }

        private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
        {
            // Only Chinese (Simplified) and Japanese have embedded resources in the main assembly;
            // every other culture is skipped.
            if (cultureName != "zh-CN" && cultureName != "ja")
            {
                resourceManager = null;
                return false;
            }

            // Uses a case-insensitive prefix match, so the first manifest name beginning with the
            // base name and culture is taken.
            var resourceName = MainAssembly
                .GetManifestResourceNames()
                .FirstOrDefault(x => x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));

            if (resourceName != null)
            {
                // Strips ".resources" because ResourceManager expects the base name without that
                // extension.
                var customResourceName = resourceName.Remove(resourceName.Length - ".resources".Length);
                resourceManager = new ResourceManager(customResourceName, MainAssembly);
                _localizedManagers.TryAdd(cultureName, resourceManager);

                return true;
            }

            resourceManager = null;
            return false;
        }
        #endregion
    }
}

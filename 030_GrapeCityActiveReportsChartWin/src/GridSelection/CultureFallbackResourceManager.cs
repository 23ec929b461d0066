/*
 * Replaces, on Windows, the resource manager held by a generated resource class with a proxy that
 * looks up strings and objects by culture. When a culture has no satellite assembly with matching
 * resources, the proxy searches the main assembly's manifest for a culture-named .resources
 * stream, then its parent culture's, and falls back to normal lookup when neither exists. Results
 * of both checks are kept per culture name in two concurrent dictionaries. InjectTo has to run
 * before lookups for the proxy to take effect.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
    internal sealed class CultureFallbackResourceManager : ResourceManager
    {
        private readonly ConcurrentDictionary<string, bool> _hasLocalizationAssembly = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, ResourceManager> _managers = new ConcurrentDictionary<string, ResourceManager>();
        internal CultureFallbackResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        { }

        /// <summary>
        /// Computed once in the static constructor; only Win32NT counts as Windows.
        /// </summary>
        private static readonly bool IsWindows;

        static CultureFallbackResourceManager()
        {
            IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        /// <summary>
        /// Reading the property yields the current manager, whose BaseName the proxy reuses;
        /// writing the private field means later reads of the property return the proxy. Both
        /// members must exist, or ArgumentOutOfRangeException is thrown.
        /// </summary>
        public static void InjectTo(Type resourceDesignerType)
        {
            if (!IsWindows)
            {
                return;
            }

            // prepare flags
            var flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            // try to get ResourceManager property
            var managerProperty = resourceDesignerType.GetProperty("ResourceManager", flags) //named ResourceManager?
                                  ?? resourceDesignerType.GetProperties(flags).FirstOrDefault(p => p.PropertyType == typeof(System.Resources.ResourceManager)); //any typed ResourceManager
            if (managerProperty == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), $"Specified type '{resourceDesignerType.Name}' does not contain ResourceManager property.");
            // try to get resourceMan field
            var managerField = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            if (managerField == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), $"Specified type '{resourceDesignerType.Name}' does not contain resourceMan private field");
            // try to get manager instance
            var manager = (ResourceManager)managerProperty.GetValue(null);
            //avoid proxying for proxy object
            if (manager is CultureFallbackResourceManager)
                return;
            // create proxy
            var proxy = new CultureFallbackResourceManager(manager.BaseName, resourceDesignerType.Assembly);
            // inject new NewResourceManager
            managerField.SetValue(null, proxy);
        }

        /// <summary>
        /// Types are injected in order, so an exception for one type leaves the later ones
        /// unprocessed.
        /// </summary>
        public static void InjectTo(params Type[] types)
        {
            foreach (var t in types)
                InjectTo(t);
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // A null manager means a satellite assembly covers the culture, so the base lookup
            // handles it. Otherwise the culture is passed by ref, so a null culture becomes the
            // current UI culture for the base call too.
            var manager = HasLocalizationSupport(culture) ? null : TryGetManager(ref culture);
            return manager?.GetString(name) ?? base.GetString(name, culture);
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            var manager = HasLocalizationSupport(culture) ? null : TryGetManager(ref culture);
            return manager?.GetObject(name) ?? base.GetObject(name, culture);
        }

        private ResourceManager TryGetManager(ref CultureInfo culture)
        {
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
            }
            ResourceManager manager;

            // Only successful lookups are cached, so a miss repeats the manifest search next time.
            if (!_managers.TryGetValue(GetCultureName(culture), out manager))
            {
                if (TryAddResourceManager(culture, BaseName + "." + GetCultureName(culture), out manager))
                    return manager;

                if (!culture.IsNeutralCulture)
                {
                    // For a specific culture the parent's prefix is tried, for example fr-CA falls
                    // back to BaseName.fr; the result may be null.
                    TryAddResourceManager(culture, BaseName + "." + GetCultureName(culture.Parent), out manager);
                    return manager;
                }

            }
            return manager;
        }

        private static string GetCultureName(CultureInfo culture)
        {
            var name = culture.Name;
            // Treats zh-Hans as zh-CN, so both share cache entries and resource name prefixes.
            if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
                name = "zh-CN";
            return name;
        }

        private bool HasLocalizationSupport(CultureInfo culture)
        {
            if (!(IsWindows))
                return false;

            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
            }

            // en-US and the invariant culture always use the main-assembly search instead of
            // satellites.
            if (culture.Name == "en-US" || ReferenceEquals(culture, CultureInfo.InvariantCulture))
                return false;

            bool hasLocalization;

            if (_hasLocalizationAssembly.TryGetValue(GetCultureName(culture), out hasLocalization))
                return hasLocalization;

            try
            {
                hasLocalization = MainAssembly
                    .GetSatelliteAssembly(culture)
                    .GetManifestResourceNames()
                    .Any(EndsAndStartsWith);
            }
            catch
            {
                // A missing satellite assembly throws, so a specific culture defers to its parent;
                // a neutral culture then counts as unsupported.
                hasLocalization = !culture.IsNeutralCulture && HasLocalizationSupport(culture.Parent);
            }

            _hasLocalizationAssembly.TryAdd(GetCultureName(culture), hasLocalization);
            return hasLocalization;
        }

        private bool TryAddResourceManager(CultureInfo culture, string localBaseName, out ResourceManager manager)
        {
            // Picks the first manifest resource whose name starts with the prefix and ends with
            // .resources, ignoring case.
            var resourceName = MainAssembly
                .GetManifestResourceNames()
                .FirstOrDefault(
                    n =>
                        n.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) &&
                        n.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
            if (resourceName != null)
            {
                // Strips the suffix because ResourceManager takes a base name, for example
                // Res.fr.resources becomes Res.fr.
                var managerName = resourceName.Remove(resourceName.Length - ".resources".Length);

                manager = new ResourceManager(managerName, MainAssembly);

                // Keyed by the requested culture, so a parent-culture match is cached under the
                // child's name.
                _managers.TryAdd(GetCultureName(culture), manager);
                return true;
            }
            manager = null;
            return false;
        }

        private bool EndsAndStartsWith(string name)
        {
            return name.EndsWith(".resources") && name.StartsWith(BaseName);
        }
    }

}

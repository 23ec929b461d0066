/*
 * Replaces the cached ResourceManager of a resource designer class with one that also finds
 * localized resources embedded in the main assembly. Each lookup first checks, with a cache per
 * culture name, whether a satellite assembly holds resources under the base name; if so the
 * standard lookup runs. Otherwise an embedded resource for the culture or its parent is found and
 * its manager cached, with the standard lookup as the fallback. Off Windows, injection is skipped
 * and the check always answers false.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class InjectableResourceManager : ResourceManager
    {
        static readonly bool IsWindows;

        static InjectableResourceManager()
        {
            IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public static void InjectTo(Type resourceDesignerType)
        {
            if (!IsWindows)
                return;

            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // The property is found by name first, then by type. Its current manager supplies the
            // BaseName for the replacement.
            var rmProp = resourceDesignerType.GetProperty("ResourceManager", flags)
                ?? resourceDesignerType.GetProperties(flags).FirstOrDefault(a => a.PropertyType == typeof(ResourceManager));
            if (rmProp == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");

            var resourceManField = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            if (resourceManField == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), "Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");

            var baseManager = (ResourceManager)rmProp.GetValue(null);
            // An already injected manager is left in place, so repeated InjectTo calls on one type
            // do nothing.
            if (baseManager is InjectableResourceManager)
            {
                return;
            }

            var newMan = new InjectableResourceManager(baseManager.BaseName, resourceDesignerType.Assembly);
            resourceManField.SetValue(null, newMan);
        }

        public static void InjectTo(params Type[] types)
        {
            foreach (var type in types)
                InjectTo(type);
        }

        private readonly ConcurrentDictionary<string, bool> isKnownCultures = new ConcurrentDictionary<string, bool>();
        private readonly ConcurrentDictionary<string, ResourceManager> mans = new ConcurrentDictionary<string, ResourceManager>();

        internal InjectableResourceManager(string basename, Assembly assembly)
            : base(basename, assembly)
        {
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // GetMan may replace a null culture by ref, so the base fallback then uses the same
            // resolved culture.
            var man = IsKnownCulture(culture) ? null : GetMan(ref culture);
            return man?.GetString(name) ?? base.GetString(name, culture);
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            var man = IsKnownCulture(culture) ? null : GetMan(ref culture);
            return man?.GetObject(name) ?? base.GetObject(name, culture);
        }

        private ResourceManager GetMan(ref CultureInfo culture)
        {
            if (culture == null) culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
            if (!mans.TryGetValue(CultureName(culture), out ResourceManager man))
            {
                // For example, with BaseName "Chart.Strings" and culture fr-FR, a resource
                // starting "Chart.Strings.fr-FR" is tried, then "Chart.Strings.fr". A parent hit
                // is cached under "fr-FR". When nothing matches, nothing is cached and man stays
                // null.
                if (TryCreateMan(culture, BaseName + "." + CultureName(culture), out man))
                    return man;
                else if (!culture.IsNeutralCulture)
                    TryCreateMan(culture, BaseName + "." + CultureName(culture.Parent), out man);
            }
            return man;
        }

        private static string CultureName(CultureInfo culture)
        {//for mac/linux compatibility
            var name = culture.Name;
            if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
                return "zh-CN";
            return name;
        }
        private bool IsKnownCulture(CultureInfo culture)
        {
            if (!IsWindows)
                return false;

            if (culture == null) culture = Thread.CurrentThread.CurrentUICulture
                    ?? new CultureInfo("en-US");

            // en-US and the invariant culture always take the embedded-resource path, which falls
            // back to the standard lookup when nothing is embedded.
            if (culture.Name == "en-US" || culture == CultureInfo.InvariantCulture)
                return false;

            if (isKnownCultures.TryGetValue(CultureName(culture), out bool isKnown))
                return isKnown;

            try
            {
                // If loading or inspecting the satellite assembly fails, the parent culture's
                // answer is used, which for a neutral culture is false. The result is cached under
                // the culture's name.
                isKnown = MainAssembly.GetSatelliteAssembly(culture).GetManifestResourceNames().Any(IsSpecificSatelliteName);
            }
            catch
            {
                isKnown = (!culture.IsNeutralCulture && IsKnownCulture(culture.Parent));
            }
            isKnownCultures.TryAdd(CultureName(culture), isKnown);
            return isKnown;
        }

        private bool TryCreateMan(CultureInfo culture, string localBaseName, out ResourceManager man)
        {
            // Takes the first manifest resource whose name starts with the prefix and ends with
            // ".resources", ignoring case. That suffix is removed because ResourceManager appends
            // it itself.
            var baseName = MainAssembly.GetManifestResourceNames().FirstOrDefault(a => a.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && a.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
            if (baseName != null)
            {
                baseName = baseName.Remove(baseName.Length - ".resources".Length);
                man = new ResourceManager(baseName, MainAssembly);
                mans.TryAdd(CultureName(culture), man);
                return true;
            }
            man = null;
            return false;
        }

        private bool IsSpecificSatelliteName(string name)
        {
            return name.EndsWith(".resources") && name.StartsWith(BaseName);
        }
    }
}

/*
 * Uses reflection to replace the ResourceManager held by a generated resource designer class with
 * one that looks up zh-CN and ja resources in the main assembly by resource name, and falls back
 * to normal lookup otherwise. InjectTo reads the designer's current manager and writes the
 * replacement into its private static field, doing nothing when it is already replaced. On each
 * lookup, GetResourceManager resolves the culture, maps zh-Hans to zh-CN and caches found managers
 * by culture name. Off Windows NT, for en-US, or when nothing matches, the base ResourceManager
 * behavior is used.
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
    /// <summary>
    /// A custom resource manager class used to replace the original resource manager for the specified resource designer type
    /// in order to provide the culture-specific messages at runtime.
    /// </summary>
    internal sealed class LicenseResourceManager : ResourceManager
    {
        /// <summary>
        /// Computed once; when it is false, every lookup skips the custom search.
        /// </summary>
        private static readonly bool IsWindows;
        /// <summary>
        /// Holds only successful finds, keyed by the culture name passed to FindResourceManager.
        /// </summary>
        private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

        static LicenseResourceManager()
        {
            IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public static void InjectTo(Type resourceDesignerType)
        {
            BindingFlags bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Prefers a property named ResourceManager, otherwise takes the first static property
            // of type ResourceManager.
            PropertyInfo property = resourceDesignerType.GetProperty("ResourceManager", bindingFlags) ??
                resourceDesignerType.GetProperties(bindingFlags).FirstOrDefault(x => x.PropertyType == typeof(ResourceManager));

            if (property == null)
            {
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), $"Specified type '{resourceDesignerType.Name}' does not contain ResourceManager property.");
            }

            // The resourceMan field must also exist, because the replacement is stored there
            // rather than through the property.
            FieldInfo field = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);

            if (field == null)
            {
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType), $"Specified type '{resourceDesignerType.Name}' does not contain resourceMan private field");
            }

            // Reading the property supplies the BaseName that the replacement reuses against the
            // designer type's assembly.
            ResourceManager resourceManager = (ResourceManager)property.GetValue(null);

            // Makes repeated calls harmless: a second InjectTo finds the replacement and returns.
            if (resourceManager is LicenseResourceManager)
            {
                return;
            }

            var licenseResourceManager = new LicenseResourceManager(resourceManager.BaseName, resourceDesignerType.Assembly);
            field.SetValue(null, licenseResourceManager);
        }

        private LicenseResourceManager(string baseName, Assembly assembly) : base(baseName, assembly)
        {
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // A null from the custom manager, including a missing key, falls back to the base
            // lookup; because culture is passed by ref, the base lookup gets the culture resolved
            // below.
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
                // A null culture means the current UI culture, and the resolved value is written
                // back to the caller.
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo("en-US");
            }

            if (culture.Name == "en-US")
            {
                return null;
            }

            string cultureName = GetCultureName(culture);

            // A cache hit skips scanning the manifest resource names; a miss is searched again on
            // every call.
            if (_localizedManagers.TryGetValue(cultureName, out var resourceManager))
            {
                return resourceManager;
            }

            if (FindResourceManager(cultureName, BaseName + "." + cultureName, out resourceManager))
            {
                return resourceManager;
            }

            // For ja-JP the attempts here and above are rejected by the culture-name check in
            // FindResourceManager, so the next step finds BaseName.ja and caches it under ja.
            if (!culture.IsNeutralCulture && FindResourceManager(cultureName, BaseName + "." + GetCultureName(culture.Parent), out resourceManager))
            {
                return resourceManager;
            }

            if (!culture.IsNeutralCulture)
            {
                FindResourceManager(GetCultureName(culture.Parent), BaseName + "." + GetCultureName(culture.Parent), out resourceManager);
            }

            return resourceManager;
        }

        private static string GetCultureName(CultureInfo culture)
        {
            var name = culture.Name;
            // zh-Hans is treated as zh-CN, so both names share the zh-CN resources and cache
            // entry.
            return name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase) ? "zh-CN" : name;
        }

        private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
        {
            // Only zh-CN and ja get a custom search; other names return false at once.
            if (cultureName != "zh-CN" && cultureName != "ja")
            {
                resourceManager = null;
                return false;
            }

            string[] resources = MainAssembly.GetManifestResourceNames();
            // Matches on a case-insensitive prefix and suffix, and the first such .resources entry
            // wins.
            string resourceName = resources.FirstOrDefault(x => x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));

            if (resourceName != null)
            {
                // ResourceManager expects the base name without the .resources suffix.
                string baseName = resourceName.Remove(resourceName.Length - ".resources".Length);
                resourceManager = new ResourceManager(baseName, MainAssembly);
                // TryAdd keeps the first stored manager if two threads find one at once.
                _localizedManagers.TryAdd(cultureName, resourceManager);
                return true;
            }

            resourceManager = null;
            return false;
        }
    }
}

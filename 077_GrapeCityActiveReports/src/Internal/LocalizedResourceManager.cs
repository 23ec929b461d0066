/*
 * Replaces the cached ResourceManager of a generated resource class with one that finds Chinese
 * and Japanese resources embedded in the main assembly. InjectTo makes the swap through
 * reflection. After that, GetString and GetObject first ask a per-culture manager from
 * GetResourceManager, and fall back to the base lookup when there is none or it returns null.
 * Managers that are found are cached by culture name. The embedded lookup runs only on Windows and
 * never for en-US.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using PlatformID = System.PlatformID;

namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>Localized resource manager</summary>
    internal sealed class LocalizedResourceManager : ResourceManager
    {
        /// <summary>
        /// Set once per process; on other platforms every lookup goes straight to the base
        /// ResourceManager.
        /// </summary>
        private static readonly bool IsWindows;

        static LocalizedResourceManager()
        {
            IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        /// <summary>Creates localized resource manager for specified resource class</summary>
        /// <param name="resourceDesignerType">Type of the resource class (must be internal sealed)</param>
        public static void InjectTo(Type resourceDesignerType)
        {
            // Looks first for a property named ResourceManager, then for any static property of
            // that type. The private resourceMan field is also required, because the replacement
            // is written there.
            var bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            var rmProperty = resourceDesignerType.GetProperty("ResourceManager", bindingFlags)
                ?? resourceDesignerType.GetProperties(bindingFlags).FirstOrDefault(f => f.PropertyType == typeof(ResourceManager));
            if (rmProperty == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
                    "Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");

            var resourceManField = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            if (resourceManField == null)
                throw new ArgumentOutOfRangeException(nameof(resourceDesignerType),
                    "Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");

            // Reading the property creates the default manager, whose BaseName is reused. A type
            // that already holds a LocalizedResourceManager is left as it is, so a second InjectTo
            // call does nothing.
            var rm = (ResourceManager)rmProperty.GetValue(null);
            if (rm is LocalizedResourceManager)
                return;

            var localizedManager = new LocalizedResourceManager(rm.BaseName, resourceDesignerType.Assembly);
            resourceManField.SetValue(null, localizedManager);
        }

        private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

        private LocalizedResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
        }

        public override string GetString(string name, CultureInfo culture)
        {
            var resourceManager = GetResourceManager(ref culture);
            if (resourceManager != null)
            {
                var result = resourceManager.GetString(name);
                if (result != null)
                {
                    return result;
                }
            }

            return base.GetString(name, culture);
        }

        public override object GetObject(string name, CultureInfo culture)

        {
            var resourceManager = GetResourceManager(ref culture);
            if (resourceManager != null)
            {
                var result = resourceManager.GetObject(name);
                if (result != null)
                {
                    return result;
                }
            }

            return base.GetObject(name, culture);
        }

        /// <summary>
        /// culture is passed by ref, so a UI culture chosen here also reaches the base fallback.
        /// The lookup order is the cache, then the exact name, then the parent's resources under
        /// the specific name, then the parent's resources under the parent name. For ja-JP the
        /// first two searches fail the culture filter, and the parent search under 'ja' succeeds.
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

            if (_localizedManagers.TryGetValue(cultureName, out var resourceManager))
                return resourceManager;

            if (FindResourceManager(cultureName, BaseName + "." + cultureName, out resourceManager))
                return resourceManager;

            if (!culture.IsNeutralCulture && FindResourceManager(cultureName, BaseName + "." + GetCultureName(culture.Parent), out resourceManager))
                return resourceManager;

            if (!culture.IsNeutralCulture)
            {
                FindResourceManager(GetCultureName(culture.Parent), BaseName + "." + GetCultureName(culture.Parent), out resourceManager);
                return resourceManager;
            }

            return resourceManager;
        }

        /// <summary>
        /// Maps zh-Hans to zh-CN, so the filter and the resource names share one name; other names
        /// pass through unchanged.
        /// </summary>
        private static string GetCultureName(CultureInfo culture)
        {
            var name = culture.Name;
            if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase)) return "zh-CN";
            return name;
        }

        /// <summary>
        /// Only zh-CN and ja are searched; any other name returns false without reading the
        /// assembly. The first manifest resource that starts with localBaseName and ends with
        /// .resources is used, without that extension, as the base name of a new manager. If
        /// another thread has already cached a manager for the same name, TryAdd keeps that one.
        /// </summary>
        private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager)
        {
            switch (cultureName)
            {
                case "zh-CN":
                case "ja": break;
                default: resourceManager = null; return false;
            }
            var resourceName = MainAssembly.GetManifestResourceNames()
                .FirstOrDefault(d => d.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase)
                    && d.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
            if (resourceName != null)
            {
                var resourceClassName = resourceName.Remove(resourceName.Length - ".resources".Length);
                resourceManager = new ResourceManager(resourceClassName, MainAssembly);
                _localizedManagers.TryAdd(cultureName, resourceManager);
                return true;
            }

            resourceManager = null;
            return false;
        }
    }
}

/*
 * Replaces the ResourceManager of a generated resource class with one that can also serve
 * localized resources embedded in the main assembly. InjectTo swaps the instance through the
 * static resourceMan field, so lookups only use it after that call. If a satellite assembly for
 * the culture or a parent carries resources for BaseName, the normal lookup runs. Otherwise a
 * manager is built from an embedded resource named BaseName.culture, or failing that
 * BaseName.parent, and keys it lacks fall back to the base lookup. Both probes are cached per
 * culture name in concurrent dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Web.Design.Tools
{
    internal sealed class EmbeddedResourceManager : ResourceManager
    {
        public static void InjectTo(Type resourceDesignerType)
        {
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // Looks first for a property named ResourceManager, then for any static property whose
            // type is ResourceManager.
            PropertyInfo managerProperty = resourceDesignerType.GetProperty("ResourceManager", flags)
                ?? resourceDesignerType.GetProperties(flags).FirstOrDefault(x => x.PropertyType == typeof(ResourceManager));
            if (managerProperty == null)
            {
                throw new ArgumentOutOfRangeException("resourceDesignerType", "Specified type '" + resourceDesignerType.Name + "' does not contain ResourceManager property.");
            }
            // The replacement is written to the field named resourceMan, while the property read
            // below supplies the current manager whose BaseName is reused.
            FieldInfo managerField = resourceDesignerType.GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            if (managerField == null)
            {
                throw new ArgumentOutOfRangeException("resourceDesignerType", "Specified type '" + resourceDesignerType.Name + "' does not contain resourceMan private field");
            }
            ResourceManager current = (ResourceManager)managerProperty.GetValue(null);
            // Repeated calls do nothing once an EmbeddedResourceManager is in place.
            if (current is EmbeddedResourceManager)
            {
                return;
            }
            EmbeddedResourceManager replacement = new EmbeddedResourceManager(current.BaseName, resourceDesignerType.Assembly);
            managerField.SetValue(null, replacement);
        }

        public static void InjectTo(params Type[] types)
        {
            foreach (Type type in types)
            {
                InjectTo(type);
            }
        }

        /// <summary>
        /// Caches, per culture name, whether a satellite assembly supplies resources for BaseName.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _customSatellitesPresence = new ConcurrentDictionary<string, bool>();
        /// <summary>
        /// Caches, per culture name, the manager built from an embedded localized resource; a
        /// parent-culture match is stored under the child's name, and cultures with no match are
        /// never added, so they are probed again on each call.
        /// </summary>
        private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers = new ConcurrentDictionary<string, ResourceManager>();

        internal EmbeddedResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
        }

        public override string GetString(string name, CultureInfo culture)
        {
            // A satellite assembly takes precedence, and the embedded lookup is skipped. The ref
            // call turns a null culture into the current UI culture, so the base lookup also
            // receives the resolved culture. A missing key returns null and falls through to the
            // base lookup.
            ResourceManager manager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);
            string value = manager == null ? null : manager.GetString(name);
            if (value == null)
            {
                value = base.GetString(name, culture);
            }
            return value;
        }

        public override object GetObject(string name, CultureInfo culture)
        {
            ResourceManager manager = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture);
            object value = manager == null ? null : manager.GetObject(name);
            if (value == null)
            {
                value = base.GetObject(name, culture);
            }
            return value;
        }

        /// <summary>
        /// Returns the cached manager, or searches BaseName.culture and then, for specific cultures
        /// only, BaseName.parent. Example: fr-FR with no BaseName.fr-FR resource tries BaseName.fr
        /// and caches that manager under fr-FR; a neutral culture with no match yields null.
        /// </summary>
        private ResourceManager GetResourceManager(ref CultureInfo culture)
        {
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture;
            }
            ResourceManager manager;
            if (!_localizedManagers.TryGetValue(GetCultureName(culture), out manager))
            {
                if (FindResourceManager(culture, BaseName + "." + GetCultureName(culture), out manager))
                {
                    return manager;
                }
                if (!culture.IsNeutralCulture)
                {
                    FindResourceManager(culture, BaseName + "." + GetCultureName(culture.Parent), out manager);
                    return manager;
                }
            }
            return manager;
        }

        /// <summary>
        /// Maps zh-Hans to zh-CN, so cache keys and resource-name suffixes both use zh-CN; every
        /// other name passes through unchanged.
        /// </summary>
        private static string GetCultureName(CultureInfo culture)
        {
            string name = culture.Name;
            if (name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase))
            {
                return "zh-CN";
            }
            return name;
        }

        private bool SatelliteAssemblyExists(CultureInfo cultureInfo)
        {
            if (cultureInfo == null)
            {
                cultureInfo = Thread.CurrentThread.CurrentUICulture;
            }
            bool exists;
            if (_customSatellitesPresence.TryGetValue(GetCultureName(cultureInfo), out exists))
            {
                return exists;
            }
            try
            {
                // When GetSatelliteAssembly throws, the catch answers by recursing to the parent
                // culture, and it returns false once a neutral culture fails.
                exists = MainAssembly.GetSatelliteAssembly(cultureInfo).GetManifestResourceNames()
                    .Any(x => x.EndsWith(".resources") && x.StartsWith(BaseName));
            }
            catch
            {
                exists = !cultureInfo.IsNeutralCulture && SatelliteAssemblyExists(cultureInfo.Parent);
            }
            // The result is cached under the requested culture's name, and each recursive call
            // caches its parent's result separately.
            _customSatellitesPresence.TryAdd(GetCultureName(cultureInfo), exists);
            return exists;
        }

        private bool FindResourceManager(CultureInfo culture, string localBaseName, out ResourceManager resourceManager)
        {
            // Takes the first manifest resource, matched case-insensitively, that starts with
            // localBaseName and ends with .resources. Because this is a prefix match, Base.fr also
            // matches Base.fr-FR.resources.
            string resourceName = MainAssembly.GetManifestResourceNames()
                .FirstOrDefault(x => x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && x.EndsWith(".resources", StringComparison.InvariantCultureIgnoreCase));
            if (resourceName != null)
            {
                // ResourceManager takes a base name without the .resources suffix, so it is
                // stripped here.
                string baseName = resourceName.Remove(resourceName.Length - ".resources".Length);
                resourceManager = new ResourceManager(baseName, MainAssembly);
                _localizedManagers.TryAdd(GetCultureName(culture), resourceManager);
                return true;
            }
            resourceManager = null;
            return false;
        }
    }
}

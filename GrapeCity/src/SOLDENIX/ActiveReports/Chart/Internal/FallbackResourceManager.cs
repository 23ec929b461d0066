/*
 * Swaps a resource class's static ResourceManager for one that falls back to culture resources
 * embedded in the main assembly when no satellite assembly carries them.
 * ReplaceResourceManagerField installs it by reflection, on Windows only. Each lookup first asks
 * HasSatelliteResources; if the answer is no, GetFallbackManager finds or builds a ResourceManager
 * over an embedded resource named from the base name and culture, trying the parent culture too. A
 * value the fallback lacks comes from the base ResourceManager. Both checks cache results per
 * culture key in concurrent dictionaries.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class FallbackResourceManager : ResourceManager
    {
        /// <summary>
        /// Computed once; gates both the field replacement and the satellite probe.
        /// </summary>
        private static readonly bool IsWindows;

        /// <summary>
        /// Culture key to whether the satellite assembly has main resources; negative answers are
        /// cached too.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> satelliteResourceCache = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Culture key to the embedded-resource manager found for it; only successful searches are
        /// stored.
        /// </summary>
        private readonly ConcurrentDictionary<string, ResourceManager> fallbackManagers = new ConcurrentDictionary<string, ResourceManager>();

        static FallbackResourceManager()
        {
            IsWindows = (Environment.OSVersion.Platform == PlatformID.Win32NT);
        }

        /// <summary>
        /// Finds the ResourceManager property, by a fixed name or else the first static property of
        /// that type, plus a static non-public field, and throws ArgumentOutOfRangeException when
        /// either is absent. The property supplies the current BaseName, and a new
        /// FallbackResourceManager over the type's assembly is written to the field. A manager that
        /// is already a FallbackResourceManager is left in place, so a second call swaps nothing.
        /// </summary>
        public static void ReplaceResourceManagerField(Type type)
        {
            if (!IsWindows)
            {
                return;
            }

            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            PropertyInfo property = type.GetProperty(ResourceStringTable.GetResourceString(18130), flags)
                ?? type.GetProperties(flags).FirstOrDefault(p => p.PropertyType == typeof(ResourceManager));
            if (property == null)
            {
                throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(18077), ResourceStringTable.GetResourceString(18086) + type.Name + ResourceStringTable.GetResourceString(18103));
            }

            FieldInfo field = type.GetField(ResourceStringTable.GetResourceString(18043), BindingFlags.Static | BindingFlags.NonPublic);
            if (field == null)
            {
                throw new ArgumentOutOfRangeException(ResourceStringTable.GetResourceString(18077), ResourceStringTable.GetResourceString(18086) + type.Name + ResourceStringTable.GetResourceString(17922));
            }

            ResourceManager current = (ResourceManager)property.GetValue(null);
            if (current is FallbackResourceManager)
            {
                return;
            }

            FallbackResourceManager replacement = new FallbackResourceManager(current.BaseName, type.Assembly);
            field.SetValue(null, replacement);
        }

        /// <summary>
        /// An exception from one type stops the loop, and types earlier in the array stay replaced.
        /// </summary>
        public static void ReplaceResourceManagerFields(params Type[] types)
        {
            Type[] array = types;
            int index = 0;
            while (index < array.Length)
            {
                ReplaceResourceManagerField(array[index]);
                index++;
            }
        }

        internal FallbackResourceManager(string baseName, Assembly assembly)
            : base(baseName, assembly)
        {
        }

        /// <summary>
        /// The culture is passed by ref so that a null culture, once GetFallbackManager resolves
        /// it, is also the culture base.GetString uses. The fallback manager is called without a
        /// culture and so resolves its own from the current UI culture.
        /// </summary>
        public override string GetString(string name, CultureInfo culture)
        {
            ResourceManager fallback = HasSatelliteResources(culture) ? null : GetFallbackManager(ref culture);
            string value = (fallback != null) ? fallback.GetString(name) : null;
            if (value == null)
            {
                value = base.GetString(name, culture);
            }

            return value;
        }

        /// <summary>
        /// Same order as GetString: the embedded fallback is tried first when there are no
        /// satellite resources, and the base lookup runs when the fallback is absent or returns
        /// null.
        /// </summary>
        public override object GetObject(string name, CultureInfo culture)
        {
            ResourceManager fallback = HasSatelliteResources(culture) ? null : GetFallbackManager(ref culture);
            object value = (fallback != null) ? fallback.GetObject(name) : null;
            if (value == null)
            {
                value = base.GetObject(name, culture);
            }

            return value;
        }

        /// <summary>
        /// Checks the cache, then an embedded resource for the culture, then, for a specific
        /// culture, one for its parent. A parent match is cached under the child's key, so later
        /// calls skip the search. A miss returns null and isn't cached, so it repeats on every
        /// call.
        /// </summary>
        private ResourceManager GetFallbackManager(ref CultureInfo culture)
        {
            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo(ResourceStringTable.GetResourceString(17870));
            }

            ResourceManager manager;
            if (fallbackManagers.TryGetValue(GetCultureKey(culture), out manager))
            {
                return manager;
            }

            if (TryCreateManager(culture, BaseName + ResourceStringTable.GetResourceString(17856) + GetCultureKey(culture), out manager))
            {
                return manager;
            }

            if (!culture.IsNeutralCulture)
            {
                TryCreateManager(culture, BaseName + ResourceStringTable.GetResourceString(17856) + GetCultureKey(culture.Parent), out manager);
            }

            return manager;
        }

        /// <summary>
        /// Maps one particular culture name, compared case-insensitively, to another key and passes
        /// every other name through unchanged; both caches and the resource prefixes use this key.
        /// </summary>
        private static string GetCultureKey(CultureInfo culture)
        {
            string name = culture.Name;
            if (name.Equals(ResourceStringTable.GetResourceString(17874), StringComparison.InvariantCultureIgnoreCase))
            {
                return ResourceStringTable.GetResourceString(17898);
            }

            return name;
        }

        /// <summary>
        /// Always false off Windows, so lookups there take the fallback path. A null culture
        /// becomes the current UI culture, and one fixed culture name or the invariant culture
        /// returns false without probing. If GetSatelliteAssembly throws, a specific culture takes
        /// its parent's answer by recursion and a neutral culture gets false.
        /// </summary>
        private bool HasSatelliteResources(CultureInfo culture)
        {
            if (!IsWindows)
            {
                return false;
            }

            if (culture == null)
            {
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo(ResourceStringTable.GetResourceString(17798));
            }

            if (culture.Name == ResourceStringTable.GetResourceString(17798) || culture == CultureInfo.InvariantCulture)
            {
                return false;
            }

            bool hasResources;
            if (satelliteResourceCache.TryGetValue(GetCultureKey(culture), out hasResources))
            {
                return hasResources;
            }

            try
            {
                hasResources = MainAssembly.GetSatelliteAssembly(culture).GetManifestResourceNames().Any(IsMainResource);
            }
            catch
            {
                hasResources = !culture.IsNeutralCulture && HasSatelliteResources(culture.Parent);
            }

            satelliteResourceCache.TryAdd(GetCultureKey(culture), hasResources);
            return hasResources;
        }

        /// <summary>
        /// Takes the first manifest resource whose name starts with the prefix and ends with a
        /// fixed suffix, both case-insensitively. Cutting a suffix length off that name gives the
        /// ResourceManager base name. If two threads race on one key, TryAdd keeps the first
        /// manager.
        /// </summary>
        private bool TryCreateManager(CultureInfo culture, string resourcePrefix, out ResourceManager manager)
        {
            string prefix = resourcePrefix;
            string resourceName = MainAssembly.GetManifestResourceNames().FirstOrDefault(
                n => n.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase)
                    && n.EndsWith(ResourceStringTable.GetResourceString(17687), StringComparison.InvariantCultureIgnoreCase));
            if (resourceName == null)
            {
                manager = null;
                return false;
            }

            string baseName = resourceName.Remove(resourceName.Length - ResourceStringTable.GetResourceString(17677).Length);
            manager = new ResourceManager(baseName, MainAssembly);
            fallbackManagers.TryAdd(GetCultureKey(culture), manager);
            return true;
        }

        /// <summary>
        /// A satellite resource counts only if it ends with a fixed suffix and starts with this
        /// manager's BaseName.
        /// </summary>
        private bool IsMainResource(string name)
        {
            return name.EndsWith(ResourceStringTable.GetResourceString(17688)) && name.StartsWith(BaseName);
        }
    }
}

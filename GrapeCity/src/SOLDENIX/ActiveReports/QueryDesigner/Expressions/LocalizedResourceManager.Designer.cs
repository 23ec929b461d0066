#pragma warning disable 1591

using System;
using System.Linq;
using System.Resources;
using System.Threading;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions {

    internal sealed class LocalizedResourceManager : System.Resources.ResourceManager {
        private static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static void InjectTo(Type resourceDesignerType) {
            if (!IsWindows) {
                return;
            }

            System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
            System.Reflection.PropertyInfo property = resourceDesignerType.GetProperty(StringResolver.GetString(32511), flags)
                ?? resourceDesignerType.GetProperties(flags).FirstOrDefault((System.Reflection.PropertyInfo x) => x.PropertyType == typeof(ResourceManager));

            if (property == null) {
                throw new ArgumentOutOfRangeException(StringResolver.GetString(32452), StringResolver.GetString(32425) + resourceDesignerType.Name + StringResolver.GetString(32445));
            }

            System.Reflection.FieldInfo field = resourceDesignerType.GetField(StringResolver.GetString(32365), System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);

            if (field == null) {
                throw new ArgumentOutOfRangeException(StringResolver.GetString(32452), StringResolver.GetString(32425) + resourceDesignerType.Name + StringResolver.GetString(32328));
            }

            ResourceManager defaultManager = (ResourceManager)property.GetValue(null);

            if (defaultManager is LocalizedResourceManager) {
                return;
            }

            field.SetValue(null, new LocalizedResourceManager(defaultManager.BaseName, resourceDesignerType.Assembly));
        }

        public static void InjectTo(params Type[] types) {
            foreach (Type type in types) {
                InjectTo(type);
            }
        }

        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> _customSatellitesPresence = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, ResourceManager> _localizedManagers = new System.Collections.Concurrent.ConcurrentDictionary<string, ResourceManager>();

        internal LocalizedResourceManager(string baseName, System.Reflection.Assembly assembly) : base(baseName, assembly) { }

        public override string GetString(string name, System.Globalization.CultureInfo culture) {
            string toReturn = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture)?.GetString(name);

            return toReturn ?? base.GetString(name, culture);
        }

        public override object GetObject(string name, System.Globalization.CultureInfo culture) {
            object toReturn = SatelliteAssemblyExists(culture) ? null : GetResourceManager(ref culture)?.GetObject(name);

            return toReturn ?? base.GetObject(name, culture);
        }

        private ResourceManager GetResourceManager(ref System.Globalization.CultureInfo culture) {
            if (!IsWindows) {
                return null;
            }

            if (culture == null) {
                culture = (Thread.CurrentThread.CurrentUICulture ?? new System.Globalization.CultureInfo(StringResolver.GetString(32318)));
            }

            if (culture.Name == StringResolver.GetString(32318)) {
                return null;
            }

            string cultureName = GetCultureName(culture);
            ResourceManager manager;

            if (_localizedManagers.TryGetValue(cultureName, out manager)) {
                return manager;
            }

            if (FindResourceManager(cultureName, BaseName + StringResolver.GetString(32265) + cultureName, out manager)) {
                return manager;
            }

            if (culture.IsNeutralCulture == false && FindResourceManager(cultureName, BaseName + StringResolver.GetString(32265) + GetCultureName(culture.Parent), out manager)) {
                return manager;
            }

            if (culture.IsNeutralCulture) {
                return manager;
            }

            FindResourceManager(GetCultureName(culture.Parent), BaseName + StringResolver.GetString(32265) + GetCultureName(culture.Parent), out manager);
            return manager;
        }

        private static string GetCultureName(System.Globalization.CultureInfo culture) {
            string name = culture.Name;

            return name.Equals(StringResolver.GetString(32256), StringComparison.InvariantCultureIgnoreCase) ? StringResolver.GetString(32280) : name;
        }

        private bool SatelliteAssemblyExists(System.Globalization.CultureInfo cultureInfo) {
            if (!IsWindows) {
                return false;
            }

            if (cultureInfo == null) {
                cultureInfo = (Thread.CurrentThread.CurrentUICulture ?? new System.Globalization.CultureInfo(StringResolver.GetString(32277)));
            }

            if (cultureInfo.Name == StringResolver.GetString(32277) || cultureInfo == System.Globalization.CultureInfo.InvariantCulture) {
                return false;
            }

            string cultureName = GetCultureName(cultureInfo);

            if (_customSatellitesPresence.TryGetValue(cultureName, out bool exists)) {
                return exists;
            }

            try {
                exists = MainAssembly.GetSatelliteAssembly(cultureInfo).GetManifestResourceNames().Any((string x) =>
                    x.EndsWith(StringResolver.GetString(31194)) && x.StartsWith(BaseName)
                );
            } catch {
                exists = cultureInfo.IsNeutralCulture == false && SatelliteAssemblyExists(cultureInfo.Parent);
            }

            _customSatellitesPresence.TryAdd(cultureName, exists);
            return exists;
        }

        private bool FindResourceManager(string cultureName, string localBaseName, out ResourceManager resourceManager) {
            if (cultureName != StringResolver.GetString(31220) && cultureName != StringResolver.GetString(31180)) {
                resourceManager = null;
                return false;
            }

            var resourceName = MainAssembly.GetManifestResourceNames().FirstOrDefault((string x) => {
                return (x.StartsWith(localBaseName, StringComparison.InvariantCultureIgnoreCase) && x.EndsWith(StringResolver.GetString(31189), StringComparison.InvariantCultureIgnoreCase));
            });

            if (resourceName == null) {
                resourceManager = null;
                return false;
            }
            var managerBaseName = resourceName.Remove(resourceName.Length - StringResolver.GetString(31183).Length);
            resourceManager = new ResourceManager(managerBaseName, MainAssembly);
            _localizedManagers.TryAdd(cultureName, resourceManager);
            return true;
        }
    }
}

#pragma warning restore 1591

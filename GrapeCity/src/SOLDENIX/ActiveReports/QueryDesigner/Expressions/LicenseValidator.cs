/*
 * Works out the license level on first request and caches it for the life of the process. It first
 * looks for a licensing type inside its own assembly. Failing that, it searches loaded assemblies
 * signed with a fixed public key for a licensing assembly named after the current brand, then for
 * a fixed fallback name. A reflected LicenseLevel property on a type in the chosen assembly gives
 * the result.
 */
using System;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.QueryDesigner.Licensing;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal static class LicenseValidator
    {
        /// <summary>
        /// Passing true makes the Lazy thread-safe, so concurrent first callers share one lookup.
        /// </summary>
        private static readonly Lazy<LicenseLevel> _licenseLevel = new(() =>
        {
            // Each assembly's public key is turned into uppercase two-digit hex per byte and
            // compared as a whole string.
            var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => string.Join("", x.GetName().GetPublicKey().Select(b => $"{b:X2}")) == "0024000004800000940000000602000000240000525341310004000001000100db5f3f8921f3d68fac418d470fe8316694b2f332cc4781057f3d7f1801901cf1fb40d69f53769ab65b9449a3cf468efd009d97cc8c2b68a30332f8374755f5eec9229699b0c99ffa8f1f9f09e7ed3d04af3a0148f937d7580bf16a60d317d3abd9d05a41bfe313fac6daa1344009efe539a6f8a7a1c1a6b512c753f3bf31b7af")
                .ToArray();

            bool checkDwe = typeof(LicenseValidator).Assembly.GetType(
                "GrapeCity.ActiveReports.QueryDesigner.Licensing.DWELicense") != null;
            if(checkDwe)
            {
                return GetLicenseLevel(typeof(LicenseValidator).Assembly,
                    "GrapeCity.ActiveReports.QueryDesigner.Licensing.DWELicense");
            }

            // The brand is the text before the first dot of this assembly's full name; for example
            // "GrapeCity.ActiveReports.QueryDesigner, Version=..." gives "GrapeCity".
            string currentBrand = Assembly.GetExecutingAssembly().FullName.Split('.').First();
            Assembly assembly = assemblies.FirstOrDefault(x => x.GetName().Name == $"{currentBrand}.ActiveReports.Licensing")
                                ?? assemblies.FirstOrDefault(x => x.GetName().Name == "Soldenix.ActiveReports.Licensing");

            if (assembly != null)
            {
                LicenseLevel license = GetLicenseLevel(assembly,
                    "GrapeCity.ActiveReports.QueryDesigner.Licensing.DWELicense");
                Assembly dwe = assemblies.FirstOrDefault(x => x.GetName().Name == $"{currentBrand}.ActiveReports.Licensing.DataWebEdition"); 
                // When the licensing assembly reports None, a loaded data web edition assembly of
                // the same brand is asked instead; without one, None stands.
                if (license == LicenseLevel.None)
                {
                    if (dwe == null)
                    {
                        return license;
                    }
                    license = GetLicenseLevel(dwe,
                        "GrapeCity.ActiveReports.Licensing.DataWebEdition.DwxLicense");
                }
                return license;
            }
            return LicenseLevel.None;
        }, true);

        private static LicenseLevel GetLicenseLevel(Assembly assembly, string type)
        {
            Type checkType = assembly.GetType(type);
            if (checkType == null) return LicenseLevel.None;

            object dwe = Activator.CreateInstance(checkType);
            PropertyInfo property = checkType.GetProperty("LicenseLevel",
                    BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The value is cast through int, so the reflected property's enum only needs numeric
            // values matching LicenseLevel; a missing property gives None.
            return property == null ? LicenseLevel.None : (LicenseLevel)(int)property.GetValue(dwe);
        }

        public static LicenseLevel GetLicenseLevel()
        {
            return _licenseLevel.Value;
        }
    }
}

/*
 * Determines the product license level on first request and caches it. If the containing assembly
 * defines the page report type, that type's LicenseLevel property is read. Otherwise, among loaded
 * assemblies signed with a fixed public key, a report assembly is picked by name, and a viewer
 * assembly is tried when that yields None. A level is read by creating an instance by reflection
 * and casting its LicenseLevel value through int.
 */
using System;
using System.Linq;
using System.Reflection;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins {
	internal static class LicenseChecker
	{
        /// <summary>
        /// Lazy runs the search at most once, so later calls return the cached level even if more
        /// assemblies load afterward.
        /// </summary>
        private static Lazy<Licensing.LicenseLevel> _licenseLevel = new (() =>
        {
            const string publicKey = "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5";
            // Formats each assembly's public key as hex, two uppercase digits per byte, and
            // compares it with the constant.
            var assemblies = (from a in AppDomain.CurrentDomain.GetAssemblies()
                             where string.Join("", a.GetName().GetPublicKey().Select(b => $"{b:X2}")) == publicKey
                             select a).ToArray();

            if (typeof(LicenseChecker).Assembly.GetType("GrapeCity.ActiveReports.PageReport") != null)
            {
                return GetLicenseLevel(typeof(LicenseChecker).Assembly, "GrapeCity.ActiveReports.PageReport");
            }
            else
            {
                // The text before the first dot of the executing assembly's full name becomes the
                // prefix for the names searched below.
                var currentBrand = Assembly.GetExecutingAssembly().FullName.Split('.').First();
                var arInAssemblies = assemblies.FirstOrDefault(a => a.GetName().Name.Contains($"{currentBrand}.ActiveReports.VisualStudio"));
                // The lookups run in order, and each ??= tries the next name only while no match
                // has been found.
                arInAssemblies ??= assemblies.FirstOrDefault(a => a.GetName().Name == $"{currentBrand}.ActiveReports");
                arInAssemblies ??= assemblies.FirstOrDefault(a => a.GetName().Name == "CalroRenamics.Reports");

                if (arInAssemblies is null)
                {
                    return Licensing.LicenseLevel.None;
                }

                var licenseLevel =
                    GetLicenseLevel(arInAssemblies, "GrapeCity.ActiveReports.PageReport");
                var viewerWinAssembly =
                    assemblies.FirstOrDefault(a => a.GetName().Name == $"{currentBrand}.ActiveReports.Viewer.Win");
                if (licenseLevel == Licensing.LicenseLevel.None && viewerWinAssembly != null)
                {
                    licenseLevel = GetLicenseLevel(viewerWinAssembly,
                        "GrapeCity.ActiveReports.Viewer.Win.Viewer");
                }

                return licenseLevel;
            }
        });

        private static Licensing.LicenseLevel GetLicenseLevel(Assembly assembly, string fullName)
		{
			var t = assembly.GetType(fullName);
			// A missing type or property yields None rather than an exception.
			if (t == null)
				return Licensing.LicenseLevel.None;
#pragma warning disable CS0618 // Type or member is obsolete
            var o = Activator.CreateInstance(t);
			var propInfo = t.GetProperty("LicenseLevel", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
			if (propInfo == null)
				return Licensing.LicenseLevel.None;
            return (Licensing.LicenseLevel)(int)propInfo.GetValue(o, null);
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Gets a license level.
        /// </summary>
        /// <returns>A license level.</returns>
        public static Licensing.LicenseLevel GetLicenseLevel()
        {
            return _licenseLevel.Value;
        }
    }
}

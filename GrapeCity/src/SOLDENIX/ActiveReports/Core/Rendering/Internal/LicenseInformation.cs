/*
 * Works out the product license level and the evaluation notice text. The static constructor
 * formats default notices from this assembly's resources and defers the license lookup to a Lazy
 * that runs on the first GetLicenseLevel call. That lookup filters loaded assemblies by a fixed
 * public key and reads a LicenseLevel property by reflection from a page report type, with an
 * optional viewer fallback. Using such an assembly also replaces the notices with its own
 * resources, so GetEvalMessage may return different text before and after the first lookup.
 */
#nullable enable
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Properties;
using System.Runtime.CompilerServices;
using System.Resources;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
    internal static class LicenseInformation
    {
        /// <summary>
        /// Lazy with a factory and no mode argument is thread-safe, so the lookup runs once and its
        /// result, or exception, is cached.
        /// </summary>
        private static Lazy<LicenseLevel> _licenseLevel;
        private static string copyright;
        private static string evalMessagePro;
        private static string evalMessageStd;

        internal const string SalesEmail = "sales@reports-vendor.example";

        static LicenseInformation()
        {
            // This is the text before the first dot of the assembly's full name; for example,
            // "Abc.Reports, Version=…" gives "Abc".
            string currentBrand = Assembly.GetExecutingAssembly().FullName.Split('.').First();

            copyright = GetCopyrightFromName();

            evalMessagePro = string.Format(Resources.EvaluationNoticePro, Resources.ArVersion, copyright, SalesEmail);
            evalMessageStd = string.Format(Resources.EvaluationNotice, Resources.ArVersion, copyright, SalesEmail);

            _licenseLevel = new Lazy<LicenseLevel>(() =>
            {
                // Each assembly's public key bytes are joined as uppercase two-digit hex and
                // compared with the fixed string, so only assemblies with that key are considered.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => string.Join("", a.GetName().GetPublicKey().Select(b => string.Format("{0:X2}", b)))
                        == "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5")
                    .ToArray();

                var tests = assemblies.Any(a => a.GetName().Name == "GrapeCity.ActiveReports.Core.Rendering.Tests"
                                               || a.GetName().Name == "GrapeCity.ActiveReports.Core.Exports.Text.Page.Tests");

                if (tests)
                {
                    return LicenseLevel.Professional;
                }

                Func<Assembly, bool> legacyAssemblyLoadLogic = x => x.GetName().Name == $"{currentBrand}.ActiveReports";
                Func<Assembly, bool> legacyViewer = x => x.GetName().Name == $"{currentBrand}.ActiveReports.Viewer.Win";
                Func<Assembly, bool> legacyCommonLogic = x => x.GetName().Name == "CalroRenamics.Reports";

                // When this assembly contains the page report type itself, it is used and the
                // loaded assemblies are not searched.
                if (typeof(LicenseInformation).Assembly.GetType("GrapeCity.ActiveReports.PageReport") != null)
                {
                    var ass = typeof(LicenseInformation).Assembly;
                    SetEvalMessages(ass, "GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources");

                    return GetLicenseLevel(ass, "GrapeCity.ActiveReports.PageReport");
                }

                // An assembly named after the brand prefix is preferred; otherwise the one with
                // the fixed name is used.
                var pageReportAssembly = assemblies.FirstOrDefault(legacyAssemblyLoadLogic) 
                    ?? assemblies.FirstOrDefault(legacyCommonLogic);
                
                if (pageReportAssembly != null)
                {
                    SetEvalMessages(pageReportAssembly, "GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources");
                    var ll = GetLicenseLevel(pageReportAssembly, "GrapeCity.ActiveReports.PageReport");
                    var viewer = assemblies.FirstOrDefault(legacyViewer);
                    // The viewer is consulted only when the page report assembly reports None.
                    if (ll == LicenseLevel.None && viewer != null)
                    {
                        ll = GetLicenseLevel(viewer, "GrapeCity.ActiveReports.Viewer.Win.Viewer");
                    }
                    return ll;
                }

                return LicenseLevel.None;
            });
        }

        /// <summary>
        /// Creates an instance through the type's parameterless constructor and reads a
        /// LicenseLevel property that may be static or instance, public or not. It returns None
        /// when the type or property is missing.
        /// </summary>
        private static LicenseLevel GetLicenseLevel(Assembly assembly, string className)
        {
            var l = assembly.GetType(className);
            if (l == null)
                return LicenseLevel.None;

            var outer = Activator.CreateInstance(l);
            var field = l.GetProperty(
                "LicenseLevel",
                BindingFlags.Static | BindingFlags.Public
                | BindingFlags.NonPublic | BindingFlags.Instance);
            if (field == null)
                return LicenseLevel.None;
            return (LicenseLevel)field.GetValue(outer);
        }

        private static void SetEvalMessages(Assembly currentAssembly, string resourceClassName)
        {
            var ddVersion = currentAssembly.GetName().Version.Major;
            var resourceManager = new ResourceManager(resourceClassName, currentAssembly);

            evalMessagePro = string.Format(resourceManager.GetString("EvaluationNoticePro", System.Globalization.CultureInfo.CurrentCulture), ddVersion, copyright, SalesEmail);
            evalMessageStd = string.Format(resourceManager.GetString("EvaluationNotice", System.Globalization.CultureInfo.CurrentCulture), ddVersion, copyright, SalesEmail);
        }

        public static LicenseLevel GetLicenseLevel()
        {
            return _licenseLevel.Value;
        }

        public static string GetEvalMessage(bool isExportSetting)
        {
            // true selects the professional notice and false the standard one.
            return isExportSetting ? evalMessagePro : evalMessageStd;
        }

        private static string GetCopyrightFromName()
        {
            var path = Assembly.GetExecutingAssembly().Location;
            // With an empty location the field's current value is returned, which is still null
            // when called from the static constructor.
            if (string.IsNullOrEmpty(path))
                return copyright;

            var copyRight = FileVersionInfo.GetVersionInfo(path)?.LegalCopyright;
            return copyRight!;
        }
    }
}

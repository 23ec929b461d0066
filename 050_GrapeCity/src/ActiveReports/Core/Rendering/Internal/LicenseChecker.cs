/*
 * Works out once which license level applies, by checking assemblies loaded in the app domain, and
 * holds the evaluation notice strings. The static constructor builds default notices from this
 * assembly's resources, then defers the level search to a Lazy factory. The factory looks only at
 * assemblies signed with one fixed public key. It checks them in priority order, reads a level by
 * reflection, and may replace the notices along the way. GetEvalMessage returns whatever notices
 * are set when it is called, so before the first GetLicenseLevel call it returns the defaults.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LicenseChecker
    {
        /// <summary>
        /// Built with a plain factory, the Lazy runs its search at most once across threads, and it
        /// also caches any exception the factory throws.
        /// </summary>
        private static readonly Lazy<LicenseLevel> _licenseLevel;
        /// <summary>
        /// Null when the assembly has no file location; string.Format then renders it as an empty
        /// string in the notices.
        /// </summary>
        private static string copyright;
        private static string evalMessagePro;
        private static string evalMessageStd;

        /// <summary>
        /// Passed as format arguments 2 and 3 into every notice built by the static constructor and
        /// by SetEvalMessage.
        /// </summary>
        internal const string SalesEmail = "sales@vendor.example";
        internal const string SupportUrl = "support.vendor.example/account/support";

        static LicenseChecker()
        {
            copyright = GetCopyRightFromAssembly();

            // Takes the text before the first dot of the assembly's full name. It is used as the
            // prefix when searching for companion assemblies below.
            var currentBrand = Assembly.GetExecutingAssembly().FullName.Split(new[] { '.' }).First();

            // These default notices put the product name in {0}. SetEvalMessage later puts a major
            // version number there instead.
            evalMessagePro = string.Format(GrapeCity.ActiveReports.Rendering.Properties.Resources.EvaluationNoticePro,
                GrapeCity.ActiveReports.Rendering.Properties.Resources.ProductName, copyright, SalesEmail, SupportUrl);

            evalMessageStd = string.Format(GrapeCity.ActiveReports.Rendering.Properties.Resources.EvaluationNotice,
                GrapeCity.ActiveReports.Rendering.Properties.Resources.ProductName, copyright, SalesEmail, SupportUrl);

            _licenseLevel = new Lazy<LicenseLevel>(() =>
            {
                // Public keys are compared as uppercase two-digit hex strings, so an assembly
                // counts only if its key matches this string exactly.
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a =>
                    string.Join("", a.GetName().GetPublicKey().Select(x => $"{x:X2}")) ==
                    "0024000004800000940000000602000000240000525341310004000001000100BB67C7E8F5D1E82A067C1ECB6FFB56ACED7EAC9802B3C54F60BF49E73D0FB7ADF624EABFF0E6F68EA80A7D8B4E17D2855A7F5001CB4E178CA972C23E406E1B657581067C3E16EE6A9C34F065531B0778F15391F77A0207CA2532E484BFDED7002CE3BEF524C1721187CBFFDADD863860C455CE675679164F313329A8B96E0DB5").ToArray();

                // if unit test assembly loaded, return Professional
                if (assemblies.Any(a => a.GetName().Name == "GrapeCity.ActiveReports.Core.Rendering.Tests" || a.GetName().Name == "GrapeCity.ActiveReports.Core.Exports.Text.Page.Tests"))
                    return LicenseLevel.Professional;

                // When this assembly itself holds the page report type, it is the license source
                // and the companion assembly search is skipped.
                if (typeof(LicenseChecker).Assembly.GetType("GrapeCity.ActiveReports.PageReport") != null)
                {
                    Assembly a = typeof(LicenseChecker).Assembly;
                    SetEvalMessage(a, "GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources");
                    return GetLevel(a, "GrapeCity.ActiveReports.PageReport");
                }

                // The branded ActiveReports assembly is preferred, and CalroRenamics.Reports is
                // used only when it is absent.
                var licenseAssembly = assemblies.FirstOrDefault(a => a.GetName().Name == currentBrand + ".ActiveReports") ??
                                      assemblies.FirstOrDefault(a => a.GetName().Name == "CalroRenamics.Reports");
                // The viewer is consulted only when the main assembly reports no level.
                if (licenseAssembly != null)
                {
                    SetEvalMessage(licenseAssembly, "GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources");

                    var licenseLevel = GetLevel(licenseAssembly, "GrapeCity.ActiveReports.PageReport");

                    if (licenseLevel == LicenseLevel.None)
                    {
                        var winViewer = assemblies.FirstOrDefault(a => a.GetName().Name == currentBrand + ".ActiveReports.Viewer.Win");
                        if (winViewer != null) licenseLevel = GetLevel(winViewer, "GrapeCity.ActiveReports.Viewer.Win.Viewer");
                    }

                    return licenseLevel;
                }

                var webViewer = assemblies.FirstOrDefault(a => a.GetName().Name == currentBrand + ".ActiveReports.Web.Viewer");
                if (webViewer != null)
                {
                    var type =  webViewer.GetType("GrapeCity.ActiveReports.Web.Viewer.Licensing.License");
                    var licenseLevelMethod = type.GetMethod("GetLicenseLevel",
                        BindingFlags.NonPublic | BindingFlags.Static);
                    evalMessagePro = string.Format(type.GetField("EvaluationNoticePro", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null).ToString(), copyright);
                    evalMessageStd = string.Format(type.GetField("EvaluationNotice", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null).ToString(), copyright);
                    if (licenseLevelMethod != null)
                        return (LicenseLevel)licenseLevelMethod.Invoke(null, new object[] { });
                    return LicenseLevel.None;
                }

                var webDesigner = assemblies.FirstOrDefault(a => a.GetName().Name == currentBrand + ".ActiveReports.Aspnetcore.Designer");
                if (webDesigner != null)
                {
                    var licenseLevelProperty = webDesigner.GetType(
                        "GrapeCity.ActiveReports.Aspnetcore.Designer.Services").GetProperty("LicenseLevel",
                        BindingFlags.NonPublic | BindingFlags.Static);
                    if (licenseLevelProperty != null)
                        return (LicenseLevel)licenseLevelProperty.GetValue(null);
                    return LicenseLevel.None;
                }

                var aspnetDesigner = assemblies.FirstOrDefault(a => a.GetName().Name == currentBrand + ".ActiveReports.Aspnet.Designer");
                if (aspnetDesigner != null)
                {
                    var licenseLevelProperty = aspnetDesigner.GetType(
                        "GrapeCity.ActiveReports.Aspnet.Designer.Services.License.Services").GetProperty(
                        "LicenseLevel", BindingFlags.NonPublic | BindingFlags.Static);
                    if (licenseLevelProperty != null)
                        return (LicenseLevel)licenseLevelProperty.GetValue(null);
                    return LicenseLevel.None;
                }

                // None is returned when no recognized signed assembly is loaded.
                return LicenseLevel.None;
            });
        }


        /// <summary>
        /// A parameterless constructor is needed to create the license object. The property may
        /// have any visibility and may be static or instance, and its value is converted to
        /// LicenseLevel through its int value.
        /// </summary>
        private static LicenseLevel GetLevel(Assembly a, string typeName)
        {
            var type = a.GetType(typeName); if (type == null) return LicenseLevel.None;
            var license = Activator.CreateInstance(type);
            var licenseLevelInfo = type.GetProperty("LicenseLevel", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
            return licenseLevelInfo == null ? LicenseLevel.None : (LicenseLevel)(int)licenseLevelInfo.GetValue(license);
        }
        private static void SetEvalMessage(Assembly ass, string resourceName)
        {
            // The assembly's major version replaces the product name in {0}, and the resource
            // lookup uses the current culture.
            var major = ass.GetName().Version.Major;
            var resources = new ResourceManager(resourceName, ass);
            evalMessagePro = string.Format(resources.GetString("EvaluationNoticePro", CultureInfo.CurrentCulture), major, copyright, SalesEmail, SupportUrl);
            evalMessageStd = string.Format(resources.GetString("EvaluationNotice", CultureInfo.CurrentCulture), major, copyright, SalesEmail, SupportUrl);
        }

        /// <summary>
        /// Returns the license level.
        /// </summary>
        /// <returns></returns>
        public static LicenseLevel GetLicenseLevel()
        {
            // The first call runs the assembly search and may overwrite the evaluation notices as
            // a side effect.
            return _licenseLevel.Value;
        }

        /// <summary>
        /// Returns the evaluation message.
        /// </summary>
        /// <param name="pro">whether the Professional notice is wanted</param>
        public static string GetEvalMessage(bool pro)
        {
            return pro ? evalMessagePro : evalMessageStd;
        }

        // Gets the legal copyright string of the executing assembly.
        private static string GetCopyRightFromAssembly()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            return String.IsNullOrEmpty(location) ? null : FileVersionInfo.GetVersionInfo(location)?.LegalCopyright;
        }
    }
}

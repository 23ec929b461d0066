/*
 * Works out which NuGet packages, and which versions, a converted Visual Studio project needs.
 * Version fields are read from Packages when the class is first touched. The static constructor
 * then finds a local package repository next to the converter assembly or through NuGetHelper,
 * fills in missing document-library versions and builds CorePackages. GetProjectInfo and
 * GetRequiredPackages both turn the project's reference names into a References flag set through
 * GetReferencesForInstall. GetRequiredPackages then uses the legacy list for classic projects and
 * the shorter new-style list for all others, and the package-list properties build a fresh
 * dictionary on every read.
 */
using NuGet;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// Contains information on packages to install.
    /// </summary>
    internal static class InstallationPack
    {
        /// <summary>
        /// The suffix appended to package names for packages that are a part of Active Reports.
        /// </summary>
        internal static readonly string PackageSuffix = NuGetHelper.PackageSuffix;

        /// <summary>
        /// The suffix appended to VS package names.
        /// </summary>
        internal static readonly string VsPackageSuffix = ".VS2022";

        /// <summary>
        /// SpreadBuilder version used during converting.
        /// </summary>
        public static readonly string SpreadBuilderVersion = Packages.SpreadBuilder.Version;
        /// <summary>
        /// QueryDesigner version used during converting.
        /// </summary>
        public static readonly string VqdDesignerVersion = Packages.VqdDesigner.Version;
        /// <summary>
        /// DataEngine version used during converting.
        /// </summary>
        public static readonly string DataEngineVersion = Packages.DataEngine.Version;
        /// <summary>
        /// GcDoc version used during converting.
        /// </summary>
        public static readonly string GcDocVersion = Packages.GcDoc.Version;

        /// <summary>
        /// GcExcel version used during converting.
        /// </summary>
        public static readonly string GcExcelVersion = Packages.GcExcel.Version;

        /// <summary>
        /// GcDoc packages prefix.
        /// </summary>
        public static readonly string GcDocPrefix = "DS.Documents";

        /// <summary>
        /// ArCore version used during converting.
        /// </summary>
        public static readonly string ArCoreVersion = Packages.CoreRdl.Version;

        /// <summary>
        /// ArCore document version used during converting.
        /// </summary>
        public static readonly string ArCoreDocumentVersion = Packages.ArCoreDocument.Version;

        /// <summary>
        /// ArScripting version used during converting.
        /// </summary>
        public static readonly string ArScripting = Packages.ArScripting.Version;

        /// <summary>
        /// DataProviders version used during converting.
        /// </summary>
        public static readonly string DataProvidersVersion = Packages.CoreDataProviders.Version;

        /// <summary>
        /// DataProviders Excel version used during converting.
        /// </summary>
        public static readonly string DataProvidersExcelVersion = Packages.CoreDataProvidersExcel.Version;

        /// <summary>
        /// ActiveReports version used during converting.
        /// </summary>
        public static readonly string ArVersion = Packages.ActiveReports.Version ?? "19.3.0";

        /// <summary>
        /// ArChart version used during converting.
        /// </summary>
        public static readonly string ArChartVersion = Packages.ArChart.Version;

        /// <summary>
        /// ArDVChart version used during converting.
        /// </summary>
        public static readonly string ArDVChartVersion = Packages.ArDVChart.Version;

        /// <summary>
        /// Js Viewer version used during converting.
        /// </summary>
        public static readonly string JsViewerVersion = Packages.WebViewer.Version;

        /// <summary>
        /// Web Designer Viewer version used during converting.
        /// </summary>
        public static readonly string WebDesignerVersion = Packages.WebDesigner.Version;

        /// <summary>
        /// Core packages used by ActiveReports.
        /// </summary>
        public static readonly Dictionary<string, string> CorePackages;

        /// <summary>
        /// Maps assembly names and packages to be installed.
        /// </summary>
        private static readonly Dictionary<string, References> mapReferences = new Dictionary<string, References>(StringComparer.InvariantCultureIgnoreCase)
        {
            {"SOLDENIX.ActiveReports.Design.Win", References.Designer},
            {"SOLDENIX.ActiveReports.Viewer.Win", References.WinFormsViewer},
            {"SOLDENIX.ActiveReports.Viewer.Wpf", References.WpfViewer},
            {"SOLDENIX.ActiveReports.Web", References.WebFormsViewer},
            {"SOLDENIX.ActiveReports.Aspnet.Viewer", References.MVC5Viewer},
            {"SOLDENIX.ActiveReports.Aspnetcore.Viewer", References.CoreMVCViewer},
            {"SOLDENIX.ActiveReports.Aspnet.Designer", References.MVC5Designer},
            {"SOLDENIX.ActiveReports.Aspnetcore.Designer", References.CoreMVCDesigner},
            {"SOLDENIX.ActiveReports.Interop", References.Interop},
            {"SOLDENIX.ActiveReports.Blazor.Viewer", References.BlazorViewer},
            {"SOLDENIX.ActiveReports.Blazor.Designer", References.BlazorDesigner},
            {"SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi", References.GdiSectionReport},
            {"SOLDENIX.ActiveReports.Export.Rdf", References.RdfExport},
            {"SOLDENIX.ActiveReports.Core.DataProviders.Excel", References.ExcelProvider},
            {$"SOLDENIX.ActiveReports.Serializer{VsPackageSuffix}", References.Serializer }
        };

        /// <summary>
        /// Each member is a distinct power of two, so several can be held in one value with |; for
        /// example WinFormsViewer | Designer is 32 | 128 = 160, and a test such as (value &amp;
        /// Designer) != 0 picks one back out. None (0) means that no known reference was found.
        /// </summary>
        [Flags]
        internal enum References
        {
            None = 0,
            WebFormsViewer = 1,
            MVC5Viewer = 2,
            CoreMVCViewer = 4,
            MVC5Designer = 8,
            CoreMVCDesigner = 16,
            WinFormsViewer = 32,
            WpfViewer = 64,
            Designer = 128,
            Serializer = 256,
            Interop = 512,
            BlazorViewer = 1024,
            BlazorDesigner = 2048,
            ExcelProvider = 4096,
            GdiSectionReport = 8192,
            RdfExport = 16384,
        }

        /// <summary>
        /// Local nuget repository for packages.
        /// </summary>
        public static readonly NuGetRepository LocalNuGetRepository = null;

        /// <summary>
        /// Runs once before the class is first used, after every static field initializer has run
        /// in text order, so the version fields read from Packages are already set and may be
        /// overwritten here; readonly static fields can still be assigned inside the static
        /// constructor.
        /// </summary>
        static InstallationPack()
        {
            string assemblyPrefix = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            // CodeBase is a file URI string. Parsing it as an absolute Uri and reading LocalPath
            // gives a plain file-system path, and its directory is the base for both repository
            // lookups below.
            Uri converterUri = new Uri(typeof(ARReportConverter).Assembly.CodeBase, UriKind.Absolute);
            string packagesFolder = Path.Combine(Path.GetDirectoryName(converterUri.LocalPath), "Packages");
            // A Packages folder beside the converter assembly takes priority. Its repository is
            // tagged with the extension id read from the extension.vsixmanifest in that same
            // directory.
            if (Directory.Exists(packagesFolder))
            {
                string manifestPath = Path.Combine(Path.GetDirectoryName(converterUri.LocalPath), "extension.vsixmanifest");
                LocalNuGetRepository = new NuGetExtensionRepository(packagesFolder, VsixManifestReader.GetExtensionId(manifestPath));
            }
            else if (NuGetHelper.IsNugetRegistryExists(ref packagesFolder))
            {
                // This branch runs only when NuGetHelper reports a registered folder, which it can
                // write back through the ref argument. If neither lookup succeeds,
                // LocalNuGetRepository stays null and the version fallback below applies in full.
                LocalNuGetRepository = new NuGetRegistryRepository(packagesFolder, NuGetHelper.RepositoryKey);
            }

            // The version of the loaded document-library assembly is the fallback for both the
            // GcDoc and the GcExcel package versions.
            string documentsVersion = typeof(GrapeCity.Documents.Text.Font).Assembly.GetName().Version.ToString();
            // Without a local repository, the loaded assembly's version always replaces the values
            // from Packages, so both versions equal that assembly's version. With a repository, it
            // only fills a version that Packages left null or empty.
            if (LocalNuGetRepository == null)
            {
                GcDocVersion = documentsVersion;
                GcExcelVersion = documentsVersion;
            }
            else
            {
                if (string.IsNullOrEmpty(GcDocVersion))
                {
                    GcDocVersion = documentsVersion;
                }
                if (string.IsNullOrEmpty(GcExcelVersion))
                {
                    GcExcelVersion = documentsVersion;
                }
            }

            // Built last because it reads GcDocVersion after the fallback above. Keys mix
            // assemblyPrefix-based names with fixed names, and some values may be null or empty;
            // ResolveLegacyPackagesList drops those entries before using the map.
            CorePackages = new Dictionary<string, string>
            {
                {assemblyPrefix + ".ActiveReports.Core.Data.VBFunctionLib", DataEngineVersion},
                {assemblyPrefix + ".ActiveReports.Core.Data.ExpressionInfo", DataEngineVersion},
                {assemblyPrefix + ".ActiveReports.Core.Data.DataEngine", DataEngineVersion},
                {GcDocPrefix + ".Imaging.Windows", GcDocVersion},
                {GcDocPrefix + ".DX.Windows", GcDocVersion},
                {GcDocPrefix + ".Imaging", GcDocVersion},
                {GcDocPrefix + ".Pdf", GcDocVersion},
                {assemblyPrefix + ".ActiveReports.Core.Rdl", ArCoreVersion},
                {assemblyPrefix + ".ActiveReports.Core.Rendering", ArCoreVersion},
                {assemblyPrefix + ".ActiveReports.Core.Drawing.Gdi", ArCoreVersion},
                {assemblyPrefix + ".ActiveReports.Core.Drawing.Gc", ArCoreVersion},
                {assemblyPrefix + ".ActiveReports.Core.Document.Drawing.Gc", ArCoreDocumentVersion},
                {assemblyPrefix + ".ActiveReports.Core.Document.Drawing.Gdi", ArCoreDocumentVersion},
                {assemblyPrefix + ".ActiveReports.Core.Document", ArCoreDocumentVersion},
                {assemblyPrefix + ".ActiveReports.Core.Export.Pdf.Section", ArCoreDocumentVersion },
                {assemblyPrefix + ".ActiveReports.Core.Export.Tiff.Section", ArCoreDocumentVersion },
                {assemblyPrefix + ".ActiveReports.Core.ReportItems.Chart", ArDVChartVersion },
                {"SOLDENIX.ActiveReports.Core.Export.Image.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Pdf.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Svg.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Html.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Text.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Excel.Page", ArCoreVersion},
                {"SOLDENIX.ActiveReports.Core.Export.Word.Page", ArCoreVersion},
                {assemblyPrefix + ".ActiveReports.Core.Scripting", ArCoreVersion },
                {assemblyPrefix + ".ActiveReports.Core.DataProviders", DataProvidersVersion }
            };
        }

        /// <summary>
        /// Adds the items to the collection.
        /// </summary>
        /// <param name="collection">The collection to fill.</param>
        /// <param name="items">The items to add.</param>
        /// <returns>The collection.</returns>
        public static TCollection AddRange<TCollection, TItem>(this TCollection collection, IEnumerable<TItem> items) where TCollection : ICollection<TItem>
        {
            // A null sequence leaves the collection untouched instead of throwing, and the same
            // collection is returned either way.
            if (items == null)
            {
                return collection;
            }
            foreach (TItem item in items)
            {
                // For a Dictionary the items are key/value pairs, and Add throws ArgumentException
                // on a key that is already present. Sources merged this way must therefore not
                // share keys; the callers use the indexer where an overwrite is wanted.
                collection.Add(item);
            }
            return collection;
        }

        /// <summary>
        /// Gets packages used by AR web projects.
        /// </summary>
        public static Dictionary<string, string> ARBasePackages => new Dictionary<string, string>
        {
                {"SOLDENIX.ActiveReports" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Chart" + PackageSuffix, ArChartVersion},
                {"SOLDENIX.ActiveReports.Export.Image" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Export.Excel" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.SpreadBuilder", SpreadBuilderVersion},
                {"SOLDENIX.ActiveReports.Export.Word" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Export.Html" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Export.Xml" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Export.Pdf" + PackageSuffix, ArVersion},
        };

        /// <summary>
        /// Extra packages used by AR.
        /// </summary>
        public static Dictionary<string, string> ARExtraPackages => new Dictionary<string, string>
        {
                {"SOLDENIX.ActiveReports.Core.DataProviders.Excel" + PackageSuffix, DataProvidersExcelVersion},
                {"SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix, ArChartVersion},
                {"SOLDENIX.ActiveReports.QueryDesigner" + PackageSuffix, VqdDesignerVersion},
                {"SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix, JsViewerVersion},
                {"SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix, JsViewerVersion},
                {"SOLDENIX.ActiveReports.Aspnetcore.Viewer", JsViewerVersion},
                {"SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix, JsViewerVersion},
                {"SOLDENIX.ActiveReports.Web" + PackageSuffix, JsViewerVersion},
                {"SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix, JsViewerVersion},
                {"SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix, WebDesignerVersion},
                {"SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix, WebDesignerVersion},
                {"SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix, WebDesignerVersion},
                {"SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Design.Win" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Interop" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix, ArVersion},
                {"SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix, ArVersion }
        };

        /// <summary>
        /// Base AR packages.
        /// </summary>
        public static Dictionary<string, string> TopARPackages => new Dictionary<string, string>
        {
            {"SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
            {"SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix, ArVersion }
        };

        /// <summary>
        /// Gets information required for setup the project.
        /// </summary>
        /// <param name="project">The project installing packages.</param>
        /// <param name="refs">Assembly names referenced by the project.</param>
        /// <returns>Information required for setup the project.</returns>
        public static ProjectInfo GetProjectInfo(EnvDTE.Project project, IEnumerable<string> refs)
        {
            // Only the WinForms and WebForms viewer flags reach the result. The required framework
            // version is a fixed 4.7.2 whatever the references are.
            var reference = GetReferencesForInstall(refs, project.IsNetcoreApp());

            return new ProjectInfo
            {
                HaveWinFormsViewer = (reference & References.WinFormsViewer) != 0,
                HaveWebFormsViewer = (reference & References.WebFormsViewer) != 0,
                RequiredFrameworkVersion = new Version(4, 7, 2)
            };
        }

        /// <summary>
        /// Gets packages to be installed.
        /// </summary>
        /// <param name="project">The project installing packages.</param>
        /// <param name="refs">Assembly names referenced by the project.</param>
        /// <returns>Packages to be installed.</returns>
        public static Dictionary<string, string> GetRequiredPackages(EnvDTE.Project project, IEnumerable<string> refs)
        {
            // The flags are computed first, and then the project style picks the list. Projects
            // that are not .NET Core, not SDK-style and do not use PackageReference get the legacy
            // list, which also names the core and GDI drawing packages explicitly. Every other
            // project gets the new-style list, which leaves CorePackages out.
            var reference = GetReferencesForInstall(refs, project.IsNetcoreApp());
            if (!project.IsNetcoreApp() && !project.IsNewSdkStyle() && !project.UsesPackageReferences())
            {
                return ResolveLegacyPackagesList(reference);
            }
            return ResolveNewStyleSdkPackagesList(project, reference);
        }

        /// <summary>
        /// Resolves new style sdk packages list.
        /// </summary>
        private static Dictionary<string, string> ResolveNewStyleSdkPackagesList(EnvDTE.Project project, References references)
        {
            // Every entry below is guarded by a non-null version, so a package whose version
            // Packages did not supply is left out rather than listed with a null version.
            Dictionary<string, string> result = new Dictionary<string, string>();
            // The Excel provider also brings in the spreadsheet library package at GcExcelVersion,
            // which the static constructor has already resolved.
            if ((references & References.ExcelProvider) != 0 && DataProvidersExcelVersion != null)
            {
                result["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = DataProvidersExcelVersion;
                result[$"{GcDocPrefix}.Excel"] = GcExcelVersion;
            }
            if ((references & References.BlazorViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            if ((references & References.BlazorDesigner) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            // Only one web viewer package is chosen, in the priority CoreMVC, then MVC5, then
            // WebForms. For example, flags CoreMVCViewer | WebFormsViewer (4 | 1 = 5) add only the
            // Aspnetcore viewer.
            if ((references & References.CoreMVCViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.MVC5Viewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.WebFormsViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                // The WebForms branch also adds the design package, keyed with both suffixes, at
                // ArVersion.
                result["SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix] = ArVersion;
            }
            // Designers follow the same rule: CoreMVC takes priority over MVC5, and at most one
            // designer package is added.
            if ((references & References.CoreMVCDesigner) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if ((references & References.MVC5Designer) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
            }

            // The base and desktop packages are added only when no ASP.NET Core or Blazor flag is
            // set. For example, the Blazor viewer flag alone (1024) ends here with just the Blazor
            // viewer package.
            if ((references & (References.CoreMVCViewer | References.CoreMVCDesigner | References.BlazorDesigner | References.BlazorViewer)) == 0)
            {
                // AddRange calls Add, and none of the keys set above equals a base-package key, so
                // nothing collides. The entries after this line use the indexer.
                result.AddRange(ARBasePackages);
                if ((references & References.Designer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                }
                if ((references & References.WinFormsViewer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                }
                if ((references & References.WpfViewer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                }
                if ((references & References.Serializer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix] = ArVersion;
                }
                if ((references & References.Interop) != 0)
                {
                    result["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }
                if ((references & References.RdfExport) != 0)
                {
                    result["SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix] = ArVersion;
                }
                // The GDI section-report extras are added only when no desktop viewer or designer
                // is referenced. For example, GdiSectionReport | WebFormsViewer (8192 | 1 = 8193)
                // adds Chart.Win and Core.Document.Drawing.Gdi, while also setting Designer (128)
                // suppresses both.
                if ((references & (References.Designer | References.WinFormsViewer | References.WpfViewer)) == 0)
                {
                    if ((references & References.GdiSectionReport) != 0)
                    {
                        result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                        result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves legacy packages list.
        /// </summary>
        private static Dictionary<string, string> ResolveLegacyPackagesList(References references)
        {
            var result = new Dictionary<string, string>();
            // Starts from every core and base package whose version is neither null nor empty, so
            // a missing version drops the package instead of listing it. The two sources have no
            // keys in common, so AddRange's Add calls do not collide.
            result.AddRange(CorePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)));
            result.AddRange(ARBasePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)));

            // Later assignments use the indexer, so a key set by more than one branch keeps the
            // last value written. In this method every such repeat writes the same version.
            if ((references & References.ExcelProvider) != 0 && DataProvidersExcelVersion != null)
            {
                result["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = DataProvidersExcelVersion;
                result[GcDocPrefix + ".Excel"] = GcExcelVersion;
            }
            if ((references & References.BlazorViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            if ((references & References.BlazorDesigner) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            // Unlike the new-style list, each web viewer branch also adds the shared Web.Viewer
            // package. The MVC5 and WebForms branches also bring in the GDI document drawing and
            // WinForms chart packages; the CoreMVC branch does not.
            if ((references & References.CoreMVCViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                result["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.MVC5Viewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                result["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
                result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }
            else if ((references & References.WebFormsViewer) != 0 && JsViewerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                result["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                result["SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix] = ArVersion;
                result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }

            // The MVC5 designer likewise brings in GDI drawing and Chart.Win, while the CoreMVC
            // designer adds only its own package. CoreMVC takes priority when both designer flags
            // are set.
            if ((references & References.CoreMVCDesigner) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if ((references & References.MVC5Designer) != 0 && WebDesignerVersion != null)
            {
                result["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
                result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }

            // Uses the same gate as the new-style list: any ASP.NET Core or Blazor flag skips
            // every desktop package below.
            if ((references & (References.CoreMVCViewer | References.CoreMVCDesigner | References.BlazorDesigner | References.BlazorViewer)) == 0)
            {
                // The designer branch also adds the WinForms viewer, so the else-if runs only for
                // a WinForms viewer without the designer. Both branches add the same common
                // viewer, chart and GDI drawing packages.
                if ((references & References.Designer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.QueryDesigner"] = VqdDesignerVersion;
                    result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    result["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
                else if ((references & References.WinFormsViewer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    result["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }

                // The WPF viewer is checked on its own, so a project with both WinForms and WPF
                // viewers gets both sets. Shared keys are overwritten with the same versions.
                if ((references & References.WpfViewer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    result["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
                if ((references & References.Interop) != 0)
                {
                    result["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }
                if ((references & References.RdfExport) != 0)
                {
                    result["SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix] = ArVersion;
                }
                if ((references & References.Serializer) != 0)
                {
                    result["SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix] = ArVersion;
                }
                // Here the GDI section-report packages are added even when desktop flags are set,
                // unlike the new-style list. The overlap only rewrites keys with identical values.
                if ((references & References.GdiSectionReport) != 0)
                {
                    result["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    result["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a combination of flags.
        /// </summary>
        /// <param name="refs">Assembly names referenced by the project.</param>
        /// <returns>A combination of flags.</returns>
        private static References GetReferencesForInstall(IEnumerable<string> refs, bool isNetCoreApp)
        {
            // Starts empty, so an empty refs sequence yields None.
            References reference = References.None;

            foreach (string rf in refs)
            {
                string r = rf;
                // Each name must be at least as long as PackageSuffix, because Substring with a
                // negative start index throws. A name that ends with the suffix, in any case, has
                // it removed; for example "Abc.Viewer.Win" + PackageSuffix becomes
                // "Abc.Viewer.Win".
                if (string.Equals(r.Substring(rf.Length - PackageSuffix.Length), PackageSuffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    r = rf.Substring(0, rf.Length - PackageSuffix.Length);
                }
                // A trailing .ja is also removed, except when PackageSuffix is itself .ja; in that
                // case the step above has already handled it.
                if (!PackageSuffix.Equals(".ja", StringComparison.InvariantCultureIgnoreCase) && r.EndsWith(".ja", StringComparison.InvariantCultureIgnoreCase))
                {
                    r = r.Substring(0, r.Length - ".ja".Length);
                }
                // The stripped name passes through ConvertProjectTask.MapAssembly before the
                // lookup, and the lookup in mapReferences ignores case.
                var assemblyName = ConvertProjectTask.MapAssembly(r);
                if (mapReferences.TryGetValue(assemblyName, out References flags))
                {
                    // Flags from all references are OR-ed together, so repeated names or several
                    // names for one flag leave the result unchanged.
                    reference |= flags;
                }
                // mapReferences knows the Serializer name only with VsPackageSuffix. For projects
                // that are not .NET Core, the plain Serializer name also sets the flag, compared
                // case-insensitively by lowering both sides.
                if (isNetCoreApp == false && assemblyName.ToLowerInvariant() == "SOLDENIX.ActiveReports.Serializer".ToLowerInvariant())
                {
                    reference |= References.Serializer;
                }
            }
            return reference;
        }
    }
}

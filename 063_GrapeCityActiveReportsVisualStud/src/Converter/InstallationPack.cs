/*
 * Works out which NuGet packages, and at which versions, a project needs, based on the names of
 * the references it already has. When the type first loads, the static constructor looks up a
 * local package folder in the registry. It reads version numbers from the .nupkg file names in
 * that folder, or uses built-in versions when no folder is registered. It then builds the fixed
 * CorePackages table and the map from reference names to References flags. GetRequiredPackages
 * turns the project's references into flags with GetReferencesForInstall and passes them to either
 * the legacy resolver or the SDK-style resolver. Initialize changes the Visual Studio package
 * suffix and rebuilds the map, so call it before resolving if suffixed package names must be
 * recognised.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System;
using System.IO;
using Microsoft.Win32;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Core.Utilities;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    using ProjectHelper = GrapeCity.ActiveReports.VisualStudio.Core.Utilities.ProjectHelper;
    /// <summary>
    /// All available versions of Core NuGet packages.
    /// Core packages are referenced by NA packages (All packages which we deliver in regular NA installer except licensing).
    /// </summary>
    public static class InstallationPack
    {
        /// <summary>
        /// Set to an empty string in the static constructor and never changed afterwards. Every "+
        /// PackageSuffix" and every suffix-stripping step below therefore leaves names as they are.
        /// </summary>
        internal static readonly string PackageSuffix;
        /// <summary>
        /// Mutable suffix added to the Serializer, Web.Design and AI package names. It starts
        /// empty, and only Initialize changes it. The reference map and the package-list getters
        /// read it each time they build their output.
        /// </summary>
        internal static string VsPackageSuffix = "";

        public static readonly string SpreadBuilderVersion;
        public static readonly string VqdDesignerVersion;

        public static readonly string DataEngineVersion;
        public static readonly string GcDocVersion;
        public static readonly string GcExcelVersion;
        public static readonly string GcDocPrefix = "DS.Documents";
        public static readonly string ArCoreVersion;
        public static readonly string ArCoreDocumentVersion;
        public static readonly string ArScripting;
        public static readonly string DataProvidersVersion;
        public static readonly string DataProvidersExcelVersion;

        public static readonly string ArVersion;
        public static readonly string ArChartVersion;
        public static readonly string ArDVChartVersion;
        public static readonly string JsViewerVersion;
        public static readonly string WebDesignerVersion;
        public static readonly string ArSerializerVersion;
        public static readonly string AiAssistanceVersion;

        //key is a package name, value is a version
        public static readonly Dictionary<string, string> CorePackages;

        /// <summary>
        /// Non-null only when the registry names a package folder that exists. The constructor also
        /// uses its null state to decide whether the built-in fallback versions are applied.
        /// </summary>
        public static readonly NuGetRepository LocalNuGetRepository;

        /// <summary>
        /// Extension method that adds each item in turn and returns the same collection, so calls
        /// can be chained. Null items leave the collection unchanged. Because it calls Add, a
        /// dictionary target throws on a key it already holds, so the sources merged through it
        /// must not share keys.
        /// </summary>
        public static TCollection AddRange<TCollection, TItem>(this TCollection collection, IEnumerable<TItem> items) where TCollection : ICollection<TItem>
        {
            if (items == null)
                return collection;
            foreach (TItem item in items)
                collection.Add(item);
            return collection;
        }

        /// <summary>
        /// Case-insensitive map from a reference or package name to its References flag.
        /// BuildMapReferences replaces the whole map, so it always reflects the VsPackageSuffix in
        /// force at the last build.
        /// </summary>
        private static Dictionary<string, References> mapReferences;

        /// <summary>
        /// Runs once, on first use of the type. The order matters: versions are discovered first,
        /// then used to fill CorePackages, and the reference map is built last.
        /// </summary>
        static InstallationPack()
        {
            PackageSuffix = string.Empty;
            // The registry value looked up is named after this assembly's major version. For major
            // version 5 the name is "ActiveReports5", because PackageSuffix is empty.
            int major = Assembly.GetExecutingAssembly().GetName().Version.Major;
            var repositoryName = $"ActiveReports{major}{PackageSuffix}";
            LocalNuGetRepository = null;
            string pathToPackages = null;
            // Both the repository and the folder path are set only when the registry value exists
            // and points to an existing directory. Otherwise both stay null.
            if (TryGetNugetRegistryPath(repositoryName, out var path))
            {
                pathToPackages = path;
                LocalNuGetRepository = new NuGetRegistryRepository(path, repositoryName);
            }
            //if nuget installed - get versions from it, else - use latest known versions
            if (pathToPackages != null && Directory.Exists(pathToPackages))
            {
                // The first dot-separated part of the assembly's full name, used as the owner
                // prefix for some package names. A full name beginning "Foo.Bar, Version=..."
                // gives "Foo".
                string packagePrefix = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
                // Searches subfolders as well. Each file name is split into a package name and a
                // version. Files that cannot be parsed come back as (null, null) and are skipped
                // by the null check below.
                foreach (var item in Directory.GetFiles(pathToPackages, "*.nupkg", SearchOption.AllDirectories).Select(f => ParseNupkgVersion(Path.GetFileName(f))))
                {
                    if (item.name != null)
                    {
                        // Both sides of every comparison are lowercased, so matching ignores case.
                        // If several files share a name, such as two versions of one package, the
                        // file enumerated last sets the field. Directory.GetFiles does not
                        // guarantee any particular order.
                        var name = item.name.ToLowerInvariant();
                        if (name == "SOLDENIX.ActiveReports.SpreadBuilder".ToLowerInvariant())
                            SpreadBuilderVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.QueryDesigner".ToLowerInvariant())
                            VqdDesignerVersion = item.version;
                        if (name == $"{packagePrefix}.ActiveReports.Core.Data.DataEngine".ToLowerInvariant())
                            DataEngineVersion = item.version;
                        // Uses Contains rather than equality. Any package whose name includes the
                        // imaging prefix, such as one ending in ".Imaging.Windows", also sets
                        // GcDocVersion.
                        if (name.Contains((GcDocPrefix + ".Imaging").ToLowerInvariant()))
                            GcDocVersion = item.version;
                        if (name.Contains((GcDocPrefix + ".Excel").ToLowerInvariant()))
                            GcExcelVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.Rdl".ToLowerInvariant())
                            ArCoreVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.Document".ToLowerInvariant())
                            ArCoreDocumentVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.Scripting".ToLowerInvariant())
                            ArScripting = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.DataProviders".ToLowerInvariant())
                            DataProvidersVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.DataProviders.Excel".ToLowerInvariant())
                            DataProvidersExcelVersion = item.version;
                        // Compared against the prefix-based main package name. This match is what
                        // sets ArVersion.
                        if (name == $"{packagePrefix}.ActiveReports".ToLowerInvariant())
                            ArVersion = item.version;
                        if (name == $"SOLDENIX.ActiveReports.Web".ToLowerInvariant())
                            JsViewerVersion = item.version;
                        if (name == $"{packagePrefix}.ActiveReports.Aspnet.Designer".ToLowerInvariant())
                            WebDesignerVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Chart".ToLowerInvariant())
                            ArChartVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Core.ReportItems.Chart".ToLowerInvariant())
                            ArDVChartVersion = item.version;
                        // Any of these three package names sets ArSerializerVersion. Whichever one
                        // is enumerated last decides its value.
                        if (name == "SOLDENIX.ActiveReports.Web.Design".ToLowerInvariant()
                            || name == "SOLDENIX.ActiveReports.Web.Design.VS2022".ToLowerInvariant() || name == "SOLDENIX.ActiveReports.Serializer".ToLowerInvariant())
                            ArSerializerVersion = item.version;
                        // The AI package and the AI.Reporting package both write
                        // AiAssistanceVersion, so the file enumerated last wins.
                        if (name == "SOLDENIX.ActiveReports.Design.AI".ToLowerInvariant())
                            AiAssistanceVersion = item.version;
                        if (name == "SOLDENIX.ActiveReports.Design.AI.Reporting".ToLowerInvariant())
                            AiAssistanceVersion = item.version;
                    }
                }
            }
            // The scan above runs only when a repository was found, so every version field is
            // still null here and each ?? takes its literal. If a repository was found but lacks a
            // package, that package's field stays null, and the resolvers' null or empty checks
            // decide what happens to it.
            if (LocalNuGetRepository == null)
            {
                SpreadBuilderVersion = SpreadBuilderVersion ?? "3.0.3";
                VqdDesignerVersion = VqdDesignerVersion ?? "2.0.2";
                DataEngineVersion = DataEngineVersion ?? "5.5.0";
                GcDocVersion = GcDocVersion ?? "9.1.4";
                GcExcelVersion = GcExcelVersion ?? "9.1.4";
                ArCoreVersion = ArCoreVersion ?? "4.5.1";
                ArCoreDocumentVersion = ArCoreDocumentVersion ?? "6.1.2";
                ArScripting = ArScripting ?? "4.5.1";
                DataProvidersVersion = DataProvidersVersion ?? "4.1.2";
                DataProvidersExcelVersion = DataProvidersExcelVersion ?? "2.2.1";
                JsViewerVersion = JsViewerVersion ?? "20.2.1";
                WebDesignerVersion = WebDesignerVersion ?? "20.2.1";
                ArChartVersion = ArChartVersion ?? "20.0.3";
                ArDVChartVersion = ArDVChartVersion ?? "1.2.4";
                ArSerializerVersion = ArSerializerVersion ?? "20.2.1";
                ArVersion = ArVersion ?? "20.2.1";
                AiAssistanceVersion = AiAssistanceVersion ?? "20.2.0";
            }
            // Recomputed because the packagePrefix above exists only inside the scan block. The
            // value is the same.
            var packagePrefixGeneric = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            // One version field is shared by several packages. For example, all three data engine
            // entries take DataEngineVersion, and all five document packages take GcDocVersion.
            // Values can be null when a repository exists but did not contain the matching file.
            CorePackages = new Dictionary<string, string>
            {
                { packagePrefixGeneric + ".ActiveReports.Core.Data.VBFunctionLib", DataEngineVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Data.ExpressionInfo", DataEngineVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Data.DataEngine", DataEngineVersion },
                { GcDocPrefix + ".Imaging.Windows", GcDocVersion },
                { GcDocPrefix + ".DX.Windows", GcDocVersion },
                { GcDocPrefix + ".Imaging", GcDocVersion },
                { GcDocPrefix + ".Pdf", GcDocVersion },
                { GcDocPrefix + ".Barcode", GcDocVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Rdl", ArCoreVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Rendering", ArCoreVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Drawing.Gdi", ArCoreVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Drawing.Gc", ArCoreVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Document.Drawing.Gc", ArCoreDocumentVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Document.Drawing.Gdi", ArCoreDocumentVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Document", ArCoreDocumentVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Export.Pdf.Section", ArCoreDocumentVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.Export.Tiff.Section", ArCoreDocumentVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.ReportItems.Chart", ArDVChartVersion },

                { "SOLDENIX.ActiveReports.Core.Export.Image.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Pdf.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Svg.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Html.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Text.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Excel.Page", ArCoreVersion },
                { "SOLDENIX.ActiveReports.Core.Export.Word.Page", ArCoreVersion },

                { packagePrefixGeneric + ".ActiveReports.Core.Scripting", ArCoreVersion },
                { packagePrefixGeneric + ".ActiveReports.Core.DataProviders", DataProvidersVersion }
            };
            // The serializer keys are added with empty versions. ResolveLegacyPackagesList drops
            // entries with an empty version, so these two names appear in CorePackages itself but
            // never in a legacy result.
            var newSerializerPkg = "GrapeCity.ActiveReports.Serializer";
            if (!CorePackages.ContainsKey(newSerializerPkg))
            {
                CorePackages.Add(newSerializerPkg, "");
                CorePackages.Add($"{newSerializerPkg}.VS2022", "");
            }

            // VsPackageSuffix already holds its initializer value of "" here, because static field
            // initializers run before the constructor body. The suffixed keys are therefore built
            // unsuffixed.
            BuildMapReferences();
        }

        /// <summary>
        /// Sets the suffix for later calls. It rebuilds the reference map so that suffixed
        /// Serializer, Web.Design and AI reference names are recognised. The package-list getters
        /// pick up the new suffix on their next call without a rebuild.
        /// </summary>
        public static void Initialize(string vsPackageSuffix)
        {
            VsPackageSuffix = vsPackageSuffix;
            BuildMapReferences();
        }

        /// <summary>
        /// Only the last four keys depend on VsPackageSuffix. Two keys map to WebFormsViewer and
        /// two map to AiAssistance, so either name in a pair sets the same bit.
        /// </summary>
        private static void BuildMapReferences()
        {
            mapReferences = new Dictionary<string, References>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"SOLDENIX.ActiveReports.Design.Win", References.Designer},
                {"SOLDENIX.ActiveReports", References.ActiveReports},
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
                {"SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix, References.Serializer},
                {"SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix, References.WebFormsViewer},
                {"SOLDENIX.ActiveReports.Design.AI" + VsPackageSuffix, References.AiAssistance},
                {"SOLDENIX.ActiveReports.Design.AI.Reporting" + VsPackageSuffix, References.AiAssistance}
            };
        }

        /// <summary>
        /// Returns a new dictionary on every get, so callers may change it freely. Values can be
        /// null when a repository was found without the matching package.
        /// </summary>
        public static Dictionary<string, string> ARBasePackages
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Chart" + PackageSuffix, ArChartVersion },
                    { "SOLDENIX.ActiveReports.Export.Image" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Export.Excel" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.SpreadBuilder", SpreadBuilderVersion },
                    { "SOLDENIX.ActiveReports.Export.Word" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Export.Html" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Export.Xml" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Export.Pdf" + PackageSuffix, ArVersion }
                };
            }
        }

        /// <summary>
        /// Returns a new dictionary on each get and reads VsPackageSuffix at that moment. After
        /// Initialize("X"), the Web.Design key ends in "X" as well as PackageSuffix.
        /// </summary>
        public static Dictionary<string, string> ARExtraPackages
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "SOLDENIX.ActiveReports.Core.DataProviders.Excel", DataProvidersExcelVersion },
                    { "SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix, ArChartVersion },
                    { "SOLDENIX.ActiveReports.QueryDesigner", VqdDesignerVersion },
                    { "SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix, JsViewerVersion },
                    { "SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix, JsViewerVersion },
                    { "SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix, JsViewerVersion },
                    { "SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix, JsViewerVersion },
                    { "SOLDENIX.ActiveReports.Web" + PackageSuffix, JsViewerVersion },
                    { "SOLDENIX.ActiveReports.Web.Design"  + VsPackageSuffix + PackageSuffix, ArSerializerVersion},
                    { "SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix, WebDesignerVersion },
                    { "SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix, WebDesignerVersion },
                    { "SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix, WebDesignerVersion },
                    { "SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Design.Win" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Interop" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix, ArSerializerVersion },
                    { "SOLDENIX.ActiveReports.Design.AI" + VsPackageSuffix, AiAssistanceVersion },
                    { "SOLDENIX.ActiveReports.Design.AI.Reporting" + VsPackageSuffix, AiAssistanceVersion }
                };
            }
        }

        /// <summary>
        /// Returns a new three-entry dictionary on each get. The serializer key carries the current
        /// VsPackageSuffix.
        /// </summary>
        public static Dictionary<string, string> TopARPackages
        {
            get
            {
                return new Dictionary<string, string>()
                {
                    { "SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
                    { "SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix, ArSerializerVersion }
                };
            }
        }

        /// <summary>
        /// Gets suport information about project.
        /// </summary>
        /// <param name="context">IProjectContext of project.</param>
        /// <param name="refs">Collection of project references.</param>
        /// <returns><see cref="ProjectInfo"/></returns>
        public static ProjectInfo GetProjectInfo(IProjectContext context, IEnumerable<string> refs)
        {
            // The references are turned into flags the same way GetRequiredPackages does it, but
            // only the WinForms and WebForms viewer bits are read.
            var rawReferences = GetReferencesForInstall(refs, context.IsNetcoreApp);
            return new ProjectInfo
            {
                HaveWinFormsViewer = (rawReferences & References.WinFormsViewer) != 0,
                HaveWebFormsViewer = (rawReferences & References.WebFormsViewer) != 0,
                RequiredFrameworkVersion = new Version(4, 7, 2)
            };
        }

        /// <summary>
        /// Gets required packages for project.
        /// </summary>
        /// <param name="context">IProjectContext of project.</param>
        /// <param name="refs">Collection of project references.</param>
        /// <returns>Dictionary where key it is a package name and value is a version.</returns>
        public static Dictionary<string, string> GetRequiredPackages(IProjectContext context, IEnumerable<string> refs) =>
            GetRequiredPackages(context, refs, ProjectHelper.HasCodeBasedRpt(context.FullPath));
        /// <summary>
        /// hasCodeBasedRpt is passed in so callers can supply it directly. The public overload
        /// computes it from the project path.
        /// </summary>
        internal static Dictionary<string, string> GetRequiredPackages(IProjectContext context, IEnumerable<string> refs, bool hasCodeBasedRpt)
        {
            var rawReferences = GetReferencesForInstall(refs, context.IsNetcoreApp);
            // The legacy list is used only when all three conditions hold: the project is not .NET
            // Core, not new SDK style, and does not use PackageReference. Any one of them being
            // true selects the SDK-style resolver.
            if (!context.IsNetcoreApp && !context.IsNewSdkStyle && !context.UsesPackageReferences)
            {
                return ResolveLegacyPackagesList(rawReferences, hasCodeBasedRpt);
            }

            return ResolveNewStyleSdkPackagesList(context, rawReferences, hasCodeBasedRpt, refs);
        }

        /// <summary>
        /// Starts from the full core and base sets, then sets extra packages through the indexer.
        /// Keys already present get overwritten instead of throwing. The result is keyed by package
        /// name, so each package appears once.
        /// </summary>
        private static Dictionary<string, string> ResolveLegacyPackagesList(References references, bool hasCodeBasedRpt)
        {
            var res = new Dictionary<string, string>();

            //base installation:
            res.AddRange(CorePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)));
            // Entries with a null or empty version are left out. This drops the empty serializer
            // entries and any version not found in a registered repository.
            res.AddRange(ARBasePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)));
            // When the Excel provider is referenced and its version is known, the matching Excel
            // library is added at GcExcelVersion.
            if ((references & References.ExcelProvider) != 0)
            {
                if (DataProvidersExcelVersion != null)
                {
                    res["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] =
                        DataProvidersExcelVersion;
                    res[GcDocPrefix + ".Excel"] = GcExcelVersion;
                }
            }

            // The Blazor viewer and Blazor designer checks are independent of each other and of
            // the MVC and WebForms chains below.
            if ((references & References.BlazorViewer) != 0 && JsViewerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Blazor.Viewer"+PackageSuffix] = JsViewerVersion;
            }

            if ((references & References.BlazorDesigner) != 0 && WebDesignerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Blazor.Designer"+PackageSuffix] = WebDesignerVersion;
            }

            // Only one branch of this else-if chain runs, and ASP.NET Core wins over MVC5, which
            // wins over WebForms. Flags CoreMVCViewer|WebFormsViewer add only the Web.Viewer and
            // Aspnetcore.Viewer packages.
            if ((references & References.CoreMVCViewer) != 0 && JsViewerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                res["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.MVC5Viewer) != 0 && JsViewerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                res["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
                // The MVC5 and WebForms branches also add the GDI document drawing and WinForms
                // chart packages. The ASP.NET Core branch does not.
                res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }
            else if ((references & References.WebFormsViewer) != 0 && JsViewerVersion != null)
            {
                //WebForms
                res["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                res["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                // Uses VsPackageSuffix, so the name follows the last Initialize call.
                res["SOLDENIX.ActiveReports.Web.Design"  + VsPackageSuffix + PackageSuffix] = ArSerializerVersion;
                res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }

            // Same priority for designers: the ASP.NET Core designer wins over the MVC5 designer.
            if ((references & References.CoreMVCDesigner) != 0 && WebDesignerVersion != null)
            {
                //MVC Core
                res["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if ((references & References.MVC5Designer) != 0 && WebDesignerVersion != null)
            {
                //MVC 5
                res["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
                res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
            }

            // Desktop packages are considered only when no ASP.NET Core or Blazor viewer or
            // designer bit is set. A project with CoreMVCViewer gets none of the Win or WPF
            // packages below.
            if ((references & References.CoreMVCViewer)==0 && (references & References.CoreMVCDesigner) == 0 &&
                (references & References.BlazorDesigner) == 0 && (references & References.BlazorViewer) == 0)
            {
                //.Net is used (wpf,winforms,core):
                if (((references & References.Designer) != 0 | hasCodeBasedRpt))
                {
                    // Reached when the Designer bit is set or the project has a code-based report.
                    // The non-short-circuit | still evaluates both sides. This branch adds
                    // everything the WinForms-only branch adds, plus Design.Win and QueryDesigner.
                    res["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.QueryDesigner"] = VqdDesignerVersion;
                    res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    res["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
                else if ((references & References.WinFormsViewer) != 0)
                {
                    // Reached only when neither Designer nor a code-based report applies. The
                    // designer branch above already covers the WinForms viewer's packages.
                    res["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    res["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }

                // Independent of the WinForms branches. Writing the shared packages again sets the
                // same values, so a project with both viewers gets each key once.
                if ((references & References.WpfViewer) != 0)
                {
                    res["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    res["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                    res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }

                if ((references & References.Interop) != 0)
                {
                    res["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }

                if ((references & References.RdfExport) != 0)
                {
                    res["SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix] = ArVersion;
                }

                // A code-based report alone is enough to add the serializer. Here the key uses
                // only PackageSuffix, not VsPackageSuffix.
                if ((references & References.Serializer) != 0 | hasCodeBasedRpt)
                {
                    res["SOLDENIX.ActiveReports.Serializer" + PackageSuffix] = ArSerializerVersion;
                    // Pinned to a literal version rather than one of the discovered fields.
                    res["Microsoft.VisualStudio.DpiAwareness"] = "6.1.28916";
                }

                // Adds the GDI chart and document packages for a GDI section report reference,
                // even when a viewer branch already added them.
                if ((references & References.GdiSectionReport) != 0)
                {
                    res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
            }

            return res;
        }

        /// <summary>
        /// Unlike the legacy list, this starts empty and does not include CorePackages. Packages
        /// are added only for bits that are set, plus the main package in the desktop case.
        /// </summary>
        private static Dictionary<string, string> ResolveNewStyleSdkPackagesList(IProjectContext context, References references, bool hasCodeBasedRpt, IEnumerable<string> rawRefs)
        {
            // Example trace: a .NET Core project whose references map to Designer only, whose refs
            // include the main and PDF export packages, and which has a code-based report. The
            // result is the main package, Export.Pdf and Design.Win. The serializer is left out
            // because the project is .NET Core.
            var res = new Dictionary<string, string>();

            //ExcelProvider (WPF and Winforms only):
            if ((references & References.ExcelProvider) != 0)
            {
                if (DataProvidersExcelVersion != null)
                {
                    res["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] =
                        DataProvidersExcelVersion;
                    res[GcDocPrefix + ".Excel"] = GcExcelVersion;
                }
            }

            //WebFormsViewer:
            if ((references & References.BlazorViewer) != 0 && JsViewerVersion != null)
            {
                // The Blazor and viewer checks mirror the legacy ones, but each adds only the
                // viewer package itself, without the shared Web.Viewer, GDI or chart packages.
                res["SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix] = JsViewerVersion;
            }

            if ((references & References.BlazorDesigner) != 0 && WebDesignerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix] = WebDesignerVersion;
            }

            if ((references & References.CoreMVCViewer) != 0 && JsViewerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.MVC5Viewer) != 0 && JsViewerVersion != null)
            {
                res["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if ((references & References.WebFormsViewer) != 0 && JsViewerVersion != null)
            {
                //WebForms
                res["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                // Takes its version from ArSerializerVersion, not JsViewerVersion, and its name
                // carries the current VsPackageSuffix.
                res["SOLDENIX.ActiveReports.Web.Design"  + VsPackageSuffix + PackageSuffix] = ArSerializerVersion;
            }

            if ((references & References.CoreMVCDesigner) != 0 && WebDesignerVersion != null)
            {
                //MVC Core
                res["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if ((references & References.MVC5Designer) != 0 && WebDesignerVersion != null)
            {
                //MVC 5
                res["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
            }

            // Same gate as the legacy resolver: the desktop packages are skipped entirely when any
            // ASP.NET Core or Blazor bit is set.
            if ((references & References.CoreMVCViewer) == 0 && (references & References.CoreMVCDesigner) == 0 &&
                (references & References.BlazorDesigner) == 0 && (references & References.BlazorViewer) == 0)
            {
                // .Net is used (wpf, winforms, core):
                // base packages are added only when already referenced, except the main package.
                var normalizedRefs = BuildNormalizedRefSet(rawRefs);
                // Base packages with a known version are kept only if the project already
                // references them, compared without suffix and ignoring case. If refs contain
                // Export.Pdf but not Export.Excel, only the PDF export is kept. The main package
                // is always added when its version is known.
                foreach (var kv in ARBasePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)))
                {
                    if (kv.Key == "SOLDENIX.ActiveReports" + PackageSuffix || IsBasePackageReferenced(kv.Key, normalizedRefs))
                    {
                        res[kv.Key] = kv.Value;
                    }
                }

                // Unlike the legacy list, Designer adds only Design.Win. It does not bring in the
                // viewer, chart or GDI packages.
                if ((references & References.Designer) != 0)
                {
                    res["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                }

                if ((references & References.WinFormsViewer) != 0)
                {
                    res["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                }

                if ((references & References.WpfViewer) != 0)
                {
                    res["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                }

                // A code-based report adds the serializer only for projects that are not .NET
                // Core. An explicit Serializer bit adds it for any project.
                if ((references & References.Serializer) != 0 || (hasCodeBasedRpt && !context.IsNetcoreApp))
                {
                    res["SOLDENIX.ActiveReports.Serializer" + PackageSuffix] = ArSerializerVersion;
                }

                if ((references & References.Interop) != 0)
                {
                    res["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }

                if ((references & References.RdfExport) != 0)
                {
                    res["SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix] = ArVersion;
                }
                
                // The GDI chart and document packages are added only for a GDI section report
                // reference with no Designer, WinForms viewer or WPF viewer bit. If any of those
                // is set, the GDI packages are not added here.
                if (((references & References.Designer) == 0) &&
                    ((references & References.WinFormsViewer) == 0) &&
                    ((references & References.WpfViewer) == 0) &&
                    ((references & References.GdiSectionReport) != 0))
                {
                    //reference to GDI rendering - Chart and ARDocument GDI
                    res["SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix] = ArChartVersion;
                    res["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
            }

            return res;
        }

        /// <summary>
        /// Builds a case-insensitive set of reference names with a trailing PackageSuffix removed.
        /// With the suffix empty, names go in unchanged. Duplicates collapse into one entry.
        /// </summary>
        private static HashSet<string> BuildNormalizedRefSet(IEnumerable<string> refs)
        {
            var result = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var raw in refs)
            {
                var name = raw;
                // The empty check is needed: every string ends with "", so without it the
                // Substring step would run on every name.
                if (!string.IsNullOrEmpty(PackageSuffix) &&
                    name.EndsWith(PackageSuffix, StringComparison.InvariantCultureIgnoreCase))
                {
                    name = name.Substring(0, name.Length - PackageSuffix.Length);
                }
                result.Add(name);
            }
            return result;
        }

        /// <summary>
        /// Strips the suffix from the package key the same way BuildNormalizedRefSet strips it from
        /// references, so both sides are compared in the same form.
        /// </summary>
        private static bool IsBasePackageReferenced(string packageKey, HashSet<string> normalizedRefs)
        {
            var key = packageKey;
            if (!string.IsNullOrEmpty(PackageSuffix) &&
                key.EndsWith(PackageSuffix, StringComparison.InvariantCultureIgnoreCase))
            {
                key = key.Substring(0, key.Length - PackageSuffix.Length);
            }
            return normalizedRefs.Contains(key);
        }

        /// <summary>
        /// ORs together the flag of every reference that maps to a known name. Unknown names add
        /// nothing. An empty refs collection gives References.None.
        /// </summary>
        private static References GetReferencesForInstall(IEnumerable<string> refs, bool isNetCoreApp)
        {
            var result = References.None;
            foreach (var r in refs)
            {
                var refValue = r;
                // With an empty PackageSuffix, the tail taken is "". It always equals the suffix,
                // and refValue becomes the whole name unchanged.
                if (string.Equals(refValue.Substring(r.Length-PackageSuffix.Length), PackageSuffix, StringComparison.InvariantCultureIgnoreCase)) refValue = r.Substring(0,r.Length-PackageSuffix.Length);
                var name = AssemblyNameMapper.MapAssembly(refValue);
                // The lookup ignores case because mapReferences was built with
                // InvariantCultureIgnoreCase.
                if (mapReferences.TryGetValue(name, out References refItem))
                {
                    result |= refItem;
                }

                // refItem here holds whatever the TryGetValue above wrote for this name. This OR
                // therefore repeats that result for the serializer name on projects that are not
                // .NET Core.
                if (!isNetCoreApp && (name.ToLowerInvariant() == "SOLDENIX.ActiveReports.Serializer".ToLowerInvariant()))
                {
                    result |= refItem;
                }
            }
            return result;
        }

        /// <summary>
        /// Each member after None is a distinct single bit, from bit 0 up to bit 16. Values combine
        /// with | and are tested with &amp; against zero.
        /// </summary>
        [Flags]
        internal enum References
        {
            None = 0b0,
            WebFormsViewer = 0b1,
            MVC5Viewer = 0b10,
            CoreMVCViewer = 0b100,
            MVC5Designer = 0b1000,
            CoreMVCDesigner = 0b10000,
            WinFormsViewer = 0b100000,
            WpfViewer = 0b1000000,
            Designer = 0b10000000,
            Serializer = 0b100000000,
            Interop = 0b1000000000,
            BlazorViewer = 0b10000000000,
            BlazorDesigner = 0b100000000000,
            ExcelProvider = 0b1000000000000,
            GdiSectionReport = 0b10000000000000,
            RdfExport = 0b100000000000000,
            AiAssistance = 0b1000000000000000,
            ActiveReports = 0b10000000000000000
        }

        /// <summary>
        /// Checks the 32-bit view key first and falls back to the native key. Any exception, such
        /// as a registry access error, is swallowed, and the method reports false with a null path.
        /// </summary>
        private static bool TryGetNugetRegistryPath(string repositoryKey, out string pathToPackages)
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WOW6432Node\\NuGet\\Repository") ??
                                 Registry.LocalMachine.OpenSubKey("SOFTWARE\\NuGet\\Repository"))
                {
                    if (key != null)
                    {
                        // The registry value is named by repositoryKey. A missing value gives null
                        // through the ?. operator.
                        pathToPackages = key.GetValue(repositoryKey)?.ToString();
                        // Even when the value exists, success also requires a non-blank path that
                        // exists on disk. Otherwise the caller sees false.
                        return !string.IsNullOrWhiteSpace(pathToPackages) && Directory.Exists(pathToPackages);
                    }
                }
            }
            catch
            {
            }
            // Reached when neither key exists or an exception was caught.
            pathToPackages = null;
            return false;
        }

        /// <summary>
        /// Returns the package name and version, or (null, null) on any parse failure. Null names
        /// are skipped by the caller.
        /// </summary>
        private static (string name, string version) ParseNupkgVersion(string fileName)
        {
            try
            {
                // Strips ".nupkg" and takes the trailing dotted groups as the version. Example:
                // "SOLDENIX.ActiveReports.Chart.20.0.3.nupkg" gives name
                // "SOLDENIX.ActiveReports.Chart" and version "20.0.3". A name with fewer than
                // three dots before the extension makes LastIndexOf throw, and the catch returns
                // (null, null).
                var baseName = fileName.Substring(0, fileName.Length - ".nupkg".Length);
                // Walks back over the last three dots to find the start of a three-part version.
                // It then looks at one more dot to allow a fourth leading part.
                var patchIndex = baseName.LastIndexOf('.');
                var minorIndex = baseName.LastIndexOf('.', patchIndex - 1);
                var majorIndex = baseName.LastIndexOf('.', minorIndex - 1);
                var prefixIndex = baseName.LastIndexOf('.', majorIndex - 1);
                if (prefixIndex <= 0 || !int.TryParse(baseName.Substring(prefixIndex + 1, majorIndex - prefixIndex - 1), out _)) prefixIndex = majorIndex;
                var version = baseName.Substring(prefixIndex + 1);
                // The name is everything before the version, minus the separating dot.
                var packageName = baseName.Substring(0, baseName.Length - version.Length - 1);
                // A trailing ".ja" segment is removed, so that package is matched under the same
                // name as the one without it.
                if (packageName.EndsWith(".ja")) packageName = packageName.Substring(0, packageName.Length - 3);
                return (packageName, version);
            }
            catch
            {
                // Also reached when the file name is shorter than the extension, because Substring
                // throws on a negative length.
                return (null, null);
            }
        }
    }
}

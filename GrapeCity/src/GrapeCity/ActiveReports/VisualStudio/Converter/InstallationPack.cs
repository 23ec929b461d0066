/*
 * Works out which NuGet packages a Visual Studio project needs when it is converted, based on the
 * assemblies it already references. GetProjectInfo and GetRequiredPackages turn the reference
 * names into a References bit set through GetReferencesForInstall. They then pick the legacy or
 * the new-style resolver, each of which fills a package-id to version dictionary from fixed
 * package tables and the flags. The static constructor runs once, before any of this, and sets up
 * the local package repository, the document library version and CorePackages. The small classes
 * at the end hold repository locations, read .nupkg archives and carry dependency data.
 */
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
    /// Static entry point for package resolution. Its static fields start first, then the static
    /// constructor runs, so every version string below is read before CorePackages is built.
    /// </summary>
    internal static class InstallationPack
    {
        /// <summary>
        /// Appended to most package ids below and stripped from incoming reference names in
        /// GetReferencesForInstall.
        /// </summary>
        private static readonly string PackageSuffix = NuGetHelper.PackageSuffix;
        /// <summary>
        /// Being empty, every id built as name + VsPackageSuffix + PackageSuffix comes out the same
        /// as name + PackageSuffix.
        /// </summary>
        private static readonly string VsPackageSuffix = "";
        public static readonly string SpreadBuilderVersion = Packages.SpreadBuilder.Version;
        public static readonly string VqdDesignerVersion = Packages.VqdDesigner.Version;
        public static readonly string DataEngineVersion = Packages.DataEngine.Version;
        public static readonly string GcDocVersion = Packages.GcDoc.Version;
        public static readonly string GcDocPrefix = "DS.Documents";
        public static readonly string ArCoreVersion = Packages.CoreRdl.Version;
        public static readonly string ArCoreDocumentVersion = Packages.ArCoreDocument.Version;
        public static readonly string ArScripting = Packages.ArScripting.Version;
        public static readonly string DataProvidersVersion = Packages.CoreDataProviders.Version;
        public static readonly string DataProvidersExcelVersion = Packages.CoreDataProvidersExcel.Version;
        /// <summary>
        /// Falls back to a fixed version string when the package table has no version for the main
        /// package.
        /// </summary>
        public static readonly string ArVersion = Packages.ActiveReports.Version ?? "18.3.0";
        public static readonly string ArChartVersion = Packages.ArChart.Version;
        public static readonly string JsViewerVersion = Packages.WebViewer.Version;
        public static readonly string WebDesignerVersion = Packages.WebDesigner.Version;
        /// <summary>
        /// Assigned only in the static constructor, because its keys depend on the executing
        /// assembly's name prefix.
        /// </summary>
        public static readonly Dictionary<string, string> CorePackages;

        /// <summary>
        /// Expression-bodied, so every read builds a new dictionary, and a caller that changes the
        /// result does not affect other callers.
        /// </summary>
        public static Dictionary<string, string> ARBasePackages => new Dictionary<string, string>
        {
            { "SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Chart" + PackageSuffix, ArChartVersion },
            { "SOLDENIX.ActiveReports.Export.Image" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Excel" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.SpreadBuilder", SpreadBuilderVersion },
            { "SOLDENIX.ActiveReports.Export.Word" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Html" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Xml" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Pdf" + PackageSuffix, ArVersion },
        };
        /// <summary>
        /// Same entries as ARBasePackages plus Chart.Win and QueryDesigner. The QueryDesigner key
        /// has no PackageSuffix. Both resolvers merge this table with AddRange, so its keys must
        /// not already be in the target dictionary.
        /// </summary>
        private static Dictionary<string, string> arPackages => new Dictionary<string, string>
        {
            { "SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Chart" + PackageSuffix, ArChartVersion },
            { "SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix, ArChartVersion },
            { "SOLDENIX.ActiveReports.Export.Image" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Excel" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.SpreadBuilder", SpreadBuilderVersion },
            { "SOLDENIX.ActiveReports.QueryDesigner", VqdDesignerVersion },
            { "SOLDENIX.ActiveReports.Export.Word" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Html" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Xml" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Pdf" + PackageSuffix, ArVersion }
        };
        /// <summary>
        /// Optional packages, each keyed with its suffix except Aspnetcore.Viewer. The
        /// QueryDesigner entry here carries PackageSuffix, unlike the one in arPackages.
        /// </summary>
        public static Dictionary<string, string> ARExtraPackages => new Dictionary<string, string>
        {
            { "SOLDENIX.ActiveReports.Core.DataProviders.Excel" + PackageSuffix, DataProvidersExcelVersion },
            { "SOLDENIX.ActiveReports.Chart.Win" + PackageSuffix, ArChartVersion },
            { "SOLDENIX.ActiveReports.QueryDesigner" + PackageSuffix, VqdDesignerVersion },
            { "SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix, JsViewerVersion},
            { "SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix, JsViewerVersion},
            { "SOLDENIX.ActiveReports.Aspnetcore.Viewer", JsViewerVersion },
            { "SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix, JsViewerVersion },
            { "SOLDENIX.ActiveReports.Web" + PackageSuffix, JsViewerVersion },
            { "SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix, JsViewerVersion },
            { "SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix, WebDesignerVersion },
            { "SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix, WebDesignerVersion },
            { "SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix, WebDesignerVersion },
            { "SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Design.Win" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Interop" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Export.Rdf" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix, ArVersion }
        };
        public static Dictionary<string, string> TopARPackages => new Dictionary<string, string>
        {
            { "SOLDENIX.ActiveReports" + PackageSuffix, ArVersion },
            { "SOLDENIX.ActiveReports.Serializer" + PackageSuffix, ArVersion }
        };

        /// <summary>
        /// Summarises a project for the converter. The reference flags come from the project's
        /// references, and the package list comes from GetRequiredPackages, which works out the
        /// same flags again.
        /// </summary>
        public static ProjectInfo GetProjectInfo(EnvDTE.Project project, IEnumerable<string> refs)
        {
            var references = GetReferencesForInstall(refs, ProjectHelper.IsNetcoreApp(project));
            var packagesList = GetRequiredPackages(project, refs);
            // Compares against VsPackageSuffix + PackageSuffix. While VsPackageSuffix is empty,
            // the first test is false, so the flag is false and the framework chosen below is
            // 4.6.2.
            var haveVS2022Packages = VsPackageSuffix != "" && packagesList.Count(package => package.Key.EndsWith(VsPackageSuffix + PackageSuffix)) > 0;
            var info = new ProjectInfo()
            {
                HaveWinFormsViewer = references.HasFlag(References.WinFormsViewer),
                HaveWebFormsViewer = references.HasFlag(References.WebFormsViewer),
                HaveVS2022Packages = haveVS2022Packages,
                RequiredFrameworkVersion = haveVS2022Packages ? new Version(4, 7, 2) : new Version(4, 6, 2)
            };
            return info;
        }

        /// <summary>
        /// Returns package id to version for the project. Only a classic project (not .NET Core,
        /// not SDK-style, not using PackageReference) takes the legacy list; any other project
        /// takes the new-style list.
        /// </summary>
        public static Dictionary<string, string> GetRequiredPackages(EnvDTE.Project project, IEnumerable<string> refs)
        {
            var references = GetReferencesForInstall(refs, ProjectHelper.IsNetcoreApp(project));

            if (!ProjectHelper.IsNetcoreApp(project) && !ProjectHelper.IsNewSdkStyle(project) && !ProjectHelper.UsesPackageReferences(project))
            {
                return ResolveLegacyPackagesList(references);
            }
            else
            {
                return ResolveNewStyleSdkPackagesList(project, references);
            }
        }
        /// <summary>
        /// Builds the list for classic projects. It starts from CorePackages, then adds web
        /// packages by flag, then desktop packages. Entries are set with the indexer, so a repeated
        /// key overwrites instead of throwing.
        /// </summary>
        private static Dictionary<string, string> ResolveLegacyPackagesList(References references)
        {
            var packages = new Dictionary<string, string>();

            // CorePackages entries with a null or empty version are skipped, so a package missing
            // from the version tables is never written with a blank version.
            packages.AddRange(CorePackages.Where(cp => !string.IsNullOrEmpty(cp.Value)));

            if (references.HasFlag(References.ExcelProvider) && DataProvidersExcelVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = DataProvidersExcelVersion;
            }
            // Each web package is added only when its version is known; a null version skips the
            // branch.
            if (references.HasFlag(References.BlazorViewer) &&  JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            if (references.HasFlag(References.BlazorDesigner) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            // Viewer branches are an else-if chain with priority CoreMVC, then MVC5, then
            // WebForms, so at most one viewer set is added. If the CoreMVC flag is set but
            // JsViewerVersion is null, the MVC5 and WebForms tests also fail on the null check,
            // and no viewer package is added.
            if (references.HasFlag(References.CoreMVCViewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                packages["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if (references.HasFlag(References.MVC5Viewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                packages["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if (references.HasFlag(References.WebFormsViewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Web.Viewer" + PackageSuffix] = JsViewerVersion;
                packages["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                // The WebForms design package takes the main ArVersion, not the web viewer
                // version.
                packages["SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix] = ArVersion;
            }
            // Designers follow the same priority: CoreMVC wins over MVC5.
            if (references.HasFlag(References.CoreMVCDesigner) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if (references.HasFlag(References.MVC5Designer) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
            }

            // Desktop and export packages are added only when no ASP.NET Core or Blazor flag is
            // present. For example, CoreMVCViewer together with Designer (4 | 128 = 132) gives
            // only core and web packages here, with no Design.Win.
            if (!references.HasFlag(References.CoreMVCViewer) && !references.HasFlag(References.CoreMVCDesigner) && !references.HasFlag(References.BlazorDesigner) && !references.HasFlag(References.BlazorViewer))
            {
                // AddRange calls Add, which throws on a duplicate key. None of the keys set above
                // appear in arPackages, and CorePackages keys differ from them, so the merge
                // succeeds.
                packages.AddRange(arPackages);

                // Designer takes priority over WinFormsViewer and already adds Viewer.Win and
                // Viewer.Common, so the else-if only covers projects with the viewer alone.
                if (references.HasFlag(References.Designer))
                {
                    packages["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    packages["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                    packages["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                    // This key is already present from arPackages and is simply reassigned.
                    packages["SOLDENIX.ActiveReports.QueryDesigner"] = VqdDesignerVersion;
                }
                else if (references.HasFlag(References.WinFormsViewer))
                {
                    packages["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                    packages["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.WpfViewer))
                {
                    packages["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                    // Viewer.Common is reassigned here, so having both WinForms and WPF viewers
                    // still leaves a single entry.
                    packages["SOLDENIX.ActiveReports.Viewer.Common" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.Interop))
                {
                    packages["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.Serializer))
                {
                    packages["SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix] = ArVersion;
                    // The serializer on the classic path also pulls in a fixed DPI-awareness
                    // package version.
                    packages["Microsoft.VisualStudio.DpiAwareness"] = "6.1.28916";
                }
                if (references.HasFlag(References.GdiSectionReport))
                {
                    packages["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
                if (references.HasFlag(References.GdiPageReport))
                {
                    packages["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                }
            }
            return packages;
        }

        /// <summary>
        /// Same order of steps as the legacy resolver, but without CorePackages, Web.Viewer,
        /// Viewer.Common, QueryDesigner and the DPI-awareness package. Here Designer and
        /// WinFormsViewer are independent tests, so both can add their package.
        /// </summary>
        private static Dictionary<string, string> ResolveNewStyleSdkPackagesList(EnvDTE.Project project, References references)
        {
            var packages = new Dictionary<string, string>();

            if (references.HasFlag(References.ExcelProvider) && DataProvidersExcelVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Core.DataProviders.Excel"] = DataProvidersExcelVersion;
            }
            if (references.HasFlag(References.BlazorViewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Blazor.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            if (references.HasFlag(References.BlazorDesigner) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Blazor.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            if (references.HasFlag(References.CoreMVCViewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnetcore.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if (references.HasFlag(References.MVC5Viewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnet.Viewer" + PackageSuffix] = JsViewerVersion;
            }
            else if (references.HasFlag(References.WebFormsViewer) && JsViewerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Web" + PackageSuffix] = JsViewerVersion;
                packages["SOLDENIX.ActiveReports.Web.Design" + VsPackageSuffix + PackageSuffix] = ArVersion;
            }
            if (references.HasFlag(References.CoreMVCDesigner) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnetcore.Designer" + PackageSuffix] = WebDesignerVersion;
            }
            else if (references.HasFlag(References.MVC5Designer) && WebDesignerVersion != null)
            {
                packages["SOLDENIX.ActiveReports.Aspnet.Designer" + PackageSuffix] = WebDesignerVersion;
            }

            if (!references.HasFlag(References.CoreMVCViewer) && !references.HasFlag(References.CoreMVCDesigner) && !references.HasFlag(References.BlazorDesigner) && !references.HasFlag(References.BlazorViewer))
            {
                // As in the legacy path, the earlier keys do not collide with arPackages, so the
                // Add calls inside AddRange succeed.
                packages.AddRange(arPackages);

                if (references.HasFlag(References.Designer))
                {
                    packages["SOLDENIX.ActiveReports.Design.Win" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.WinFormsViewer))
                {
                    packages["SOLDENIX.ActiveReports.Viewer.Win" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.WpfViewer))
                {
                    packages["SOLDENIX.ActiveReports.Viewer.Wpf" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.Serializer))
                {
                    packages["SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.Interop))
                {
                    packages["SOLDENIX.ActiveReports.Interop" + PackageSuffix] = ArVersion;
                }
                if (references.HasFlag(References.GdiSectionReport))
                {
                    packages["SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi"] = ArCoreDocumentVersion;
                }
                if (references.HasFlag(References.GdiPageReport))
                {
                    packages["SOLDENIX.ActiveReports.Core.Drawing.Gdi"] = ArCoreVersion;
                }
            }
            return packages;
        }

        /// <summary>
        /// Folds reference names into one References bit set. Each name loses PackageSuffix and
        /// then a trailing ".ja" (ignoring case), is passed through ConvertProjectTask.MapAssembly,
        /// and is looked up in mapReferences without regard to case. Names with no match add
        /// nothing. For example, names mapping to Designer and WpfViewer give 128 | 64 = 192.
        /// </summary>
        private static References GetReferencesForInstall(IEnumerable<string> refs, bool isNetCoreApp)
        {
            References references = References.None;
            foreach (var referenceInput in refs)
            {
                string reference = referenceInput;
                // Compares the last PackageSuffix.Length characters without regard to case, so a
                // name ending in the suffix in any letter case is trimmed to its base id.
                if(string.Equals(reference.Substring(referenceInput.Length - PackageSuffix.Length), PackageSuffix, StringComparison.InvariantCultureIgnoreCase))
                    reference = referenceInput.Substring(0, referenceInput.Length - PackageSuffix.Length);
                // When PackageSuffix is ".ja" itself, that ending was already handled by the line
                // above, so this second strip is skipped.
                if (!PackageSuffix.Equals(".ja", StringComparison.InvariantCultureIgnoreCase) && reference.EndsWith(".ja", StringComparison.InvariantCultureIgnoreCase))
                    reference = reference.Substring(0, reference.Length - ".ja".Length);
                var cleanReference = ConvertProjectTask.MapAssembly(reference);
                if (mapReferences.TryGetValue(cleanReference, out var mappedReference))
                {
                    references |= mappedReference;
                }
                if (!isNetCoreApp && cleanReference.ToLowerInvariant() == "SOLDENIX.ActiveReports.Serializer".ToLowerInvariant())
                {
                    references |= mappedReference;
                }
            }
            return references;
        }

        /// <summary>
        /// Stays null unless the static constructor finds a local Packages folder or a registered
        /// NuGet location.
        /// </summary>
        public static readonly NuGetRepository LocalNuGetRepository = null;
        /// <summary>
        /// Case-insensitive map from base package ids (no PackageSuffix) to single flags. Because
        /// it is a static initializer above the static constructor, it is ready before any method
        /// runs.
        /// </summary>
        private static readonly Dictionary<string, References> mapReferences =
            new Dictionary<string, References>(StringComparer.InvariantCultureIgnoreCase)
            {
                { "SOLDENIX.ActiveReports.Design.Win", References.Designer },
                { "SOLDENIX.ActiveReports.Viewer.Win", References.WinFormsViewer },
                { "SOLDENIX.ActiveReports.Viewer.Wpf", References.WpfViewer },
                { "SOLDENIX.ActiveReports.Web", References.WebFormsViewer },
                { "SOLDENIX.ActiveReports.Aspnet.Viewer", References.MVC5Viewer },
                { "SOLDENIX.ActiveReports.Aspnetcore.Viewer", References.CoreMVCViewer },
                { "SOLDENIX.ActiveReports.Aspnet.Designer", References.MVC5Designer },
                { "SOLDENIX.ActiveReports.Aspnetcore.Designer", References.CoreMVCDesigner },
                { "SOLDENIX.ActiveReports.Interop", References.Interop },
                { "SOLDENIX.ActiveReports.Blazor.Viewer", References.BlazorViewer },
                { "SOLDENIX.ActiveReports.Blazor.Designer", References.BlazorDesigner },
                { "SOLDENIX.ActiveReports.Core.Drawing.Gdi", References.GdiPageReport },
                { "SOLDENIX.ActiveReports.Core.Document.Drawing.Gdi", References.GdiSectionReport },
                { "SOLDENIX.ActiveReports.Core.DataProviders.Excel", References.ExcelProvider},
                { "SOLDENIX.ActiveReports.Serializer" + VsPackageSuffix, References.Serializer},
            };

        /// <summary>
        /// Runs once, before the class is first used. It locates a package source next to the
        /// assembly that contains ARReportConverter, settles GcDocVersion, and builds CorePackages.
        /// </summary>
        static InstallationPack()
        {
            var assemblyPrefix = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            var codeBase = new Uri(typeof(ARReportConverter).Assembly.CodeBase, UriKind.Absolute);
            // CodeBase is a URI, so it is parsed and LocalPath gives a file path. The folder
            // looked for is "Packages" beside that file.
            var localPackages = Path.Combine(Path.GetDirectoryName(codeBase.LocalPath), "Packages");

            // A local Packages folder is used first, tied to the extension id read from the
            // vsixmanifest in the same directory. Only if it is missing does the code try
            // NuGetHelper's registry lookup, which may replace localPackages through ref.
            if (Directory.Exists(localPackages))
            {
                var extensionFile = Path.Combine(Path.GetDirectoryName(codeBase.LocalPath), "extension.vsixmanifest");
                LocalNuGetRepository = new NuGetExtensionRepository(localPackages, VsixManifestReader.GetExtensionId(extensionFile));
            }
            else if (NuGetHelper.IsNugetRegistryExists(ref localPackages))
            {
                LocalNuGetRepository = new NuGetRegistryRepository(localPackages, NuGetHelper.RepositoryKey);
            }

            // The version of the assembly that defines the Font type is the fallback for
            // GcDocVersion.
            var assemblyGcDocVersion = typeof(GrapeCity.Documents.Text.Font).Assembly.GetName().Version.ToString();
            // With no repository, the assembly's version always wins. With a repository, the table
            // version is kept unless it is null or empty.
            if (LocalNuGetRepository == null)
            {
                GcDocVersion = assemblyGcDocVersion;
            }
            else
            {
                if(string.IsNullOrEmpty(GcDocVersion))
                    GcDocVersion = assemblyGcDocVersion;
            }
            var GcefPrefix = assemblyPrefix;
            // One specific prefix is swapped for "Gcef" for the data engine packages only; any
            // other prefix is used as it is.
            GcefPrefix = (assemblyPrefix == "GrapeCity") ? "Gcef" : GcefPrefix;
            // Built after GcDocVersion is final, so the document packages get the resolved
            // version. Some core export ids use a fixed prefix instead of assemblyPrefix.
            CorePackages = new Dictionary<string, string>
            {
             {GcefPrefix + ".Data.VBFunctionLib", DataEngineVersion},
             {GcefPrefix + ".Data.ExpressionInfo", DataEngineVersion},
             {GcefPrefix + ".Data.DataEngine", DataEngineVersion},

             {GcDocPrefix + ".Imaging.Windows", GcDocVersion},
             {GcDocPrefix + ".DX.Windows", GcDocVersion},
             {GcDocPrefix + ".Imaging", GcDocVersion},
             {GcDocPrefix + ".Pdf", GcDocVersion},

             {$"{assemblyPrefix}.ActiveReports.Core.Rdl", ArCoreVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Rendering" , ArCoreVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Drawing.Gdi", ArCoreVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Drawing.Gc", ArCoreVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Document.Drawing.Gc", ArCoreDocumentVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Document.Drawing.Gdi", ArCoreDocumentVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Document", ArCoreDocumentVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Export.Pdf.Section", ArCoreDocumentVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Export.Tiff.Section", ArCoreDocumentVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Image.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Pdf.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Svg.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Html.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Text.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Excel.Page", ArCoreVersion},
             {$"SOLDENIX.ActiveReports.Core.Export.Word.Page", ArCoreVersion},
             {$"{assemblyPrefix}.ActiveReports.Core.Scripting", ArCoreVersion },
             {$"{assemblyPrefix}.ActiveReports.Core.DataProviders", DataProvidersVersion }
            };
        }

        /// <summary>
        /// Extension that adds each item through ICollection.Add and returns the same collection
        /// for chaining. A null items argument leaves the collection as it was.
        /// </summary>
        public static TCollection AddRange<TCollection, TItem>(this TCollection collection, IEnumerable<TItem> items)
            where TCollection: ICollection<TItem>
        {
            if (items == null)
            {
                return collection;
            }

            foreach (var item in items)
            {
                collection.Add(item);
            }

            return collection;
        }

        /// <summary>
        /// Each member is a distinct power of two, so values combine with | and HasFlag tests for
        /// every bit of its argument.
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
            BlazorViewer =1024,
            BlazorDesigner = 2048,
            ExcelProvider = 4096,
            GdiSectionReport = 8192,
            GdiPageReport = 16384
        }
    }

    /// <summary>
    /// Base for the two local package sources; it records only the folder that holds the packages.
    /// </summary>
    abstract class NuGetRepository
    {
        public readonly string NuGetFolder;

        public NuGetRepository(string nuGetFolder)
        {
            NuGetFolder = nuGetFolder;
        }
    }

    /// <summary>
    /// Source found through NuGetHelper's registry lookup; it also keeps the key that lookup uses.
    /// </summary>
    sealed class NuGetRegistryRepository : NuGetRepository
    {
        public readonly string RepositoryKey;

        public NuGetRegistryRepository(string nuGetFolder, string repositoryKey)
            : base(nuGetFolder)
        {
            RepositoryKey = repositoryKey;
        }
    }

    /// <summary>
    /// Source shipped beside the extension; it also keeps the extension id read from the
    /// vsixmanifest.
    /// </summary>
    sealed class NuGetExtensionRepository : NuGetRepository
    {
        public readonly string ExtensionId;

        public NuGetExtensionRepository(string nuGetFolder, string extensionId)
            : base(nuGetFolder)
        {
            ExtensionId = extensionId;
        }
    }

    /// <summary>
    /// Reads .nupkg files, which are zip archives, without unpacking them to a folder.
    /// </summary>
    static class NupkgReader
    {
        /// <summary>
        /// Returns the text of the last entry whose name ends in ".nuspec", ignoring case, or an
        /// empty string if there is none.
        /// </summary>
        public static string GetNuspecContent(string nupkgFile)
        {
            string result = "";
            
            using (ZipArchive archive = ZipFile.OpenRead(nupkgFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.FullName.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase))
                    {
                        using (var data = new StreamReader(entry.Open()))
                        {
                            result = data.ReadToEnd();
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the highest assembly version among the package's matching DLLs, or an empty
        /// string if no entry matches.
        /// </summary>
        public static string GetAssemblyVersion(string nupkgFile, string nugetName)
        {
            List<Version> versions = new List<Version>();

            using (ZipArchive archive = ZipFile.OpenRead(nupkgFile))
            {
                // An entry matches if its path has "/net" followed by two digits, ends in ".dll"
                // (case-sensitive), and contains nugetName. "lib/net48/X.dll" matches, while
                // "lib/net6.0/X.dll" and "lib/netstandard2.0/X.dll" do not.
                foreach (var entry in archive.Entries.Where(x => System.Text.RegularExpressions.Regex.IsMatch(x.FullName, "/net[0-9]{2}") && x.FullName.EndsWith(".dll") && x.FullName.Contains(nugetName)))
                {
                    var chackFile = Path.GetTempFileName() + ".dll";
                    var fileInfo = new FileInfo(chackFile);
                    
                    // GetAssemblyName needs a file on disk, so each entry is written to a
                    // temporary path and deleted once its version has been read.
                    entry.ExtractToFile(chackFile);
                    versions.Add(AssemblyName.GetAssemblyName(chackFile).Version);                    

                    fileInfo.Delete();
                }
            }

            versions.Sort();
            return versions.LastOrDefault()?.ToString() ?? "";

        }
    }

    /// <summary>
    /// Holds package dependency data keyed by string. Data starts as an empty dictionary, while
    /// Info and FrameworkReferences stay null until they are set.
    /// </summary>
    class Dependencies
    {
        public System.Collections.Generic.Dictionary<string, PackageData> Info { get; set; }
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> FrameworkReferences { get; set; }
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Specification>> Data { get; set; } = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Specification>>();
    }

    /// <summary>
    /// Per-package dependency map, keyed in two levels down to a Specification.
    /// </summary>
    class PackageData
    {
        public System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, Specification>> PackageDependencies { get; set; }
    }

    /// <summary>
    /// Version string plus a flag saying whether the package has dependencies of its own.
    /// </summary>
    class Specification
    {
        public string Version { get; set; }
        public bool HaveDependencies { get; set; }
    }
}

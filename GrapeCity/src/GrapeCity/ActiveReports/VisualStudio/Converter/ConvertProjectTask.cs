/*
 * Converts a Visual Studio project's settings to the current reporting assemblies during an
 * ActiveReports conversion run. Modify does the per-project work once: it rewrites sample
 * namespaces in project properties, updates licenses.licx, and subscribes CompleteConversion to
 * the context's completion event, which later saves the project and drops backup folders from
 * SDK-style projects. The static helpers are shared with other conversion code.
 * IsProjectShouldBeConvertedAsync decides whether a project references reporting assemblies at
 * all. MapAssembly turns an old reference name into its current one. UpdateTargetFramework raises
 * the framework in the project and, for web projects, in web.config.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.DI;
using GrapeCity.ActiveReports.Web.Design.Tools;
using Microsoft.VisualStudio.Shell;

#pragma warning disable VSTHRD010

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// One instance wraps one DTE project and acts as the project-level item in a conversion. It
    /// has no main file beyond the project file and no child files.
    /// </summary>
    public class ConvertProjectTask : IConvertableProjectItem, IDisposable
    {
        /// <summary>
        /// Case-insensitive lookup from exact old assembly names to current ones, built once by
        /// MakeOldToNewRefsMap. It is consulted both when detecting convertible projects and when
        /// mapping names.
        /// </summary>
        private static readonly IDictionary<string, string> _oldToNewRefsMap;
        /// <summary>
        /// Keys are version suffixes of the form ".v7" to ".v12". MapAssembly strips the key's text
        /// from a name that matches the value pattern, so each key must stay in step with its
        /// regex.
        /// </summary>
        private static readonly IDictionary<string, Regex> _oldReferencePatterns = new Dictionary<string, Regex>();
        /// <summary>
        /// Matches any name under the prefixed ActiveReports namespace, optionally ending in .dll.
        /// Unlike the versioned patterns it is built without IgnoreCase, so letter case must match.
        /// </summary>
        private static readonly Regex _arReferencePattern = new Regex(@"^GrapeCity\.ActiveReports\.[\S]*(.dll)?$", RegexOptions.Compiled);

        private readonly Project _project;
        private readonly _DTE _dte;
        private readonly ProjectInfo _projectInfo;

        static ConvertProjectTask()
        {
            _oldToNewRefsMap = MakeOldToNewRefsMap();
            // The loop runs to 13, but the guard below only adds entries for 7 through 12, giving
            // six patterns in total.
            for (var i = 7; i <= 13; i++)
            {
                var version = i.ToString(CultureInfo.InvariantCulture);
                if (i <= 12)
                    _oldReferencePatterns.Add($".v{version}",
                        new Regex($@"^GrapeCity\.ActiveReports\.[\S]*v{version}(.dll)?$",
                            RegexOptions.IgnoreCase | RegexOptions.Compiled));
            }
        }

        /// <summary>
        /// The DTE and the project are required and throw on null. projectInfo is stored as given
        /// and later read for its viewer flags.
        /// </summary>
        public ConvertProjectTask(_DTE dte, Project project, ProjectInfo projectInfo)
        {
            _dte = dte ?? throw new ArgumentNullException(nameof(dte));
            _project = project ?? throw new ArgumentNullException(nameof(project));
            _projectInfo = projectInfo;
        }

        public string GetDisplayName()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetDisplayName));
            return _project.FileName;
        }

        /// <summary>
        /// Reports that this item is never optional in a conversion.
        /// </summary>
        public bool CanBeSkipped => false;

        public Project ContainingProject => _project;

        public string MainFile
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(MainFile));
                return _project.FileName;
            }
        }

        /// <summary>
        /// Returns a fresh empty list on each call, so adding to it changes nothing.
        /// </summary>
        public IList<string> ChildFiles => new List<string>();

        /// <summary>
        /// Does its work only the first time the context sees this project. It returns true whether
        /// or not any work was done.
        /// </summary>
        public bool Modify(IConvertationContext context)
        {
            if (!context.IsReportProcessed(_project))
            {
                // Subscribes before any change is made, so the project is saved and cleaned up
                // when the whole run completes, and not after each step.
                context.ConversionCompleting += CompleteConversion;
                try
                {
                    UpdateProjectSettings(_project);
                    // Registers the project only after its settings were updated. A throw from
                    // UpdateProjectSettings therefore leaves it unregistered.
                    context.RegisterProcessedProject(_project, null);

                    // A failure in the license update is shown to the user as a message and does
                    // not abort the conversion of this project.
                    try
                    {
                        UpdateLicenseFile(_project);
                    }
                    catch (Exception e)
                    {
                        context.ShowMessage(String.Format(Resources.FailedToUpdateLicensesLicxFile, e.Message),
                            String.Format(Resources.ARCONVERTER, AssemblyInfo.MajorVersion));
                    }

                    // The web licx editing is a separate step and runs whether or not the license
                    // update above failed.
                    if (_projectInfo.HaveWebFormsViewer)
                    {
                        GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.EditLicx(_dte, _project);
                    }
                }
                catch
                {
                    // Undoes the subscription so a project whose conversion threw is not saved or
                    // cleaned up at completion, then rethrows the original exception.
                    context.ConversionCompleting -= CompleteConversion;
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs once per subscribed project when the context raises ConversionCompleting. It
        /// detaches itself first so a later raise does not repeat the save and the cleanup.
        /// </summary>
        private void CompleteConversion(object sender, EventArgs args)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CompleteConversion));
            ((IConvertationContext)sender).ConversionCompleting -= CompleteConversion;

            // Saves before backup folders are removed, so edits made during conversion are written
            // first.
            if (!_project.Saved)
                _project.Save();

            // Exclude backup folders for .NET Core projects

            bool isCoreApp = ProjectHelper.IsNetcoreApp(_project) || ProjectHelper.IsNewSdkStyle(_project);
            // The full name is captured here so the project can be found again by path after its
            // items have changed.
            string projectName = _project.FullName;

            if (isCoreApp)
            {
                ExcludeBackupFolders(_project);
            }

            // Looks for the project among the solution's Projects collection by comparing full
            // paths exactly. If no entry matches, nothing more is saved.
            Project updatedProject = null;
            foreach (Project project in _dte.Solution.Projects)
            {
                if (projectName == project.FullName)
                {
                    updatedProject = project;
                    break;
                }
            }

            if (updatedProject == null)
                return;

            if (!updatedProject.Saved)
                updatedProject.Save();
        }

        private void ExcludeBackupFolders(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ExcludeBackupFolders));

            // Any top-level item whose name contains the backup marker is removed from the
            // project. Only the first level of items is examined.
            foreach (ProjectItem item in project.ProjectItems)
            {
                if (item.Name.Contains("ARConverterBackup"))
                    item.Remove();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns true if the project holds a reference or an installed NuGet package that belongs
        /// to the reporting family. A project whose Object is not a VSProject is never converted.
        /// </summary>
        public static async ValueTask<bool> IsProjectShouldBeConvertedAsync(Project project, INugetPackageQueryService nugetPackageQueryService)
        {
            // DTE and VSLangProj objects are read below, so the rest of the method must run on the
            // UI thread.
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

            var vsProject = project.Object as VSLangProj.VSProject;
            if (vsProject == null)
                return false;

            var referencesMap = _oldToNewRefsMap;
            // The brand comes from the package manager's assembly name; when that brand is
            // "GrapeCity", data references are looked for under "Fennetix" instead.
            string brand = typeof(PackageManager.NugetPackageManager).Assembly.FullName.Split('.')[0];
            string databrand = brand;
            if (brand == "GrapeCity")
                databrand = "Fennetix";

            // A reference qualifies if it has the data or reporting prefix of the current brand,
            // has an exact key in the name map, or matches either the unversioned or the versioned
            // name patterns. For example, "ActiveReports.Viewer6" qualifies through the map alone.
            bool result = vsProject.References.Cast<VSLangProj.Reference>().Any(reference =>
                reference.Name.StartsWith(databrand + ".Data.", StringComparison.InvariantCultureIgnoreCase) ||
                reference.Name.StartsWith(brand + ".ActiveReports.", StringComparison.InvariantCultureIgnoreCase) ||
                referencesMap.ContainsKey(reference.Name) ||
                _arReferencePattern.IsMatch(reference.Name) ||
                _oldReferencePatterns.Any(pattern => pattern.Value.IsMatch(reference.Name))
                );

            // Installed packages are checked only when no reference matched. This check uses just
            // the two prefixes and the unversioned pattern, not the name map or the versioned
            // patterns.
            if (!result)
            {
                result = (await nugetPackageQueryService.GetInstalledPackageNamesAsync(project)).Where(
                    name => name.StartsWith(databrand + ".Data.", StringComparison.InvariantCultureIgnoreCase) ||
                    name.StartsWith(brand + ".ActiveReports.", StringComparison.InvariantCultureIgnoreCase) ||
                    _arReferencePattern.IsMatch(name)
                    ).Any();
            }

            return result;
        }
        
        /// <summary>
        /// Maps an old assembly name to its current name in three stages. It strips a version
        /// suffix, looks up the exact name in the map, and otherwise swaps the brand prefix. Names
        /// it does not recognise come back unchanged.
        /// </summary>
        internal static string MapAssembly(string name)
        {
            // Framework and platform assemblies are never renamed, whatever follows their prefix.
            if (name.StartsWith("System.", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("Microsoft.", StringComparison.InvariantCultureIgnoreCase))
                return name;

            // Stops at the first pattern that matches and removes every occurrence of its ".vN"
            // key from the name. For example, a prefixed name ending "Viewer.Win.v12" becomes one
            // ending "Viewer.Win" before the map lookup.
            foreach (var pattern in _oldReferencePatterns)
            {
                if (pattern.Value.IsMatch(name))
                {
                    name = name.Replace(pattern.Key, string.Empty);
                    break;
                }
            }

            // The lookup ignores case. A version-stripped name that is also a key, such as one
            // ending "Interop64", is therefore still caught here.
            if (_oldToNewRefsMap.TryGetValue(name, out string newName))
                return newName;

            // The brand is the text before the first dot of this assembly's full name, e.g.
            // "SOLDENIX" from "SOLDENIX.ActiveReports.VisualStudio, Version=...".
            var reportAssemblyName = typeof(ConvertProjectTask).Assembly.FullName.Split('.')[0];

            // Names not in the map keep their tail and only swap the leading brand, e.g.
            // "Fennetix.Data.Foo" becomes "<brand>.Data.Foo". Replace swaps every occurrence, not
            // only the prefix.
            if (name.StartsWith("Fennetix.Data", StringComparison.InvariantCultureIgnoreCase))
                return name.Replace("Fennetix", reportAssemblyName);

            if (name.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase))
                return name.Replace("GrapeCity", reportAssemblyName);

            return name;
        }

        /// <summary>
        /// Builds the table that maps old standalone, older-brand and previous-prefix assembly
        /// names to their current assembly names. Several old names collapse onto the same new one.
        /// </summary>
        private static IDictionary<string, string> MakeOldToNewRefsMap()
        {
            // The comparer makes lookups ignore case, so two keys that differ only in case would
            // throw on construction.
            return new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
                {
                    { "ActiveReports.Interop", $"SOLDENIX.ActiveReports.Interop" },
                    { "ActiveReports.Interop64", $"SOLDENIX.ActiveReports.Interop" },
                    { "ActiveReports.Chart", "SOLDENIX.ActiveReports.Chart" },

                    { "ActiveReports.Document", "SOLDENIX.ActiveReports, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff" },
                    { "ActiveReports", "SOLDENIX.ActiveReports" },
                    { "ActiveReports3", "SOLDENIX.ActiveReports" },
                    { "ActiveReports6", "SOLDENIX.ActiveReports" },

                    { "ActiveReports.Viewer", "SOLDENIX.ActiveReports.Viewer.Win" },
                    { "ActiveReports.Viewer3", "SOLDENIX.ActiveReports.Viewer.Win" },
                    { "ActiveReports.Viewer6", "SOLDENIX.ActiveReports.Viewer.Win" },
    
                    { "ActiveReports.Design", "SOLDENIX.ActiveReports.Design.Win" },
                    { "ActiveReports.Design2", "SOLDENIX.ActiveReports.Design.Win" },
                    { "ActiveReports.Design3", "SOLDENIX.ActiveReports.Design.Win" },
                    { "ActiveReports.Design6", "SOLDENIX.ActiveReports.Design.Win" },

                    { "ActiveReports.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf" },
                    { "ActiveReports.HtmlExport", "SOLDENIX.ActiveReports.Export.Html" },
                    { "ActiveReports.RtfExport", "SOLDENIX.ActiveReports.Export.Word" },
                    { "ActiveReports.TextExport", "SOLDENIX.ActiveReports.Export.Xml" },                    
                    { "ActiveReports.TiffExport", "SOLDENIX.ActiveReports.Export.Image" },
                    { "ActiveReports.XlsExport", "SOLDENIX.ActiveReports.Export.Excel" },

                    { "ActiveReports.Web", "SOLDENIX.ActiveReports.Web" },

                    { "CalroRenamics.Reports", "SOLDENIX.ActiveReports" },
                    { "CalroRenamics.Reports.Calendar", "SOLDENIX.ActiveReports.Design.Win" },
                    { "CalroRenamics.Reports.Dashboard", "SOLDENIX.ActiveReports.Design.Win" },
                    { "CalroRenamics.Reports.Design", "SOLDENIX.ActiveReports.Design.Win" },
                    { "CalroRenamics.Reports.OracleClient", "SOLDENIX.ActiveReports" },
                    { "CalroRenamics.Reports.Diagnostics", "SOLDENIX.ActiveReports" },
                    { "CalroRenamics.Reports.Extensibility", "SOLDENIX.ActiveReports" },
                    { "CalroRenamics.Reports.Rendering.Excel", "SOLDENIX.ActiveReports.Export.Excel" },
                    { "CalroRenamics.Reports.Rendering.Graphics", "SOLDENIX.ActiveReports.Export.Image" },
                    { "CalroRenamics.Reports.Rendering.Graphics.Unsafe", "SOLDENIX.ActiveReports.Export.Image" },
                    { "CalroRenamics.Reports.Rendering.Html", "SOLDENIX.ActiveReports.Export.Html" },
                    { "CalroRenamics.Reports.Rendering.Pdf", "SOLDENIX.ActiveReports.Export.Pdf" },
                    { "CalroRenamics.Reports.Rendering.Word", "SOLDENIX.ActiveReports.Export.Word" },
                    { "CalroRenamics.Reports.Rendering.Xml", "SOLDENIX.ActiveReports.Export.Xml" },
                    { "CalroRenamics.Reports.Web", "SOLDENIX.ActiveReports.Web" },
                    { "CalroRenamics.Reports.Windows.Forms", "SOLDENIX.ActiveReports.Viewer.Win" },

                    { "GrapeCity.ActiveReports.Interop64", "SOLDENIX.ActiveReports.Interop" },
                    { "GrapeCity.ActiveReports.Calendar", "SOLDENIX.ActiveReports.Design.Win" },
                    { "GrapeCity.ActiveReports.Dashboard", "SOLDENIX.ActiveReports.Design.Win" },
                    { "GrapeCity.ActiveReports.ArsClient", "SOLDENIX.ActiveReports.Viewer.Win" },
                    { "GrapeCity.ActiveReports.OracleClient", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Extensibility", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Diagnostics", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Export.Xaml", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Export.Svg", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Export.Document", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Export.Image.Unsafe", "SOLDENIX.ActiveReports.Export.Image" },
                    { "GrapeCity.ActiveReports.Document", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.ActiveReports.Core.Svg", "SOLDENIX.ActiveReports" },
                    { "GrapeCity.DataVisualization.Chart", "SOLDENIX.ActiveReports" }
                };
        }
        
        /// <summary>
        /// Raises the target framework of the project, or of each real project under a solution
        /// folder, to requiredFrameworkVersion. Web projects also get their web.config updated,
        /// written back in encodingToWrite.
        /// </summary>
        internal static void UpdateTargetFramework(Project project, Encoding encodingToWrite, Version requiredFrameworkVersion)
        {
            UpdateProjectSettings(project, foundProject =>
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateTargetFramework));

                bool isWeb = WebProjectHelper.IsWebApplicationProject(foundProject);
                bool needToUpdateTargetFramework = ProjectHelper.NeedUpdateTargetFramework(foundProject);
                // Web application and web site projects both take this branch. Only the
                // project-file update inside it depends on NeedUpdateTargetFramework.
                if (isWeb || WebProjectHelper.IsWebSiteProject(foundProject))
                {
                    // The web.config is looked up on foundProject, the web project itself, which
                    // can differ from the outer project when that is a solution folder. If there is
                    // no web.config, the project's own target framework is left alone too.
                    var webConfig = ProjectHelper.GetOrAddNewWebConfig(foundProject);
                    if (webConfig == null)
                    {
                        return;
                    }

                    // Only the first file name of the web.config item is edited.
                    var webConfigPath = webConfig.FileNames[0];
                    SetWebConfigFramework(
                        webConfigPath,
                        encodingToWrite, requiredFrameworkVersion.ToString());

                    // In this branch, failures while changing the project's TargetFrameworkVersion
                    // are swallowed. The web.config update before it has already been written by
                    // then.
                    if (needToUpdateTargetFramework)
                    {
                        try
                        {
                            ProjectHelper.UpdateTargetFramework(foundProject, "TargetFrameworkVersion",
                                "v" + requiredFrameworkVersion.ToString());
                        }
                        catch
                        {
                            //ignoring error, just in case
                        }
                    }

                    // web.config is written again after the project change, with the same version
                    // rules as the first pass.
                    SetWebConfigFramework(webConfigPath, encodingToWrite, requiredFrameworkVersion.ToString());
                }
                else
                {
                    // Non-web projects change only when NeedUpdateTargetFramework says so, and
                    // errors here reach the caller.
                    if (needToUpdateTargetFramework)
                    {
                        ProjectHelper.SetTargetFramework(foundProject, requiredFrameworkVersion);
                    }
                }
            });
        }

        /// <summary>
        /// Loads web.config and sets targetFramework on system.web/compilation and
        /// system.web/httpRuntime, creating the attribute if it is missing. It removes
        /// controlRenderingCompatibilityVersion from system.web/pages, then rewrites the whole
        /// file.
        /// </summary>
        private static void SetWebConfigFramework(string webConfigPath, Encoding encodingToWrite, string version)
        {
            var document = new XmlDocument();
            var settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

            // The file is opened read-only with read sharing and loaded with DTD processing
            // prohibited and no resolver, so no external entities are fetched.
            using (var sr = new FileStream(webConfigPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var sw = ARReportConverter.CreateStreamReader(sr, null))
            using (var reader = XmlReader.Create(sw, settings))
                document.Load(reader);

            XmlNamespaceManager namespaceManager = null;

            bool specialNamespace = false;
            // XPath cannot match elements in a default namespace without a prefix. When the root
            // declares one, it is bound to "bs" and the queries below use that prefix.
            string defaultNamespaceUri = document.DocumentElement.NamespaceURI;
            if (!String.IsNullOrEmpty(defaultNamespaceUri))
            {
                specialNamespace = true;
                namespaceManager = new XmlNamespaceManager(document.NameTable);
                namespaceManager.AddNamespace("bs", defaultNamespaceUri);
            }

            // system.web/compilation
            var compilationNode = specialNamespace
                ? document.SelectSingleNode("//bs:system.web/bs:compilation", namespaceManager)
                : document.SelectSingleNode("//system.web/compilation", namespaceManager);

            // A missing compilation element is left alone; no element is created.
            if (compilationNode != null && compilationNode.Attributes != null)
            {
                var versionAttribute = compilationNode.Attributes["targetFramework"];
                if (versionAttribute == null)
                {
                    versionAttribute = document.CreateAttribute("targetFramework");
                    compilationNode.Attributes.Append(versionAttribute);
                }

                // Replaces an empty value, a lower version, or any value whose major version is 5
                // or more. With a required version of 4.6.2, "4.5" and "6.0" both become 4.6.2,
                // while "4.8" is kept. A value that Version cannot parse throws here.
                if (String.IsNullOrEmpty(versionAttribute.Value) || (new Version(versionAttribute.Value) < new Version(version))
                    || new Version(versionAttribute.Value).Major >= 5) //Case B326574
                    versionAttribute.Value = version;
            }

            // system.web/httpRuntime
            var httpRuntimeNode = specialNamespace
                ? document.SelectSingleNode("//bs:system.web/bs:httpRuntime", namespaceManager)
                : document.SelectSingleNode("//system.web/httpRuntime", namespaceManager);

            if (httpRuntimeNode != null && httpRuntimeNode.Attributes != null)
            {
                var versionAttribute = httpRuntimeNode.Attributes["targetFramework"];
                if (versionAttribute == null)
                {
                    versionAttribute = document.CreateAttribute("targetFramework");
                    httpRuntimeNode.Attributes.Append(versionAttribute);
                }

                if (String.IsNullOrEmpty(versionAttribute.Value) || (new Version(versionAttribute.Value) < new Version(version))
                    || new Version(versionAttribute.Value).Major >= 5) //Case B326574
                    versionAttribute.Value = version;
            }

            // system.web/pages
            var pagesNode = specialNamespace
                ? document.SelectSingleNode("//bs:system.web/bs:pages", namespaceManager)
                : document.SelectSingleNode("//system.web/pages", namespaceManager);

            // Only the attribute is removed; the pages element itself stays.
            if (pagesNode != null && pagesNode.Attributes != null)
            {
                var controlRenderingCompatibilityVersionAttribute = pagesNode.Attributes["controlRenderingCompatibilityVersion"];

                if (controlRenderingCompatibilityVersionAttribute != null)
                {
                    pagesNode.Attributes.Remove(controlRenderingCompatibilityVersionAttribute);
                }
            }

            var outerXml = webConfigPath;
            // The path itself is passed to XmlWriter.Create, which overwrites the file in place,
            // indented, with newlines in text entitized and in the caller's encoding.
            using (var writer = XmlWriter.Create(outerXml, new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize, Encoding = encodingToWrite }))
            {
                document.Save(writer);
            }
        }

        /// <summary>
        /// Rewrites the RootNamespace and StartupObject properties from the old samples namespace
        /// to the new one. Web site projects are skipped entirely.
        /// </summary>
        private static void UpdateProjectSettings(Project project)
        {
            if (WebProjectHelper.IsWebSiteProject(project))
                return;

            UpdateProjectSettings(project, foundProject =>
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateProjectSettings));

                try
                {
                    // Properties.Item throws ArgumentException for an unknown name. The catch
                    // below means a project lacking RootNamespace also skips the StartupObject
                    // update.
                    if (foundProject.Properties.Item("RootNamespace") != null)
                    {
                        string property = (string)foundProject.Properties.Item("RootNamespace").Value;
                        if (property.Contains("CalroRenamics.ActiveReports.Samples"))
                        {
                            foundProject.Properties.Item("RootNamespace").Value =
                                property.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
                        }
                    }

                    if (foundProject.Properties.Item("StartupObject") != null)
                    {
                        string property = (string)foundProject.Properties.Item("StartupObject").Value;
                        if (property.Contains("CalroRenamics.ActiveReports.Samples"))
                        {
                            foundProject.Properties.Item("StartupObject").Value =
                                property.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
                        }
                    }
                }
                catch (ArgumentException)
                {
                    //if Property was not found ignore the exception and continue
                }
            });
        }

        /// <summary>
        /// Solution folders and miscellaneous-files containers are not real projects, so the walk
        /// recurses into their subprojects. The action runs only on real projects, at any nesting
        /// depth.
        /// </summary>
        private static void UpdateProjectSettings(Project project, Action<Project> updateAction)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateProjectSettings));

            if (project.Kind == Constants.vsProjectKindSolutionItems || project.Kind == Constants.vsProjectKindMisc)
            {
                foreach (ProjectItem rootProjectItem in project.ProjectItems)
                {
                    if (rootProjectItem.SubProject != null)
                        UpdateProjectSettings(rootProjectItem.SubProject, updateAction);
                }
            }
            else
            {
                updateAction(project);
            }
        }

        /// <summary>
        /// Rewrites the references in the project's licenses.licx and then adds missing entries for
        /// the WinForms viewer and PDF export. A project without the file is left untouched.
        /// </summary>
        private void UpdateLicenseFile(Project project)
        {
            string licensesPath = project.FindFile("licenses.licx");
            if (licensesPath != null)
            {
                string[] contents;
                try
                {
                    // An IOException on read is treated as an empty file, so the write below then
                    // replaces the file with whatever GetUpdatedReferencesStrings returns for no
                    // lines.
                    contents = File.ReadAllLines(licensesPath);
                }
                catch (IOException)
                {
                    contents = new string[0];
                }
                // Every line passes through the converter's reference rewriting before the file is
                // written back, and that write happens before any entries are added.
                string[] updated = ARReportConverter.GetUpdatedReferencesStrings(contents);
                File.WriteAllLines(licensesPath, updated);

                // Contains compares whole lines exactly, so an entry written with different
                // spacing or case counts as missing. The viewer entry is added only for projects
                // flagged as having a WinForms viewer.
                string newType = ARReportConverter.FormatLicxEntry("GrapeCity.ActiveReports.Viewer.Win.Viewer", "SOLDENIX.ActiveReports.Viewer.Win");
                if (!updated.Contains(newType) && _projectInfo.HaveWinFormsViewer)
                    GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.AddLicxEntry(project, licensesPath, "SOLDENIX.ActiveReports.Viewer.Win", newType);

                // The PDF export entry is added whenever it is absent, without any flag check.
                newType = ARReportConverter.FormatLicxEntry("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf");
                if (!updated.Contains(newType))
                    GrapeCity.ActiveReports.Web.Design.LicensesLicxEditor.AddLicxEntry(project, licensesPath, "SOLDENIX.ActiveReports.Export.Pdf", newType);
            }
        }
    }
}

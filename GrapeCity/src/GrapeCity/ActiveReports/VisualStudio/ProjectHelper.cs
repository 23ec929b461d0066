/*
 * Inspects and retargets Visual Studio projects through the DTE automation model, the shell's
 * IVsSolution and IVsHierarchy services, MSBuild and the raw project XML. Detection methods decide
 * whether a project is SDK-style (CPS capability), targets .NET Core or a given net N version, and
 * whether its framework value appears in the static tables of frameworks to move forward.
 * SetTargetFramework then picks one of two paths. Old-style projects get a new
 * TargetFrameworkMoniker through DTE. SDK-style projects have TargetFramework or TargetFrameworks
 * rewritten by loading the file into MSBuild and saving it. The remaining helpers find, open and
 * select project items, reopen a project, read or write the TargetFramework element, and map full
 * framework names to short monikers.
 */
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using VSLangProj;
using Project = EnvDTE.Project;
using SPackage = Microsoft.VisualStudio.Shell.Package;
using Microsoft.VisualStudio;
using System.Runtime.Versioning;
using Microsoft.Build.Exceptions;
using System.Text;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class ProjectHelper
    {
        /// <summary>
        /// Short .NET Framework monikers treated as outdated. SetMultiTargetFrameworks replaces any
        /// exact, case-sensitive match with net462. NeedUpdateTargetFramework(Project, ProjectInfo)
        /// reads the first two entries by index (net462, net461).
        /// </summary>
        private static string[] oldFrameworks = { "net462", "net461", "net46", "net452", "net451", "net45", "net40", "net35", "net20" };
        /// <summary>
        /// Prefixes matched with StartsWith, so a suffixed entry also matches. A matching entry is
        /// rewritten to net6.0, so netcoreapp3.1 and net5.0-windows both become net6.0.
        /// </summary>
        private static string[] oldNetcoreFrameworks = { "netcoreapp1.0", "netcoreapp1.1", "netcoreapp2.0", "netcoreapp2.1", "netcoreapp2.2", "netcoreapp3.0", "netcoreapp3.1", "net5.0" };
        /// <summary>
        /// Keyed by the numeric value of the DTE TargetFramework property. Only key presence and
        /// the value 460 are read here. The value 460 triggers an extra check of the SDK-style
        /// target list.
        /// </summary>
        private static readonly Dictionary<uint, uint> targetFrameworkVersionsToUpdate = new Dictionary<uint, uint>
        {
            { 262406, 461 },
            { 262150, 460 },
            { 262661, 452 },
            { 262405, 451 },
            { 262149, 450 },
            { 262144, 400 },
            { 196613, 350 },
            { 196608, 300 },
            { 131072, 200 },
        };

        /// <summary>
        /// Further numeric TargetFramework values that count as needing an update only when
        /// ProjectInfo.HaveVS2022Packages is set. Only key presence is checked.
        /// </summary>
        private static readonly Dictionary<uint, uint> targetFrameworkVersionsToUpdateForVs2022 = new Dictionary<uint, uint>
        {
            { 262407, 471 },
            { 262151, 470 },
            { 262662, 4462 },
        };

        /// <summary>
        /// Keyed by Version.ToString text, which prints only the components that were set. new
        /// Version(4, 7, 2) gives "4.7.2" and maps to net472, while new Version(4, 8) gives "4.8",
        /// finds no key and falls back to net462 in SetTargetFramework.
        /// </summary>
        private static readonly Dictionary<string, string> versionMapper = new Dictionary<string, string>
        {
            {"4.6.2", "net462" },
            {"4.7.0", "net47" },
            {"4.7.1", "net471" },
            {"4.7.2", "net472" },
            {"4.8.0", "net48" },
            {"4.8.1", "net481" },
        };
        /// <summary>
        /// Removes the project from the solution and re-adds it from its file, returning the new
        /// Project object. The solution and the full path are captured before Remove so they are
        /// still available afterwards. On any exception the proj argument is returned as is.
        /// </summary>
        internal static EnvDTE.Project CloseAndReopenProject(Project proj)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CloseAndReopenProject));
            try
            {
                var solution = proj.DTE.Solution;
                var fileName = proj.FullName;
                proj.DTE.Solution.Remove(proj);
                return solution.AddFromFile(fileName);
            }
            catch (Exception)
            {
            }
            return proj;
        }
        /// <summary>
        /// For each project, opens in the code view the first top-level physical file item that is
        /// not open in any view, activates it, and moves on to the next project. Nested items are
        /// not visited. An exception stops the remaining projects silently.
        /// </summary>
        public static void OpenAnyProjectItem(IEnumerable<Project> projects)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(OpenAnyProjectItem));
            try
            {
                foreach (var project in projects)
                {
                    foreach (ProjectItem item in project.ProjectItems)
                    {
                        if (!item.IsOpen[EnvDTE.Constants.vsViewKindAny] && item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile)
                        {
                            item.Open(EnvDTE.Constants.vsViewKindCode);
                            item.Document.Activate();
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore exceptions when opening files
            }
        }
        /// <summary>
        /// Extension on a Solution Explorer item collection. It searches the tree for the node
        /// whose Object is the given ProjectItem and selects it. A null collection or no match
        /// leaves the selection unchanged.
        /// </summary>
        public static void SelectProjectItem(this UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            if (hierarchyItems == null) { return; }
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SelectProjectItem));
            var hierarchyItem = FindProjectItemInUiHierarchy(hierarchyItems, itemToSelect);
            hierarchyItem?.Select(vsUISelectionType.vsUISelectionTypeSelect);
        }
        /// <summary>
        /// Depth-first search comparing each node's Object to the item by reference, recursing only
        /// into nodes that have children. Returns the first match or null. Any exception ends the
        /// whole search with null, including matches deeper in the tree.
        /// </summary>
        private static UIHierarchyItem FindProjectItemInUiHierarchy(UIHierarchyItems hierarchyItems, ProjectItem itemToSelect)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(FindProjectItemInUiHierarchy));
            try
            {
                foreach (var current in hierarchyItems)
                {
                    var uiProjectItem = current as UIHierarchyItem;
                    if (uiProjectItem != null)
                    {
                        if (itemToSelect == uiProjectItem.Object)
                        {
                            return uiProjectItem;
                        }
                        if (uiProjectItem.UIHierarchyItems.Count > 0)
                        {
                            var subItem = FindProjectItemInUiHierarchy(uiProjectItem.UIHierarchyItems, itemToSelect);
                            if (subItem != null)
                            {
                                return subItem;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return null;
        }
        /// <summary>
        /// Returns the code model's Language string. When the project has no code model and its
        /// Kind equals the first GUID (case-insensitive), the second fixed GUID string is returned
        /// instead.
        /// </summary>
        public static string GetProjectLanguage(Project project)
        {
            return project.CodeModel == null && project.Kind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase) ? "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}" : project.CodeModel.Language;
        }
        /// <summary>
        /// Looks for web.config among the project's items and, if it is absent, tries to add one
        /// from the WebConfig template. Exceptions from the template are swallowed, so the result
        /// can be null.
        /// </summary>
        public static ProjectItem GetOrAddNewWebConfig(Project project)
        {
            var item = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");
            if (item == null)
            {
                try
                {
                    item = project.ProjectItems.AddFromTemplate("WebConfig.vstemplate", "web.config");
                }
                catch (Exception)
                {
                }
            }
            return item;
        }
        /// <summary>
        /// Reads a DTE project property as a string. Returns empty for a null project, a missing
        /// property, or a value the string cast rejects.
        /// </summary>
        private static string GetPropertyValue(Project project, string name)
        {
            if (project == null) return string.Empty;
            try
            {
                return (string)project.Properties.Item(name).Value;
            }
            catch { }
            return string.Empty;
        }
        /// <summary>
        /// True when the hierarchy reports the CPS capability. IsNewSdkStyle uses this as its
        /// SDK-style test. A null hierarchy fails the Requires check.
        /// </summary>
        private static bool IsCpsProject(this IVsHierarchy hierarchy)
        {
            Microsoft.Requires.NotNull(hierarchy, nameof(hierarchy));
            return PackageUtilities.IsCapabilityMatch(hierarchy, "CPS");
        }
        /// <summary>
        /// Resolves the project's hierarchy from the solution service by unique name. Only an S_OK
        /// lookup followed by a CPS match gives true.
        /// </summary>
        public static bool IsNewSdkStyle(Project project)
        {
            var result = ((IVsSolution)SPackage.GetGlobalService(typeof(IVsSolution)));
            IVsHierarchy hierarchy;
            return (result.GetProjectOfUniqueName(project.UniqueName, out hierarchy) == VSConstants.S_OK
                && IsCpsProject(hierarchy));
        }
        /// <summary>
        /// Checks TargetFrameworks entries for a netcoreapp prefix first, then falls back to the
        /// TargetFrameworkMoniker property, which covers single-target projects whose
        /// TargetFrameworks is empty.
        /// </summary>
        public static bool IsNetcoreApp(Project project)
        {
            foreach (var targetFramework in GetTargetFrameworks(project))
            {
                if (targetFramework.StartsWith("netcoreapp", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return HasNetCoreAppTarget(project);
        }
        /// <summary>
        /// Web site projects report false. Otherwise the raw project file is scanned for
        /// PackageReference followed later by Include. The regex dot does not cross line breaks, so
        /// both words must be on one line.
        /// </summary>
        public static bool UsesPackageReferences(Project project)
        {
            if (WebProjectHelper.IsWebSiteProject(project)) return false;
            var content = File.ReadAllText(project.FileName);
            const string pattern = @"PackageReference.*Include.*";
            return Regex.IsMatch(content, pattern);
        }
        /// <summary>
        /// Splits the TargetFrameworks property on ';'. An empty or missing property gives an empty
        /// array, which callers use to tell single-target or old-style projects apart.
        /// </summary>
        internal static string[] GetTargetFrameworks(Project project)
        {
            var targetFrameworks = GetPropertyValue(project, "TargetFrameworks");
            return (!string.IsNullOrEmpty(targetFrameworks)) ? targetFrameworks.Split(new char[] { ';' })
                : new string[0];
        }
        /// <summary>
        /// Lower-cased substring test. ".NETCoreApp,Version=v3.1" contains netcoreapp. Monikers for
        /// net5 and later also start with .NETCoreApp, so this is true for them as well.
        /// </summary>
        private static bool HasNetCoreAppTarget(Project project)
        {
            return project.Properties.Item("TargetFrameworkMoniker").Value.ToString().ToLower().Contains("netcoreapp");
        }
        /// <summary>
        /// Matches TargetFrameworks entries starting with "net" plus the number, so 6 matches
        /// net6.0 and net6.0-windows. Falls back to the moniker when no entry matches or the list
        /// is empty.
        /// </summary>
        internal static bool IsNet5App(Project project, int net5orLaterVersion)
        {
            foreach (var targetFramework in GetTargetFrameworks(project))
            {
                if (targetFramework.StartsWith("net" + net5orLaterVersion.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return HasNet5Target(project, net5orLaterVersion);
        }

        /// <summary>
        /// The moniker is lower-cased first, so for 8 the test looks for "netcoreapp,version=v8"
        /// inside ".netcoreapp,version=v8.0".
        /// </summary>
        private static bool HasNet5Target(Project project, int net5orLaterVersion)
        {
            // netcoreapp3.1          :   .NETCoreApp,Version=v3.1
            // net5.0*                :   .NETCoreApp,Version=v5.0
            // net*                   :   .NETCoreApp,Version=v*.0
            return project.Properties.Item("TargetFrameworkMoniker").Value.ToString().ToLower().
                    Contains("netcoreapp,version=v" + net5orLaterVersion.ToString());
        }
        /// <summary>
        /// Old-style projects (no TargetFrameworks, not CPS) get their moniker set through DTE and
        /// return. A single TargetFrameworks entry is replaced with net6.0 for .NET Core projects,
        /// or with the mapped moniker otherwise. Multiple entries are upgraded one by one and the
        /// method returns. A CPS project that reaches the end also gets TargetFramework written, so
        /// a single-entry TargetFrameworks project ends with both properties set.
        /// </summary>
        public static void SetTargetFramework(Project project, Version netFrameworkVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFramework));
            var targetFrameworksValue = GetTargetFrameworks(project);
            bool oldStyle = (targetFrameworksValue.Length == 0);
            bool newStyle = IsNewSdkStyle(project);
            if (oldStyle && !newStyle)
            {
                SetTargetFrameworkMoniker(project, netFrameworkVersion);
                return;
            }
            if (targetFrameworksValue.Any())
            {
                if (targetFrameworksValue.Length == 1)
                {
                    // new style csproj
                    string targetVersion;
                    if (IsNetcoreApp(project))
                    {
                        targetVersion = "net6.0";
                    }
                    else if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out targetVersion))
                    {
                        targetVersion = "net462";
                    }
                    UpdateTargetFramework(project, "TargetFrameworks", targetVersion);
                }
                else
                {
                    SetMultiTargetFrameworks(project, targetFrameworksValue);
                    return;
                }
            }
            // Reached by CPS projects with an empty or single-entry TargetFrameworks. The same
            // choice is written to the singular TargetFramework property.
            if (newStyle)
            {
                string singleVersion;
                if (IsNetcoreApp(project))
                {
                    singleVersion = "net6.0";
                }
                else if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out singleVersion))
                {
                    singleVersion = "net462";
                }
                UpdateTargetFramework(project, "TargetFramework", singleVersion);
            }

        }
        /// <summary>
        /// Writes the full framework name through DTE. Version 4.7.2 becomes
        /// ".NETFramework,Version=v4.7.2".
        /// </summary>
        private static void SetTargetFrameworkMoniker(Project project, Version netFrameworkVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFrameworkMoniker));
            project.Properties.Item("TargetFrameworkMoniker").Value =
                new FrameworkName(".NETFramework", netFrameworkVersion).FullName;
        }
        /// <summary>
        /// Rebuilds the ';'-joined list. Exact old Framework monikers become net462, entries
        /// starting with an old .NET Core moniker become net6.0, and others are kept, so
        /// net461;netcoreapp3.1;net48 becomes net462;net6.0;net48. The caller's array is
        /// overwritten in place, and the result is saved to TargetFrameworks through MSBuild.
        /// </summary>
        private static void SetMultiTargetFrameworks(Project project, string[] frameworks)
        {
            var frameworkString = new StringBuilder();
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetMultiTargetFrameworks));

            for (int i = 0; i < frameworks.Length; i++)
            {
                if (i != 0)
                {
                    frameworkString = frameworkString.Append(";");
                }
                if (oldFrameworks.Contains(frameworks[i]))
                {
                    frameworks[i] = "net462";
                }
                else if (oldNetcoreFrameworks.Any(x => frameworks[i].StartsWith(x)))
                {
                    frameworks[i] = "net6.0";
                }
                frameworkString = frameworkString.Append(frameworks[i]);
            }

            UpdateTargetFramework(project, "TargetFrameworks", frameworkString.ToString());
            return;
        }
        /// <summary>
        /// Check if we need to update target framework
        /// </summary>
        public static bool NeedUpdateTargetFramework(Project project, ProjectInfo projectInfo)
        {
            // The DTE TargetFramework value is converted to a number and looked up in the update
            // table. A non-numeric value makes Convert throw to the caller. A table hit needs an
            // update, unless the value is 460 on an SDK-style project; then only a net462 or
            // net461 entry in TargetFrameworks counts.
            var framework = Convert.ToUInt32(project.Properties.Item("TargetFramework").Value);
            uint version;
            if (targetFrameworkVersionsToUpdate.TryGetValue(framework, out version))
            {
                if (version == 460 && IsNewSdkStyle(project))
                {
                    foreach (var targetFramework in GetTargetFrameworks(project))
                    {
                        if (oldFrameworks[0].Equals(targetFramework.ToLower()) ||
                            oldFrameworks[1].Equals(targetFramework.ToLower()))
                            return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Outside the table, a .NET Core project that targets none of net5 through net10
                // needs an update, for example netcoreapp3.1. After that, the VS2022 table is
                // consulted only when the ProjectInfo flag is set.
                if (IsNetcoreApp(project) && !IsNet5App(project, 5) && !IsNet5App(project, 6) && !IsNet5App(project, 7)
                    && !IsNet5App(project, 8) && !IsNet5App(project, 9) && !IsNet5App(project, 10))
                {
                    return true;
                }
                if (projectInfo.HaveVS2022Packages && targetFrameworkVersionsToUpdateForVs2022.TryGetValue(framework, out version))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same table lookup as the overload above, without the VS2022 table. For 460 on an
        /// SDK-style project, every TargetFrameworks entry, or the single TargetFramework read from
        /// the XML, is tested against the whole oldFrameworks list. Outside the table, only
        /// TargetFrameworks entries are tested, so a project with an empty list returns false
        /// there.
        /// </summary>
        internal static bool NeedUpdateTargetFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(NeedUpdateTargetFramework));
            var framework = Convert.ToUInt32(project.Properties.Item("TargetFramework").Value);
            uint version;
            if (targetFrameworkVersionsToUpdate.TryGetValue(framework, out version))
            {
                if (version == 460 && IsNewSdkStyle(project))
                {
                    var multiFrameworks = GetTargetFrameworks(project);
                    if (multiFrameworks.Any())
                    {
                        foreach (var fr in multiFrameworks)
                        {
                            if (oldFrameworks.Any(v => v.Equals(fr.ToLower())))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // Read from the file because the DTE TargetFrameworks property is empty
                        // here. A project without the element gives empty text, which matches no
                        // old moniker.
                        var fr = GetSingleFramework(project);
                        if (oldFrameworks.Any(v => v.Equals(fr.ToLower())))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return true;
                }
            }
            else
            {
                /*
                 * Update The TargetFrameworks if the target framework
                 * is any oldNetCoreApp version 
                 * frameworks:
                 *  => netcoreapp1.0  
                 *  => netcoreapp1.1  
                 *  => netcoreapp2.0  
                 *  => netcoreapp2.1  
                 *  => netcoreapp2.2 
                 *  => netcoreapp3.0
                 *  => netcoreapp3.1
                 *  => net5.0
                 */
                var multiFrameworks = GetTargetFrameworks(project);
                for (int i = 0; i < multiFrameworks.Length; i++)
                {
                    // The check is entry.StartsWith(x), so a suffixed entry such as
                    // "net5.0-windows" also matches "net5.0".
                    if (oldNetcoreFrameworks.Any(x => multiFrameworks[i].StartsWith(x)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Loads the project file into a new MSBuild ProjectCollection, sets the property and saves
        /// straight to disk without going through DTE. Load errors, such as an invalid project
        /// file, propagate to the caller.
        /// </summary>
        internal static void UpdateTargetFramework(Project proj, string targetFrameworkProperty, string targetFrameworkValue)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateTargetFramework));
            var pc = new ProjectCollection();
            var prj = pc.LoadProject(proj.FullName);
            prj.SetProperty(targetFrameworkProperty, targetFrameworkValue);
            prj.Save();
        }

        /// <summary>
        /// Reads the project GUID from the root item of the project's hierarchy. Returns Guid.Empty
        /// when the hierarchy is not found or the property call fails. The finally block releases
        /// the COM reference, including on the success return.
        /// </summary>
        internal static Guid GetProjectGuid(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectGuid));
            IVsHierarchy hierarchy = null;
            Guid retval = Guid.Empty;
            try
            {
                hierarchy = GetIVsHierarchy(project);
                if (hierarchy != null)
                {
                    if (ErrorHandler.Succeeded(hierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out retval)))
                        return retval;
                }
            }
            finally
            {
                if (hierarchy != null)
                {
                    Marshal.ReleaseComObject(hierarchy);
                    hierarchy = null;
                }
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Resolves the hierarchy by unique name through the global IVsSolution service. A missing
        /// service or a failed lookup gives null.
        /// </summary>
        private static IVsHierarchy GetIVsHierarchy(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetIVsHierarchy));
            var solution = SPackage.GetGlobalService(typeof(IVsSolution)) as IVsSolution;
            IVsHierarchy hierarchy = null;
            if (solution?.GetProjectOfUniqueName(project.UniqueName, out hierarchy) == VSConstants.S_OK)
            {
                return hierarchy;
            }

            return null;
        }

        /// <summary>
        /// Parses the project file with DTD processing off and no resolver, then returns the text
        /// of the first TargetFramework element anywhere in the document, or empty. The XPath has
        /// no prefix, so it matches only elements in no namespace; the registered x prefix is not
        /// used by the query.
        /// </summary>
        internal static string GetSingleFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSingleFramework));
            var projectDoc = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(project.FileName, settings))
            {
                projectDoc.Load(reader);
            }

            var nsmgr = new XmlNamespaceManager(projectDoc.NameTable);
            nsmgr.AddNamespace("x", projectDoc.DocumentElement.NamespaceURI);
            var frameworkMoniker = projectDoc.SelectSingleNode("//TargetFramework", nsmgr);
            return frameworkMoniker == null ? String.Empty : frameworkMoniker.InnerText;
        }

        /// <summary>
        /// Uses the same parsing and lookup as GetSingleFramework. When the element exists, its
        /// text is replaced, the XML is saved over the file, and then the DTE project is saved.
        /// Without the element nothing is written.
        /// </summary>
        internal static void SetSingleFramework(Project project, string frameworkName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetSingleFramework));
            var projectDoc = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(project.FileName, settings))
            {
                projectDoc.Load(reader);
            }

            var nsmgr = new XmlNamespaceManager(projectDoc.NameTable);
            nsmgr.AddNamespace("x", projectDoc.DocumentElement.NamespaceURI);
            var frameworkMoniker = projectDoc.SelectSingleNode("//TargetFramework", nsmgr);
            if (frameworkMoniker == null) return;
            frameworkMoniker.InnerText = frameworkName;
            projectDoc.Save(project.FileName);
            project.Save();
        }
        /// <summary>
        /// Maps full framework names and -windows monikers to short monikers, for example
        /// ".NETFramework,Version=v4.7.2" to net472 and net5.0-windows to net6.0. Matching is exact
        /// and case-sensitive, and any other text, including an already short moniker, is returned
        /// unchanged.
        /// </summary>
        internal static string ConvertTargetFrameworkName(string tfm)
        {
            switch (tfm)
            {
                case ".NETCoreApp,Version=v3.1":
                case ".NETCoreApp,Version=v5.0":
                case ".NETCoreApp,Version=v6.0":
                case "net5.0-windows":
                case "net6.0-windows":
                    return "net6.0";
                case ".NETCoreApp,Version=v7.0":
                case "net7.0-windows":
                    return "net7.0";
                case ".NETCoreApp,Version=v8.0":
                case "net8.0-windows":
                    return "net8.0";
                case ".NETCoreApp,Version=v9.0":
                case "net9.0-windows":
                    return "net9.0";
                case ".NETFramework,Version=v4.6.2":
                    return "net462";
                case ".NETFramework,Version=v4.7.0":
                    return "net47";
                case ".NETFramework,Version=v4.7.1":
                    return "net471";
                case ".NETFramework,Version=v4.7.2":
                    return "net472";
                case ".NETFramework,Version=v4.8":
                    return "net48";
                case ".NETFramework,Version=v4.8.1":
                    return "net481";
                default:
                    return tfm;
            }
        }
    }
}

/*
 * Static helpers used on the Visual Studio UI thread to inspect a project loaded through EnvDTE
 * and retarget its frameworks, mostly during conversion. SetTargetFramework chooses between
 * writing the moniker property, the TargetFrameworks list or the single TargetFramework value. It
 * then writes the result through UpdateTargetFramework, which edits the project file with MSBuild
 * and reports the change to the ConversionContext. NeedUpdateTargetFramework uses the same
 * framework tables to decide whether such an update is needed. Other members read project state
 * (SDK style, language, GUID, package references) or drive the IDE by reopening projects, opening
 * an item or saving the solution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Xml;
using System.Xml.Linq;
using Microsoft;
using Microsoft.VisualStudio.OLE.Interop;
using System.Reflection;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;
using Constants = EnvDTE.Constants;


namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// Helper for working with EnvDTE.Project
    /// </summary>
    public static class ProjectHelper
    {
        /// <summary>
        /// Short .NET Framework monikers treated as outdated. Lookups against them are exact and
        /// case-sensitive, so callers lowercase their input where needed.
        /// </summary>
        internal static string[] oldFrameworks = { "net471", "net47", "net462", "net461", "net46", "net452", "net451", "net45", "net40", "net35", "net20" };
        /// <summary>
        /// Keys are compared with the numeric TargetFramework property read in
        /// NeedUpdateTargetFramework; any hit means an update is due. The mapped value is only
        /// inspected for 460, which gets a closer check on SDK-style projects.
        /// </summary>
        private static readonly Dictionary<uint,uint> targetFrameworkVersionsToUpdate = new Dictionary<uint, uint>
        {
            { 262407, 471 },
            { 262151, 470 },
            { 262662, 462 },
            { 262406, 461 },
            { 262150, 460 },
            { 262661, 452 },
            { 262405, 451 },
            { 262149, 450 },
            { 262144, 400 },
            { 196613, 350 },
            { 196608, 300 },
            { 131072, 200 }
        };
        /// <summary>
        /// Outdated .NET Core and .NET monikers. Callers test whether an entry starts with the
        /// project's value, so "net6.0" matches both "net6.0" and "net6.0-windows".
        /// </summary>
        private static string[] oldNetcoreFrameworks = { "netcoreapp1.0", "netcoreapp1.1", "netcoreapp2.0", "netcoreapp2.1", "netcoreapp2.2", "netcoreapp3.0", "netcoreapp3.1", "net5.0", "net6.0", "net6.0-windows", "net7.0", "net7.0-windows" };
        private const string LatestSupportedFramework = "net8.0";
        private const string LatestSupportednetFramework = "net472";

        /// <summary>
        /// Keyed by Version.ToString(), so only a three-part version hits: new Version(4,8,0) gives
        /// "4.8.0" and maps to net48, while new Version(4,8) gives "4.8", misses, and callers fall
        /// back to LatestSupportednetFramework.
        /// </summary>
        private static readonly Dictionary<string, string> versionMapper = new Dictionary<string, string>()
        {
            { "4.8.0", "net48" },
            { "4.8.1", "net481" },
        };

        /// <summary>
        /// Closes the project and reopens it.
        /// </summary>
        /// <param name="proj">A valid project</param>
        /// <returns>The given project if the project can't be reopened</returns>
        internal static Project CloseAndReopenProject(Project proj)
        {
            // DTE objects are only usable on the UI thread; this throws early if called elsewhere.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CloseAndReopenProject));
            try
            {
                // The solution and file path are captured before Remove, because the project
                // object is no longer usable once it has been removed.
                var sln = proj.DTE.Solution;
                var filename = proj.FullName;
                ((_Solution) proj.DTE.Solution).Remove(proj);
                // Returns the newly loaded project object, which callers must use in place of the
                // old one.
                return ((_Solution) sln).AddFromFile(filename);
            }
            catch (Exception)
            {
            }

            // Reached only when removal or re-adding threw; the original object is handed back
            // even if it was already removed from the solution.
            return proj;
        }

        internal static void OpenAnyProjectItem(IEnumerable<IProjectAdapter> projects)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(OpenAnyProjectItem));
            try
            {
                // Opens at most one file per project: the first physical file that is not already
                // open.
                foreach (var onProject in projects)
                {
                    foreach (var item in onProject.GetItems())
                    {
                        if (!item.IsOpen && item.Kind == Constants.vsProjectItemKindPhysicalFile)
                        {
                            // Assumes every adapter item is a DteProjectItemAdapter; any other
                            // type throws and ends the loop for all remaining projects.
                            var prjItem = (ProjectItem)((DteProjectItemAdapter)item).CurrentItem;
                            prjItem.Open(Constants.vsViewKindPrimary).Activate();
                            // Exits only the inner loop, so the next project is still searched.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Helper to support saving edited files
        /// </summary>
        /// <param name="cmdTarget">The command target that executes the save command</param>
        public static void SaveAllDocuments(IOleCommandTarget cmdTarget)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SaveAllDocuments));
            // A null target means there is nothing to send the command to, so saving is skipped
            // quietly.
            if (cmdTarget == null)
                return;

            var guidCmd = VSConstants.GUID_VSStandardCommandSet97;
            // Saving is done by executing the standard SaveSolution command rather than saving
            // each document separately.
            var nCmdID = (uint)VSConstants.VSStd97CmdID.SaveSolution;

            try
            {
                // A failing HRESULT is logged in hexadecimal; for example, -2147467259 is written
                // as 0x80004005.
                var hresult = cmdTarget.Exec(ref guidCmd, nCmdID, 0, IntPtr.Zero, IntPtr.Zero);
                if (hresult != VSConstants.S_OK)
                {
                    ActivityLog.LogWarning(nameof(ProjectHelper), $"Failed to save documents. HRESULT: 0x{hresult:X8}");
                }
            }
            catch(Exception ex)
            {
                ActivityLog.LogWarning(nameof(ProjectHelper), $"Exception while saving documents: {ex.Message}");
            }
        }

        /// <summary>
        /// Helper to support web site projects in Visual Studio
        /// </summary>
        /// <param name="project">A valid project</param>
        /// <returns>Returns the programming language of the project</returns>
        internal static string GetProjectLanguage(Project project)
        {
            // Projects of the kind GUID checked below may expose no code model, so a fixed
            // language GUID is returned for them instead of reading CodeModel.Language.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectLanguage));
            // Find the language of the project
            if (project.CodeModel == null &&
                project.Kind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase))
            {
                return "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
            }
            return project.CodeModel.Language;
        }

        /// <summary>
        /// Gets the web.config item of the project or adds a new one from the template
        /// </summary>
        /// <param name="project">valid project</param>
        /// <returns>null if the file can't be found or added</returns>
        internal static ProjectItem GetOrAddNewWebConfig(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetOrAddNewWebConfig));
            // If the lookup finds nothing, the file is created from the WebConfig template; a
            // failure to add is swallowed and the result stays null.
            var projectItemSafe = DteExtensions.GetProjectItemSafe(project.ProjectItems, "web.config");
            if (projectItemSafe == null)
            {
                try
                {
                    projectItemSafe = project.ProjectItems.AddFromTemplate("WebConfig.vstemplate", "web.config");
                }
                catch (Exception)
                {
                }
            }
            return projectItemSafe;
        }

        /// <summary>
        /// Safe way to get a property value
        /// </summary>
        /// <typeparam name="T">type of the value you are trying to get</typeparam>
        /// <param name="project">valid project</param>
        /// <param name="name">name of the property</param>
        /// <returns>value of the property</returns>
        private static T GetPropertyValue<T>(Project project, string name)
        {
            // Reads a DTE project property, returning default(T) when the project is null or the
            // read fails.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetPropertyValue));
            if (project == null)
                return default;

            try
            {
                // A plain cast, so the stored type must match T exactly; an int property requested
                // as string throws, is caught, and yields null.
                return (T)project.Properties.Item(name).Value;
            }
            catch
            {
                // ignored
            }

            return default;
        }

        private static bool IsCpsProject(this IVsHierarchy hierarchy)
        {
            Requires.NotNull(hierarchy, nameof(hierarchy));

            // Checks the hierarchy for the "CPS" capability.
            return hierarchy.IsCapabilityMatch("CPS");
        }

        public static bool IsNewSdkStyle(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNewSdkStyle));
            // Resolves the hierarchy through the solution service by unique name; an error code
            // other than 0 counts as not SDK style.
            var error = ((IVsSolution)Package.GetGlobalService(typeof(IVsSolution))).GetProjectOfUniqueName(project.UniqueName, out var hierarchy);
            return error == 0 && IsCpsProject(hierarchy);
        }

        public static bool IsNetcoreApp(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNetcoreApp));
            // Only SDK-style projects are considered; anything else returns false at once.
            if (!IsNewSdkStyle(project))
            {
                return false;
            }

            var frameworks = GetTargetFrameworks(project);
            // Multi-target projects are checked through their TargetFrameworks list; single-target
            // projects fall back to the moniker property.
            if (frameworks.Any(fr => fr.StartsWith("netcoreapp", StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            // The moniker is lowercased before matching, so ".NETCoreApp,Version=v8.0" also counts
            // as netcore here.
            return HasNetCoreAppTarget(project);
        }

        internal static bool UsesPackageReferences(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UsesPackageReferences));
            if (WebProjectHelper.IsWebSiteProject(project))
            {
                return false;
            }
            // Scans the raw project file text; "." does not cross line breaks, so
            // "PackageReference" and "Include" must be on the same line to match.
            var pcontent = File.ReadAllText(project.FileName);
            var pattern = @"PackageReference.*Include.*";
            return Regex.IsMatch(pcontent, pattern);
        }

        internal static string[] GetTargetFrameworks(Project project)
        {
            var valueOrNull = GetPropertyValue<string>(project, "TargetFrameworks");
            // Splits the semicolon list, e.g. "net48;net8.0" gives two entries; a missing or empty
            // property gives an empty array.
            return !string.IsNullOrEmpty(valueOrNull) ? valueOrNull.Split(';') : new string[] { };
        }

        private static bool HasNetCoreAppTarget(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasNetCoreAppTarget));
            var property = project.Properties.Item("TargetFrameworkMoniker");
            // Reads the property directly; a missing property or null value is not caught here.
            return property.Value.ToString().ToLower().Contains("netcoreapp");
        }

        /// <summary>
        /// Checks for a specific .NET 5+ major version, either as a TargetFrameworks prefix or
        /// through the moniker.
        /// </summary>
        internal static bool IsNet5App(Project project, int net5orLaterVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNet5App));
            var frameworks = GetTargetFrameworks(project);
            foreach (var framework in frameworks)
            {
                // The prefix test means 8 matches "net8.0" and "net8.0-windows".
                if (framework.StartsWith("net" + net5orLaterVersion, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return HasNet5Target(project, net5orLaterVersion);
        }

        private static bool HasNet5Target(Project project, int net5orLaterVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasNet5Target));
            var property = project.Properties.Item("TargetFrameworkMoniker");
            // For 8, looks for "netcoreapp,version=v8" inside the lowercased moniker
            // ".netcoreapp,version=v8.0".
            return property.Value.ToString().ToLower().Contains("netcoreapp,version=v" + net5orLaterVersion);
        }

        /// <summary>
        /// Picks the framework value and property to write based on how the project declares its
        /// targets; netFrameworkVersion only matters for .NET Framework targets.
        /// </summary>
        internal static void SetTargetFramework(Project project, Version netFrameworkVersion, ConversionContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFramework));
            var frameworks = GetTargetFrameworks(project);
            var targetFrameworksIsNotSet = frameworks.Length == 0;
            var isNewSdkProject = IsNewSdkStyle(project);
            // Old-style projects without TargetFrameworks get the full moniker property set
            // instead of a file edit.
            if (targetFrameworksIsNotSet && !isNewSdkProject)
            {
                SetTargetFrameworkMoniker(project, netFrameworkVersion);
                return;
            }

            if (frameworks.Any())
            {
                // A single TargetFrameworks entry is replaced with one framework. With no return
                // after it, SDK-style projects then continue to the TargetFramework step below as
                // well.
                if (frameworks.Length == 1)
                {
                    if (!IsNetcoreApp(project))
                    {
                        // Unmapped versions fall back to net472.
                        if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out string framework))
                            framework = LatestSupportednetFramework;
                        UpdateTargetFramework(project, "TargetFrameworks", framework, context);
                    }
                    else
                    {
                        UpdateTargetFramework(project, "TargetFrameworks", LatestSupportedFramework, context);
                    }
                }
                else
                {
                    // multi target
                    SetMultiTargetFrameworks(project, frameworks, context);
                    // Multi-target projects stop here; the single-target step below does not apply
                    // to them.
                    return;
                }
            }

            // regular SdkStyle
            if (isNewSdkProject)
            {
                // Keeps any platform suffix of the current value, e.g. "net6.0-windows" becomes
                // "net8.0-windows".
                var frSuffix = GetFrameworkSuffix(GetSingleFramework(project).ToLower());
                if (IsNetcoreApp(project))
                {
                    var fr = LatestSupportedFramework + frSuffix;
                    UpdateTargetFramework(project, "TargetFramework", fr, context);
                }
                else
                {
                    if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out string framework))
                        framework = LatestSupportednetFramework;
                    UpdateTargetFramework(project, "TargetFramework", framework, context);
                }
            }
        }

        private static void SetTargetFrameworkMoniker(Project project, Version netFrameworkVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFrameworkMoniker));
            // For Version 4.8 this sets ".NETFramework,Version=v4.8".
            project.Properties.Item("TargetFrameworkMoniker").Value = new FrameworkName(".NETFramework", netFrameworkVersion).FullName;
        }

        /// <summary>
        /// Rebuilds the semicolon list entry by entry, keeping order. The passed array is also
        /// changed in place.
        /// </summary>
        private static void SetMultiTargetFrameworks(Project project, string[] frameworks, ConversionContext context)
        {
            var ssb = new StringBuilder();
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetMultiTargetFrameworks));
            for (var i = 0; i < frameworks.Length; i++)
            {
                // A separator goes before every entry except the first.
                if (i != 0)
                    ssb = ssb.Append(";");

                // in case if some .netframework values (target old framework)
                if (oldFrameworks.Contains(frameworks[i]))
                {
                    // Any outdated .NET Framework entry becomes net472; e.g.
                    // "net461;net6.0-windows;netstandard2.0" becomes
                    // "net472;net8.0-windows;netstandard2.0".
                    frameworks[i] = LatestSupportednetFramework;
                    ssb = ssb.Append(frameworks[i]);
                    continue;
                }
                // however project can contain .netcore values so just update version to latest from supported
                if (oldNetcoreFrameworks.Any(x => x.StartsWith(frameworks[i])))
                {
                    // The outdated .NET Core or .NET entry keeps its suffix while its version
                    // moves to net8.0.
                    var frSuffix = GetFrameworkSuffix(frameworks[i]);
                    frameworks[i] = LatestSupportedFramework + frSuffix;
                    ssb = ssb.Append(frameworks[i]);
                    continue;
                }
                // Entries in neither table, such as net48, net8.0 or netstandard2.0, are copied
                // unchanged.
                ssb = ssb.Append(frameworks[i]);
            }
            UpdateTargetFramework(project, "TargetFrameworks", ssb.ToString(), context);
        }

        /// <summary>
        /// Returns the text after the last hyphen with the hyphen restored, e.g. "net6.0-windows"
        /// gives "-windows" and "net8.0" gives an empty string.
        /// </summary>
        private static string GetFrameworkSuffix(string framework)
        {
            var frameworks = framework.Split('-');
            return frameworks.Length > 1 ? $"-{frameworks.Last()}" : string.Empty;
        }

        internal static bool NeedUpdateTargetFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(NeedUpdateTargetFramework));
            // The DTE TargetFramework property is numeric and is matched against the table keys.
            var framework = Convert.ToUInt32(project.Properties.Item("TargetFramework").Value);
            if (targetFrameworkVersionsToUpdate.TryGetValue(framework, out var f1))
            {
                // On SDK-style projects the 460 key alone is not conclusive, so the declared
                // frameworks are compared with the outdated list.
                if (f1 == 460 && IsNewSdkStyle(project))
                {
                    var multiFrameworks = GetTargetFrameworks(project);
                    if (multiFrameworks.Any())
                    {
                        foreach (var fr in multiFrameworks)
                        {
                            // Entries are lowercased so "NET461" still matches.
                            if (oldFrameworks.Any(v => v.Equals(fr.ToLower())))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // With no TargetFrameworks list, the single TargetFramework or
                        // TargetFrameworkVersion value from the file is used.
                        var fr = GetSingleFramework(project);
                        if (oldFrameworks.Any(v => v.Equals(fr.ToLower())))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Any other table hit needs an update without further checks.
                    return true;
                }
            }
            else
            {
                // project targets .netCore, .net5.0, .net6.0...
                var multiFrameworks = GetTargetFrameworks(project);
                // Any TargetFrameworks entry that begins an outdated netcore moniker triggers an
                // update, e.g. "netcoreapp3.1".
                foreach (var multiFramework in multiFrameworks)
                {
                    if (oldNetcoreFrameworks.Any(x => x.StartsWith(multiFramework)))
                    {
                        return true;
                    }
                }
                // Runs even when TargetFrameworks had entries. An empty string from
                // GetSingleFramework is skipped, since it would match every entry through StartsWith.
                var fr = GetSingleFramework(project);
                if (!string.IsNullOrEmpty(fr) && oldNetcoreFrameworks.Any(x => x.StartsWith(fr)))
                {
                    return true;
                }
            }
            // Reached when nothing outdated was found, e.g. a project targeting only net8.0.
            return false;
        }

        /// <summary>
        /// Modify project *.csproj/*.vbproj file with new <targetFrameworkProperty>
        /// </summary>
        /// <param name="proj">Valid project</param>
        /// <param name="targetFrameworkProperty">"TargetFramework", "TargetFrameworks" or any other custom property</param>
        /// <param name="targetFrameworkValue">net461 set for example</param>
        internal static void UpdateTargetFramework(Project proj, string targetFrameworkProperty, string targetFrameworkValue, ConversionContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateTargetFramework));
            // Loads the project file into a fresh MSBuild collection, separate from the one used
            // by the IDE, and edits it there.
            var projCol = new ProjectCollection();
            var msbuildProj = projCol.LoadProject(proj.FullName);

            // SetProperty updates the property, or adds it when it is absent.
            msbuildProj.SetProperty(targetFrameworkProperty, targetFrameworkValue);
            // The change is written to disk before listeners hear about it.
            msbuildProj.Save();

            var eventArgs = new TargetFrameworkUpdatedEventArgs(proj.Name, targetFrameworkValue);
            // Reports the project name and the new value to the conversion context.
            context.UpdateFramework(eventArgs);
        }

        internal static Guid GetProjectGuid(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectGuid));
            IVsHierarchy hier = null;
            var projectGuid = Guid.Empty;
            try
            {
                hier = GetIVsHierarchy(project);
                if (hier != null)
                {
                    // Reads the project GUID from the hierarchy root item; a failing call falls
                    // through to Guid.Empty.
                    if (ErrorHandler.Succeeded(hier.GetGuidProperty(
                            (uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out projectGuid)))
                    {
                        return projectGuid;
                    }
                }
            }
            finally
            {
                // Drops the local reference on every path, including the early return. The
                // hierarchy is shared with the solution, so its wrapper is not released here.
                if (hier != null)
                {
                    hier = null;
                }
            }

            // Guid.Empty means the hierarchy could not be found or did not provide the GUID.
            return Guid.Empty;
        }

        private static IVsHierarchy GetIVsHierarchy(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetIVsHierarchy));
            // Returns null when the solution service is unavailable or the unique name lookup does
            // not return S_OK.
            var solution = Package.GetGlobalService(typeof(IVsSolution)) as IVsSolution;
            IVsHierarchy hierarchy = null;
            if (solution != null && solution.GetProjectOfUniqueName(project.UniqueName, out hierarchy) == VSConstants.S_OK)
            {
                return hierarchy;
            }

            return null;
        }

        /// <summary>
        /// Reads the project file directly instead of using DTE properties.
        /// </summary>
        internal static string GetSingleFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSingleFramework));
            XmlDocument doc = new XmlDocument();
            // DTDs are prohibited and no resolver is set, so loading never fetches external
            // resources.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var cs1 = XmlReader.Create(project.FileName, settings))
            {
                doc.Load(cs1);
            }

            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The prefix "x" is bound to the root element's namespace so the XPath queries can
            // address its elements.
            nsmgr.AddNamespace("x", doc.DocumentElement.NamespaceURI);

            // TargetFramework is preferred; old-style files usually have only
            // TargetFrameworkVersion, such as "v4.7.2", which is returned as written.
            var node = doc.SelectSingleNode("//x:TargetFramework", nsmgr);
            if (node != null)
                return node.InnerText;
            node = doc.SelectSingleNode("//x:TargetFrameworkVersion", nsmgr);
            if (node != null)
                return node.InnerText;
            // An empty string means neither element exists, e.g. a multi-target file with only
            // TargetFrameworks.
            return string.Empty;
        }

        internal static void SetSingleFramework(Project project, string frameworkName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetSingleFramework));
            var doc = new XmlDocument();
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var cs1 = XmlReader.Create(project.FileName, settings))
            {
                doc.Load(cs1);
            }

            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("x", doc.DocumentElement.NamespaceURI);

            // Only an existing TargetFramework element is rewritten; nothing is added when it is
            // absent.
            var node = doc.SelectSingleNode("//x:TargetFramework", nsmgr);
            if (node == null)
                return;
            node.InnerText = frameworkName;

            // The file is saved through XmlDocument before the DTE project is saved.
            doc.Save(project.FileName);
            project.Save("");
        }

        internal static string ConvertTargetFrameworkName(string tfm)
        {
            // Matching is exact and case-sensitive, so ".NETFramework,Version=v4.6.1" is not
            // listed and is returned as is.
            return tfm switch
            {
                // .netcoreapp
                ".NETCoreApp,Version=v3.1" or
                ".NETCoreApp,Version=v5.0" or
                ".NETCoreApp,Version=v6.0" or
                "net5.0-windows" or
                "net6.0-windows" => "net6.0",
                ".NETCoreApp,Version=v7.0" or
                "net7.0-windows" => "net7.0",
                ".NETCoreApp,Version=v8.0" or
                "net8.0-windows" => LatestSupportedFramework,
                ".NETCoreApp,Version=v9.0" or
                "net9.0-windows" => "net9.0",
                ".NETCoreApp,Version=v10.0" or
                "net10.0-windows" => "net10.0",

                // .net framework
                ".NETFramework,Version=v4.6.2" or
                ".NETFramework,Version=v4.7.0" or
                ".NETFramework,Version=v4.7.1" or
                ".NETFramework,Version=v4.7.2" => LatestSupportednetFramework,
                ".NETFramework,Version=v4.8" => "net48",
                ".NETFramework,Version=v4.8.1" => "net481",

                _ => tfm
            };
        }

        public static bool IsRelatedToActiveReports(string reference)
        {
            // Takes the executing assembly's full name up to its first dot, e.g. "A.B.C,
            // Version=..." gives "A". That segment becomes a prefix for two of the checks below.
            var dpiName = Assembly.GetExecutingAssembly().FullName.Split('.')[0];
            // Prefix checks, all case-insensitive; any single match is enough.
            return  reference.StartsWith("Gcef.Data", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith($"{dpiName}.Data", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith($"{dpiName}.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("GrapeCity.DataVisualization", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("GrapeCity.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("DS.Documents.", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("GcDocs.", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("ActiveReports", StringComparison.InvariantCultureIgnoreCase) ||
                    reference.StartsWith("CalroRenamics", StringComparison.InvariantCultureIgnoreCase);
        }

        public static IEnumerable<string> GetPackageReferences(string projectPath)
        {
            using (var projectCollection = new ProjectCollection())
            {
                var project = projectCollection.LoadProject(projectPath);

                // Returns the evaluated Include value of each PackageReference item, i.e. the
                // package ids.
                return project.Items
                    .Where(i => i.ItemType == "PackageReference")
                    .Select(i => i.EvaluatedInclude);
            }
        }

        public static IEnumerable<string> GetInstalledPackages(Project dteProject)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetInstalledPackages));
            var projectPath = dteProject.FullName;
            // The list is fully materialized here so Any below does not re-evaluate it.
            var references = GetPackageReferences(projectPath).ToList();

            // Without package references in the project file, fall back to packages.config.
            if (references.Any())
                return references;

            var projectDir = Path.GetDirectoryName(projectPath);
            var packagesFilePath = Path.Combine(projectDir!, "packages.config");
            if (File.Exists(packagesFilePath))
                return XDocument.Load(packagesFilePath).Descendants("package").Select(x => x.Attribute("id")?.Value);

            // Returns empty when there are no package references and no packages.config file.
            return Enumerable.Empty<string>();
        }
    }
}

/*
 * Static helpers that inspect and retarget Visual Studio projects through DTE, the solution's
 * IVsHierarchy, the raw project XML and MSBuild evaluation. Reads go through DTE properties
 * (TargetFrameworks, TargetFrameworkMoniker, the numeric TargetFramework) or through the project
 * file on disk. Writes either set the DTE moniker or load the file into a new MSBuild
 * ProjectCollection, change one property and save it. SetTargetFramework chooses the path and uses
 * the lookup tables below to map old targets to net472 or net6.0. Each MSBuild write reports the
 * new value to the ConvertationContext. Most members call ThreadHelper.ThrowIfNotOnUIThread, so
 * callers must be on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;
using EnvDTE80;
using Microsoft;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using Microsoft.Win32;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using System.Xml.Linq;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public static class ProjectHelper
    {
        #region Fields
        /// <summary>
        /// Legacy .NET Framework short names, which are rewritten to net472.
        /// SetMultiTargetFrameworks matches entries against this list exactly and case-sensitively,
        /// while NeedUpdateTargetFramework lowercases the project's entry first.
        /// </summary>
        internal static string[] oldFrameworks = new[]
        {
            "net471",
            "net47",
            "net462",
            "net461",
            "net46",
            "net452",
            "net451",
            "net45",
            "net40",
            "net35",
            "net20"
        };
        /// <summary>
        /// Older .NET Core and .NET 5 short names. Matching is by prefix in reverse: an entry
        /// counts when some name here starts with it. So "netcoreapp3.1" matches, and so does the
        /// shorter "netcoreapp3", while "net6.0" and "net5.0-windows" do not.
        /// </summary>
        private static string[] oldNetcoreFrameworks = new[]
        {
            "netcoreapp1.0",
            "netcoreapp1.1",
            "netcoreapp2.0",
            "netcoreapp2.1",
            "netcoreapp2.2",
            "netcoreapp3.0",
            "netcoreapp3.1",
            "net5.0"
        };
        /// <summary>
        /// NeedUpdateTargetFramework compares the project's numeric TargetFramework property with
        /// these keys. A project whose value is a key needs updating, except that the key mapped to
        /// 460 triggers a further check on SDK-style projects.
        /// </summary>
        private static readonly Dictionary<uint, uint> targetFrameworkVersionsToUpdate = new Dictionary<uint, uint>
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
            { 131072, 200 },
        };

        /// <summary>
        /// Keyed by Version.ToString(), so only a three-part version matches, e.g. new Version(4,
        /// 8, 1) gives "4.8.1" and then "net481". A two-part 4.8 gives "4.8", so SetTargetFramework
        /// falls back to net472.
        /// </summary>
        private static readonly Dictionary<string, string> versionMapper = new Dictionary<string, string>
        {
            { "4.8.0" , "net48" },
            { "4.8.1" , "net481" }
        };
        #endregion

        #region Member Methods
        /// <summary>
        /// Removes the project from the solution and adds it back from the same file path,
        /// returning the newly loaded Project. Any exception is swallowed and the argument is
        /// returned as given, so callers can't tell whether the reload happened.
        /// </summary>
        internal static Project CloseAndReopenProject(Project proj)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(CloseAndReopenProject));
            try
            {
                Solution s = proj.DTE.Solution;
                var fileName = proj.FullName;
                s.Remove(proj);
                proj = s.AddFromFile(fileName);
            }
            catch (Exception) { }
            return proj;
        }

        internal static void OpenAnyProjectItem(IEnumerable<Project> projects)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(OpenAnyProjectItem));
            try
            {
                // For each project, opens the first top-level physical file that isn't open in any
                // view and activates its code view. The break ends only the inner loop, so at most
                // one item per project is opened. An exception silently skips the remaining
                // projects.
                foreach (Project p in projects)
                {
                    var items = p.ProjectItems.GetEnumerator();
                    while (items.MoveNext())
                    {
                        ProjectItem item = (ProjectItem)items.Current;
                        if (!item.get_IsOpen(EnvDTE.Constants.vsViewKindAny) && item.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFile)
                        {
                            item.Open(EnvDTE.Constants.vsViewKindCode).Activate();
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        /// <remarks>
        /// For ASP.Net Website projects without a code model returns the VB code model language guid.
        /// </remarks>
        internal static string GetProjectLanguage(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectLanguage));
            // A Website project (the same kind GUID that WebProjectHelper.IsWebSiteProject checks)
            // may have no code model. Every other project takes the language GUID from its code
            // model.
            if (project.CodeModel == null
                && project.Kind.Equals(
                    "{E24C65DC-7377-472B-9ABA-BC803B73C61A}",
                    StringComparison.InvariantCultureIgnoreCase))
            {
                return "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}";
            }

            return project.CodeModel.Language;
        }

        internal static ProjectItem GetOrAddNewWebConfig(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetOrAddNewWebConfig));

            // Looks up an existing item named web.config first. Only when none is found does it
            // try the WebConfig template.
            ProjectItem webConfigItem = DTEHelper.GetProjectItem(project.ProjectItems, "web.config");

            // Template failures are swallowed, so the result is null when no item existed and none
            // could be added.
            if (webConfigItem == null)
            {
                try
                {
                    webConfigItem = project.ProjectItems.AddFromTemplate("WebConfig.vstemplate", "web.config");
                }
                catch (Exception)
                {
                }
            }

            return webConfigItem;
        }

        /// <summary>
        /// Returns the DTE property as a string. A null project yields an empty string, as does a
        /// lookup or string cast that throws, e.g. for a missing property or a non-string value.
        /// </summary>
        private static string GetPropertyValue(Project project, string name)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetPropertyValue));

            if (project == null)
            {
                return string.Empty;
            }

            try
            {
                return ((string)project.Properties.Item(name).Value);
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// True when the hierarchy reports the CPS capability, which IsNewSdkStyle treats as
        /// SDK-style. A null hierarchy throws from Requires.NotNull.
        /// </summary>
        private static bool IsCpsProject(this IVsHierarchy hierarchy)
        {
            Requires.NotNull(hierarchy, nameof(hierarchy));

            return hierarchy.IsCapabilityMatch("CPS");    
        }

        public static bool IsNewSdkStyle(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsNewSdkStyle));

            // The DTE project is mapped to its hierarchy by unique name. A project the solution
            // can't resolve counts as not SDK-style.
            if (((IVsSolution)Package.GetGlobalService(typeof(IVsSolution))).GetProjectOfUniqueName(project.UniqueName, out var hierarchy) == VSConstants.S_OK)
            {
                return hierarchy.IsCpsProject();
            }
            return false;
        }

        /// <summary>
        /// Listed TargetFrameworks are checked for a netcoreapp prefix first, so
        /// "net48;netcoreapp3.1" is true on its second entry. When no entry matches, e.g. "net6.0",
        /// the moniker is checked instead: ".NETCoreApp,Version=v6.0" lowered contains
        /// "netcoreapp", so that also counts.
        /// </summary>
        public static bool IsNetcoreApp(Project project)
        {
            string[] targetFrameworks = GetTargetFrameworks(project);
            foreach (string fr in targetFrameworks)
            {
                if (fr.StartsWith("netcoreapp", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return HasNetCoreAppTarget(project);
        }

        internal static bool UsesPackageReferences(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UsesPackageReferences));

            if (WebProjectHelper.IsWebSiteProject(project))
            {
                return false;
            }
            // Scans the raw file text. "." doesn't cross line breaks, so PackageReference and
            // Include must appear on the same line. Website projects return false before any file
            // is read.
            string filename = File.ReadAllText(project.FileName);
            string pattern = @"PackageReference.*Include.*";
            bool result = Regex.IsMatch(filename, pattern);
            return result;
        }

        /// <summary>
        /// Splits on ';', e.g. "net48;net6.0" gives ["net48", "net6.0"]. An absent or empty
        /// property yields an empty array, which callers use to tell multi-target projects from the
        /// rest.
        /// </summary>
        internal static string[] GetTargetFrameworks(Project project)
        {
            string targetFrameworks = GetPropertyValue(project, "TargetFrameworks");
            if (!string.IsNullOrEmpty(targetFrameworks))
            {
                return targetFrameworks.Split(';');
            }
            return new string[] { };
        }

        private static bool HasNetCoreAppTarget(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasNetCoreAppTarget));

            var targetFramework = project.Properties.Item("TargetFrameworkMoniker").Value;
            return targetFramework.ToString().ToLower().Contains("netcoreapp");
        }

        /// <summary>
        /// net5orLaterVersion is the major number. For 6, entries are tested for the prefix "net6"
        /// (so "net6.0-windows" counts), then the lowered moniker for "netcoreapp,version=v6",
        /// which ".NETCoreApp,Version=v6.0" contains.
        /// </summary>
        internal static bool IsNet5App(Project project, int net5orLaterVersion)
        {
            string[] targetFrameworks = GetTargetFrameworks(project);
            foreach (string fr in targetFrameworks)
            {
                if (fr.StartsWith("net" + net5orLaterVersion, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return HasNet5Target(project, net5orLaterVersion);
        }

        private static bool HasNet5Target(Project project, int net5orLaterVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(HasNet5Target));

            var targetFramework = project.Properties.Item("TargetFrameworkMoniker").Value;
            return targetFramework.ToString().ToLower().Contains("netcoreapp,version=v" + net5orLaterVersion);
        }

        /// <summary>
        /// Chooses how to retarget the project. A classic project without TargetFrameworks gets its
        /// moniker set through DTE. A single listed target is replaced as a whole, either by net6.0
        /// for .NET Core or by a mapped .NET Framework moniker. Multiple targets are mapped one by
        /// one. SDK-style projects also get TargetFramework set, chosen the same way.
        /// </summary>
        internal static void SetTargetFramework(Project project, Version netFrameworkVersion, ConvertationContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFramework));
            // No TargetFrameworks entries on a non-SDK project means a classic project, which is
            // retargeted through the DTE moniker alone.
            string[] multiTargetFrameworks = GetTargetFrameworks(project);
            bool isMultiFrameworkEmpty = multiTargetFrameworks.Length == 0;
            bool isNewSdk = IsNewSdkStyle(project);
            if (isMultiFrameworkEmpty && !isNewSdk)
            {
                SetTargetFrameworkMoniker(project, netFrameworkVersion);
                return;
            }
            // A single entry is overwritten and execution continues into the SDK block below, so
            // an SDK-style project gets both properties written. Multiple entries return early
            // after per-entry mapping.
            if (multiTargetFrameworks.Any())
            {
                if (multiTargetFrameworks.Length == 1)
                {
                    string targetValue;
                    // IsNetcoreApp looks at the whole project, not at netFrameworkVersion. For a
                    // Framework project, 4.8.1 gives net481 and any unmapped version gives net472.
                    if (IsNetcoreApp(project))
                    {
                        targetValue = "net6.0";
                    }
                    else if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out targetValue))
                    {
                        targetValue = "net472";
                    }
                    UpdateTargetFramework(project, "TargetFrameworks", targetValue, context);
                }
                else if (multiTargetFrameworks.Length > 1)
                {
                    SetMultiTargetFrameworks(project, multiTargetFrameworks, context);
                    return;
                }
            }
            if (isNewSdk)
            {
                string singleValue;
                if (IsNetcoreApp(project))
                {
                    singleValue = "net6.0";
                }
                else if (!versionMapper.TryGetValue(netFrameworkVersion.ToString(), out singleValue))
                {
                    singleValue = "net472";
                }
                UpdateTargetFramework(project, "TargetFramework", singleValue, context);
            }
        }

        private static void SetTargetFrameworkMoniker(Project project, Version netFrameworkVersion)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetTargetFrameworkMoniker));

            // Builds the full moniker, e.g. version 4.7.2 gives ".NETFramework,Version=v4.7.2",
            // and assigns it through DTE rather than by editing the file.
            project.Properties.Item("TargetFrameworkMoniker").Value = new FrameworkName(
                            ".NETFramework",
                            netFrameworkVersion)
                            .FullName;
        }
        /// <summary>
        /// Rewrites the caller's array in place and joins it with ';', e.g. ["net461",
        /// "netcoreapp3.1", "net48"] becomes "net472;net6.0;net48". Unmatched entries are kept as
        /// they are.
        /// </summary>
        private static void SetMultiTargetFrameworks(Project project, string[] frameworks, ConvertationContext context)
        {
            StringBuilder sb = new StringBuilder();
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetMultiTargetFrameworks));

            for (int i = 0; i < frameworks.Length; i++)
            {
                if(i != 0)
                {
                    sb = sb.Append(";");
                }
                if (oldFrameworks.Contains(frameworks[i]))
                {
                    frameworks[i] = "net472";
                }
                else if (oldNetcoreFrameworks.Any(x => x.StartsWith(frameworks[i])))
                {
                    frameworks[i] = "net6.0";
                }
                sb = sb.Append(frameworks[i]);
            }
            UpdateTargetFramework(project, "TargetFrameworks", sb.ToString(), context);
        }

        internal static bool NeedUpdateTargetFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(NeedUpdateTargetFramework));
            // Convert.ToUInt32 throws on a non-numeric string, while a null value becomes 0, which
            // is not a key.
            uint targetFrameworkVersion = Convert.ToUInt32(project.Properties.Item("TargetFramework").Value);
            // A value found in the table returns true at once, except the key mapped to 460 on an
            // SDK-style project. There, the listed frameworks decide, or the TargetFramework
            // element when none are listed, each lowercased and matched exactly against
            // oldFrameworks.
            if (targetFrameworkVersionsToUpdate.TryGetValue(targetFrameworkVersion, out uint _))
            {
                if (targetFrameworkVersionsToUpdate[targetFrameworkVersion] == 460 && IsNewSdkStyle(project))
                {
                    string[] multiFrameworks = GetTargetFrameworks(project);
                    if (multiFrameworks.Any())
                    {
                        foreach (string fr in multiFrameworks)
                        {
                            if (oldFrameworks.Any(v => v.Equals(fr.ToLower())))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        // An empty result from GetSingleFramework matches no old framework, so
                        // this branch then returns false.
                        string singleFramework = GetSingleFramework(project);

                        if (oldFrameworks.Any(v => v.Equals(singleFramework.ToLower())))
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
                // Values outside the table fall back to a prefix check of TargetFrameworks against
                // oldNetcoreFrameworks, e.g. "netcoreapp3.1;net6.0" returns true on its first
                // entry.
                string[] multiFrameworks = GetTargetFrameworks(project);
                for (int i = 0; i < multiFrameworks.Length; i++)
                {
                    if (oldNetcoreFrameworks.Any(x => x.StartsWith(multiFrameworks[i])))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal static void UpdateTargetFramework(Project proj, string targetFrameworkProperty, string targetFrameworkValue, ConvertationContext context)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateTargetFramework));
            // Loads the project file from disk into a new MSBuild collection rather than going
            // through DTE. It sets the property (creating it if absent) and saves the file. The
            // context hears of the new value only after the save returns.
            ProjectCollection pc = new ProjectCollection();
            Microsoft.Build.Evaluation.Project project = pc.LoadProject(proj.FullName);
            project.SetProperty(targetFrameworkProperty, targetFrameworkValue);
            project.Save();
            TargetFrameworkUpdatedEventArgs eventArgs = new TargetFrameworkUpdatedEventArgs(proj.Name, targetFrameworkValue);
            context.UpdateFramework(eventArgs);

        }
        #endregion


        #region GetProjectGuid

        internal static Guid GetProjectGuid(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectGuid));

            IVsHierarchy hierarchy = null;
            Guid projectGuid = Guid.Empty;
            // The hierarchy is released in finally, so the COM reference is dropped on the success
            // return too. Guid.Empty comes back when the project can't be resolved or the property
            // query fails.
            try
            {
                hierarchy = GetIVsHierarchy(project);
                if (hierarchy != null)
                {
                    if (ErrorHandler.Succeeded(hierarchy.GetGuidProperty(VSConstants.VSITEMID_ROOT,
                                                                         (int)__VSHPROPID.VSHPROPID_ProjectIDGuid,
                                                                         out projectGuid)))
                    {
                        return projectGuid;
                    }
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
        /// Resolves the project by UniqueName through the global IVsSolution service, or returns
        /// null when the service or project is missing. The caller owns the returned reference;
        /// GetProjectGuid releases it.
        /// </summary>
        private static IVsHierarchy GetIVsHierarchy(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException(nameof(project));
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetIVsHierarchy));

            if (Package.GetGlobalService(typeof(IVsSolution)) is IVsSolution solution)
            {
                if (solution.GetProjectOfUniqueName(project.UniqueName, out IVsHierarchy hierarchy) == VSConstants.S_OK)
                {
                    return hierarchy;
                }
            }
            return null;
        }

        #endregion GetProjectGuid

        internal static string GetSingleFramework(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetSingleFramework));

            // Parses the project file directly, with XmlResolver set to null so no DTD or external
            // entity is fetched. The "x" namespace is registered but the query has no prefix. It
            // therefore finds the first TargetFramework element in no namespace anywhere in the
            // file, or returns empty when none exists.
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(File.ReadAllText(project.FileName));
            XmlNamespaceManager xnm = new XmlNamespaceManager(xml.NameTable);
            xnm.AddNamespace("x", xml.DocumentElement.NamespaceURI);

            XmlNode targetFramework = xml.SelectSingleNode("//TargetFramework", xnm);
            if (targetFramework == null)
            {
                return string.Empty;
            }

            return targetFramework.InnerText;
        }

        internal static void SetSingleFramework(Project project, string frameworkName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(SetSingleFramework));

            // Uses the same lookup as GetSingleFramework, and a file without the element is left
            // unchanged. The file is written first, then DTE's Save is called on the project.
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.LoadXml(File.ReadAllText(project.FileName));
            XmlNamespaceManager xnm = new XmlNamespaceManager(xml.NameTable);
            xnm.AddNamespace("x", xml.DocumentElement.NamespaceURI);

            XmlNode targetFramework = xml.SelectSingleNode("//TargetFramework", xnm);

            if (targetFramework == null)
            {
                return;
            }

            targetFramework.InnerText = frameworkName;
            xml.Save(project.FileName);
            project.Save();
        }

        /// <summary>
        /// Maps full monikers and -windows short names to plain short names by exact,
        /// case-sensitive match, e.g. ".NETFramework,Version=v4.6.2" gives "net472" and
        /// "net5.0-windows" gives "net6.0". Anything unlisted, including "net6.0" itself, is
        /// returned unchanged.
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
                case ".NETFramework,Version=v4.7.0":
                case ".NETFramework,Version=v4.7.1":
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

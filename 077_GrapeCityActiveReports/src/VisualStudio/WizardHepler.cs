/*
 * Static helpers for adding a report item to a Visual Studio project. They serialize a report into
 * the generated file and remember its path, so the next IsNewReport call for that path returns
 * true once. They also add NuGet packages to the containing project, register the first data
 * source's provider, and choose a report file name not already used in a matching project. The
 * only shared state is _reportFileName, set by UpdateEmptyReport and cleared by the first matching
 * IsNewReport call. Several methods assert they run on the UI thread before touching DTE objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public static class WizardHepler
    {
        /// <summary>
        /// Holds one pending path at a time; each UpdateEmptyReport call replaces it, and an empty
        /// value means nothing is pending.
        /// </summary>
        private static string _reportFileName = string.Empty;
        internal static void UpdateReportFileName(string fileName)
        {
            _reportFileName = fileName;
        }

        /// <summary>
        /// Update Report empty
        /// </summary>
        public static void UpdateEmptyReport(EnvDTE.ProjectItem projectItem, object report)
        {
            // Only the item's first file name is used. If that file does not exist, nothing is
            // written and the pending path stays as it was.
            string filePath = projectItem.FileNames[0];
            if (!File.Exists(filePath))
            {
                return;
            }

            // File.Create truncates the existing file, so the template content is replaced by the
            // serialized report.
            using (var stream = File.Create(filePath))
            {
                var settings = new XmlWriterSettings()
                {
                    Encoding = System.Text.Encoding.UTF8,
                    CloseOutput = false, //prevent stream closing 
                };
                // Disposing the writer flushes it into the stream before the outer using closes
                // the file.
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    var pageReport = report as PageReport;
                    if (pageReport != null)
                    {
                        // Fixed-page layouts go through Downgrade before saving, so the saved file
                        // holds the result of that call.
                        if (pageReport.Report.IsFixedPageReport)
                        {
                            pageReport.Report.Downgrade();
                        }

                        pageReport.Save(writer);
                    }
                    else
                    {
                        // A report of neither type writes nothing and leaves the file empty, yet
                        // its path is still recorded below.
                        var sectionReport = report as SectionReport;
                        sectionReport?.SaveLayout(writer);
                    }
                }
            }

            UpdateReportFileName(filePath);
        }

        /// <summary>
        /// Gets a value indicating whether the specified  file name corresponds to a new report.
        /// </summary>
        /// <param name="fileName"> The name of the file to check.</param>
        /// <returns> <see langword="true"/> if the specified file name corresponds to a new report; otherwise, <see langword="false"/>.</returns>
        public static bool IsNewReport(string fileName)
        {
            // Blank names never match, and the comparison ignores case. A match consumes the
            // stored path, so a second call with the same name returns false.
            bool isNewReport = !string.IsNullOrWhiteSpace(fileName) &&
                string.Equals(fileName, _reportFileName, StringComparison.OrdinalIgnoreCase);
            if (isNewReport)
                _reportFileName = string.Empty;
            return isNewReport;
        }

        /// <summary>
        /// Update NuGet packages of the project containing the generated item
        /// </summary>
        public static void ProjectItemFinishedGenerating(EnvDTE.ProjectItem projectItem, IVsPackage packageSvc, IWizard nugetWizard, IDictionary<string, string> nugetPackages)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ProjectItemFinishedGenerating));
            var item = projectItem;

            // The package is wrapped as an OLE service provider to find the installer service. If
            // none is found, the package update is skipped, but the project is still saved.
            var provider = new ServiceProvider((Microsoft.VisualStudio.OLE.Interop.IServiceProvider)packageSvc);

            var _nugetService = provider.GetService(typeof(SNugetInstallerService)) as INugetInstallerService;

            if (!item.ContainingProject.Saved) //to avoid incorrect TargetFrameworkMoniker definition
            {
                item.ContainingProject.Save();
            }

            #region update nuget packages

            if (_nugetService != null)
            {
                // Blocks the UI thread until the async work completes, using the joinable task
                // factory so awaits that need the main thread can still run.
                ThreadHelper.JoinableTaskFactory.Run(async () =>
                {
                    // Projects not reported as new SDK style go through the template wizard, and a
                    // null wizard means nothing happens. The others receive the dictionary's
                    // packages directly, and the update result is discarded.
                    if (!await _nugetService.IsNewSdk(item.ContainingProject))
                    {
                        nugetWizard?.ProjectItemFinishedGenerating(item);
                    }
                    else
                    {
                        _ = await _nugetService.UpdatePackagesAsync(item.ContainingProject, nugetPackages);
                    }
                });
            }

            #endregion update nuget packages
        }

        /// <summary>
        /// Try To Register Provider
        /// </summary>
        public static void TryToRegisterProvider(object report, object packageSvc, EnvDTE.ProjectItem projectItem)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(TryToRegisterProvider));
            var pageReport = report as PageReport;

            if (pageReport != null)
            {
                // Only the first data source's provider is used; with no data sources, null is
                // passed on.
                var provider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
                var project = projectItem.ContainingProject;
                // A packageSvc that is not an IPackageService arrives as null.
                ProjectConfig.RegisterProvider(project, provider, packageSvc as IPackageService);
            }
        }

        /// <summary>
        /// Get Class Name
        /// </summary>
        public static string GetClassName(object report)
        {
            // Anything that is not a PageReport, null included, maps to the section report class
            // name.
            return report is PageReport ? "GrapeCity.ActiveReports.PageReport" : "GrapeCity.ActiveReports.SectionReport";
        }

        /// <summary>
        /// Checks whether the object is a report types value
        /// </summary>
        public static bool IsReportTypes(object report)
        {
            return report is GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes;
        }

        /// <summary>
        /// Try Reload
        /// </summary>
        public static void TryReload(IVsPackage package)
        {
            // Does nothing when the package does not implement IPackageService.
            if (package is IPackageService svc)
                svc.ReloadActiveDocument();
        }

        public static object CreateReportWizard(object packageService, System.Collections.Specialized.NameValueCollection settings = null)
        {
            // A packageService that doesn't implement IPackageService reaches the wizard service
            // as null.
            var service = new ReportWizardService(packageService as IPackageService);
            return service.CreateReportWizard(settings);
        }

        /// <summary>
        /// Renames the report object as a side effect before building the file name; a PageReport's
        /// prefix is read back from ReportName. Objects of any other type return an empty string.
        /// </summary>
        public static string GetUniqueName(object report, string reportName, object automationObject, Dictionary<string, string> replacements)
        {
            string uniqueName = string.Empty;

            if (report is PageReport pageReport)
            {
                pageReport.Report.Name = reportName;
                uniqueName = GetUniqueName(automationObject, replacements, pageReport.ReportName, ".rdlx");
            }
            else if (report is SectionReport sectionReport)
            {
                sectionReport.Name = reportName;
                uniqueName = GetUniqueName(automationObject, replacements, sectionReport.Name, ".rpx");
            }

            return uniqueName;
        }

        /// <summary>
        /// Returns prefix plus extension unchanged when there is no DTE or no namespace
        /// replacement. Otherwise, only solution projects whose name equals the namespace are
        /// searched.
        /// </summary>
        private static string GetUniqueName(object automationObject, Dictionary<string, string> replacements, string prefix, string extension)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetUniqueName));
            prefix = MakeValidName(prefix);
            string result = prefix + extension;
            var dte = automationObject as DTE;
            if (dte == null)
            {
                return result;
            }

            string nameSpace = null;
            if (!replacements.TryGetValue("$defaultnamespace$", out nameSpace))
            {
                if (!replacements.TryGetValue("$rootnamespace$", out var projectName))
                {
                    return result;
                }

                // Takes the first whitespace-separated token; for example, "My App" yields "My".
                nameSpace = projectName.Split()[0];
            }

            const string regexp = "\\d+$";
            // A trailing number seeds the counter. "Report3" strips to "Report" and starts at 3,
            // so if Report3.rdlx exists the loop rechecks Report3.rdlx and then tries
            // Report4.rdlx. Without a number, Report.rdlx is followed by Report1.rdlx, then
            // Report2.rdlx.
            var m = Regex.Match(prefix, regexp); //get pattern like ReportName0, ReportName1, ...
            prefix = Regex.Replace(prefix, regexp, "");
            // result carries over between matching projects, so a name picked for one project is
            // rechecked against the next.
            foreach (Project project in (Array)dte.ActiveSolutionProjects)
            {
                if (nameSpace == project.Name)
                {
                    int index = m.Success ? int.Parse(m.Value) : 1;
                    while (IsReportNameExist(project.ProjectItems, result))
                    {
                        result = string.Format("{0}{1}{2}", prefix, index, extension);
                        index++;
                    }
                }
            }

            return result;
        }

        private static bool IsReportNameExist(ProjectItems projectItems, string newReportName)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsReportNameExist));
            bool isExist = false;

            foreach (ProjectItem item in projectItems)
            {
                // Items of these two Kind GUIDs are searched recursively as containers of other
                // items.
                if (item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" || item.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
                {
                    // If no child matches, the container's own files are still checked below.
                    isExist = IsReportNameExist(item.ProjectItems, newReportName);
                    if (isExist)
                    {
                        return isExist;
                    }
                }

                for (short i = 0; i < item.FileCount; i++)
                {
                    // Compares bare file names case-sensitively, so an existing report1.rdlx does
                    // not block Report1.rdlx.
                    if (Path.GetFileName(item.FileNames[i]) == newReportName)
                    {
                        return true;
                    }
                }
            }

            return isExist;
        }

        internal static string MakeValidName(string name)
        {
            // Replaces each run of the listed characters with one underscore, then keeps only the
            // text after the last slash or backslash. For example, "a/b?c" becomes "b_c", and null
            // becomes an empty string.
            var result = Regex.Replace(name ?? string.Empty, @"[<>:|?*""]+", "_"); //NOTE: allow '/' and '\\'
            return result.Substring(result.LastIndexOfAny(new[] { '\\', '/' }) + 1);
        }
    }
}

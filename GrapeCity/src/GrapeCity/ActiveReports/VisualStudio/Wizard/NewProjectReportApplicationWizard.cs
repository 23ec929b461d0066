/*
 * Runs the report wizard when a project is created from a report application template and writes
 * the result into the report files the template generated. RunStarted loads the package, shows the
 * wizard with the template's project type and stores the result. ProjectFinishedGenerating walks
 * the project tree twice, updating each item that has a report file extension and registering the
 * data provider of a page report. The remaining IWizard members do nothing.
 */
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Win32;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using System.Windows.Forms;
using EnvDTE80;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.Helpers;
using GrapeCity.ActiveReports.PageReportModel;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal class NewProjectReportApplicationWizard : IWizard
    {

        /// <summary>
        /// Wizard result written into every generated report file; a PageReport also supplies the
        /// data provider to register.
        /// </summary>
        private object _result;
        /// <summary>
        /// Loaded package, passed as IPackageService when a provider is registered.
        /// </summary>
        private IVsPackage packageSvc;

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        // Called after the project has finished generating.
        public void ProjectFinishedGenerating(Project project)
        {
            // The first walk checks the files of the items in the project and its folders, and the
            // second checks the items nested under those items. An exception in either walk stops
            // the update and is swallowed without a message.
            try
            {
                RecursiveVisitNodesForOldSdk(project.ProjectItems);
                RecursiveVisitNodes(project.ProjectItems);
            }
            catch (Exception)
            {
                DTE _dte = project.DTE;
                bool suppressUi = false;
                try
                {
                    suppressUi = _dte != null ? _dte.SuppressUI : false;
                }
                catch { }

            }
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {

        }

        public void RunFinished()
        {
        }

        public void RunStarted(object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind,
            object[] customParams)
        {
            // Without the shell or the package, the method returns with no result and no
            // exception.
            var shell = ActiveReports.Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
            if (shell == null)
                return;

            IVsPackage packageInstance;

            Guid packageGuid = new Guid("DC692A1A-4B21-40BB-AFF2-1131730F0555");
            // Loads the same package by GUID as the item wizard.
            shell.LoadPackage(ref packageGuid, out packageInstance);

            packageSvc = packageInstance;
            if (packageInstance == null)
                return;

            ReportWizardService wizardService = new ReportWizardService(packageInstance as IPackageService);
            var nameValueCollection = new NameValueCollection();
            // The project type is passed only when the template defines it; otherwise the wizard
            // gets an empty collection.
            if (replacementsDictionary.Keys.Contains<string>("$projecttype$"))
            {
                nameValueCollection.Add("$projecttype$", replacementsDictionary["$projecttype$"]);
            }
            _result = wizardService.CreateReportWizard(nameValueCollection);
            // A null result means the user cancelled, and this exception makes Visual Studio
            // abandon the project.
            if (_result == null)
                throw new WizardCancelledException();

            // Always uses "Report" as the base name, where the item wizard uses $safeitemname$.
            var pageTitle = "Report";
            replacementsDictionary["$customreportname$"] = WizardHepler.GetUniqueName(_result, pageTitle, automationObject, replacementsDictionary);
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        private void RecursiveVisitNodes(ProjectItems projectItems)
        {
            foreach (ProjectItem projectItem in projectItems)
            {
                // Folders are only recursed into; their own files are not checked.
                if (projectItem.Kind == ProjectHelper.VSProjectItemKindPhysicalFolder || projectItem.Kind == ProjectHelper.VSProjectItemKindVirtualFolder)
                {
                    // It is a subdirectory. Recurse into it.
                    RecursiveVisitNodes(projectItem.ProjectItems);
                }
                else
                {
                    // Only the first file name of each nested item is checked.
                    foreach (ProjectItem item in projectItem.ProjectItems)
                    {
                        var extension = System.IO.Path.GetExtension(item.FileNames[0]);
                        if (extension == ReportExtensionConsts.RdlxReportExtension || extension == ReportExtensionConsts.RpxReportExtension)
                        {
                            // The provider is registered once for each matching report item, using
                            // the project that contains the parent item.
                            NewReportItem.UpdateEmptyReport(item, _result);

                            // Register provider
                            var pageReport = _result as PageReport;
                            if (pageReport != null)
                            {
                                var dataProvider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
                                ProjectConfig.RegisterProvider(projectItem.ContainingProject, dataProvider, packageSvc as IPackageService);
                            }
                        }
                    }
                }
            }
        }

        [SuppressMessage("CodeAnalysis", "S3776", Justification = "Who cares")]
        [SuppressMessage("CodeAnalysis", "S1481", Justification = "Whatever")]
        private void RecursiveVisitNodesForOldSdk(ProjectItems projectItems)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RecursiveVisitNodesForOldSdk");
            foreach (EnvDTE.ProjectItem projectItem in projectItems)
            {
                if (projectItem.Kind == ProjectHelper.VSProjectItemKindPhysicalFolder || projectItem.Kind == ProjectHelper.VSProjectItemKindVirtualFolder)
                {
                    RecursiveVisitNodesForOldSdk(projectItem.ProjectItems);
                }
                else
                {
                    // Each file of the item is checked, and every file with a report extension
                    // triggers an update of the whole item, so an item with two such files is
                    // updated twice.
                    for (short i = 0; i < projectItem.FileCount; i++)
                    {
                        var extension = System.IO.Path.GetExtension(projectItem.get_FileNames(i));
                        if (extension == ReportExtensionConsts.RdlxReportExtension || extension == ReportExtensionConsts.RpxReportExtension)
                        {
                            NewReportItem.UpdateEmptyReport(projectItem, _result);
                            // Register provider
                            var pageReport = _result as PageReport;
                            if (pageReport != null)
                            {
                                var dataProvider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
                                ProjectConfig.RegisterProvider(projectItem.ContainingProject, dataProvider, packageSvc as IPackageService);
                            }
                        }
                    }
                }
            }
        }
    }
}

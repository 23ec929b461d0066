/*
 * Runs the report wizard when a report item is added from a Visual Studio item template and fills
 * the generated file with its result. RunStarted loads the package, shows the wizard, stores the
 * result and, when the template carries NuGet data, prepares NuGet's own template wizard and a
 * package list. ProjectItemFinishedGenerating then updates the licx file, writes the report into
 * the new item, registers the data provider, saves the project and installs or updates packages.
 * BeforeOpeningFile records the item so that RunFinished can select it in Solution Explorer. The
 * fields carry state between these calls in that order.
 */
using Microsoft.VisualStudio.TemplateWizard;
using Microsoft.VisualStudio.Shell;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using Microsoft.VisualStudio.Shell.Interop;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using System.Linq;
using Microsoft.VisualStudio;
using System.Runtime.InteropServices;
using System.Reflection;
using GrapeCity.ActiveReports.Licensing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal class NewItemReportWizard : IWizard
    {
        /// <summary>
        /// Outcome of the report wizard. A PageReport, a ReportTypes value or another report object
        /// decides which licx class is used and whether the item is filled in.
        /// </summary>
        private object _result;
        /// <summary>
        /// Package loaded in RunStarted, later passed as IPackageService when the data provider is
        /// registered.
        /// </summary>
        private IVsPackage _packageSvc;
        /// <summary>
        /// Stays null until Visual Studio opens the generated file; RunFinished does nothing while
        /// it is null.
        /// </summary>
        private ProjectItem _lastProjectItem;
        /// <summary>
        /// Package id to version, read from the template's wizard data and applied directly to
        /// SDK-style projects.
        /// </summary>
        private Dictionary<string, string> _nugetPackages;
        private INugetInstallerService _nugetService;
        /// <summary>
        /// NuGet's template wizard, created by reflection; the calls for projects that are not
        /// SDK-style are forwarded to it.
        /// </summary>
        private IWizard _nugetWizard;

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
            _lastProjectItem = projectItem;
        }

        // Called after the project has finished generating.
        public void ProjectFinishedGenerating(Project project)
        {
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
            // The DTE calls below must run on the UI thread.
            ThreadHelper.ThrowIfNotOnUIThread("ProjectItemFinishedGenerating");

            // Any exception in this block is swallowed, so a failure part way through leaves the
            // item partly updated with no message.
            try
            {
                // Any result other than a PageReport, including a ReportTypes value, gets the
                // section report licx class.
                string pageReportClass = _result is PageReport ? "GrapeCity.ActiveReports.PageReport" : "GrapeCity.ActiveReports.SectionReport";
                UpdateLicx(projectItem, pageReportClass);

                // A ReportTypes result only updates the licx file and leaves the generated item as
                // the template produced it.
                if (_result is ReportTypes)
                {
                    return;
                }

                NewReportItem.UpdateEmptyReport(projectItem, _result);

                // Register provider
                var pageReport = _result as PageReport;
                if (pageReport != null)
                {
                    // Only the first data source's provider is registered; a report with no data
                    // sources passes null.
                    var dataProvider = pageReport.Report.DataSources.FirstOrDefault()?.ConnectionProperties.DataProvider;
                    ProjectConfig.RegisterProvider(projectItem.ContainingProject, dataProvider, _packageSvc as IPackageService);
                }

                if (!projectItem.ContainingProject.Saved)
                {
                    projectItem.ContainingProject.Save(string.Empty);
                }

                // if it occurs that package reference version for new sdk project and report file version is different, force restore packages.
                if (_nugetService != null)
                {
                    // Run blocks until the async NuGet work finishes.
                    ThreadHelper.JoinableTaskFactory.Run(async () =>
                    {
                        // Projects that are not SDK-style let NuGet's template wizard install
                        // packages; SDK-style projects get their package references updated to the
                        // versions from the wizard data.
                        if (!(await _nugetService.IsNewSdk(projectItem.ContainingProject)))
                        {
                            _nugetWizard?.ProjectItemFinishedGenerating(projectItem);
                        }
                        else
                        {
                            await _nugetService.UpdatePackagesAsync(projectItem.ContainingProject, _nugetPackages);
                        }
                    });
                }
            }
            catch
            {
            }
        }


        public void RunFinished()
        {
            // Without an opened item, nothing is selected and NuGet's RunFinished is skipped as
            // well.
            if (_lastProjectItem == null)
                return;

            ThreadHelper.ThrowIfNotOnUIThread("RunFinished");

            _nugetWizard?.RunFinished();

            // Each step of the Solution Explorer lookup can be null, and a missing step ends the
            // method silently.
            DTE2 serviceDTE = _lastProjectItem.DTE as DTE2;
            UIHierarchy solExplorer = serviceDTE?.ToolWindows?.SolutionExplorer;
            if (solExplorer == null)
                return;

            UIHierarchyItems hierarchyItems = solExplorer.UIHierarchyItems;
            if (hierarchyItems == null)
                return;

            ProjectHelper.SelectProjectItem(hierarchyItems, _lastProjectItem);
        }

        public void RunStarted(object automationObject,
            Dictionary<string, string> replacementsDictionary,
            WizardRunKind runKind,
            object[] customParams)
        {
            ThreadHelper.ThrowIfNotOnUIThread("RunStarted");

            try
            {
                // Without the shell the wizard returns with no result and no error.
                var shell = ActiveReports.Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
                if (shell == null)
                    return;

                IVsPackage packageInstance;

                // Loads the package by its GUID so its designer services are available to the
                // report wizard.
                Guid packageGuid = new Guid("DC692A1A-4B21-40BB-AFF2-1131730F0555");
                // service provider ready - initializing service
                shell.LoadPackage(ref packageGuid, out packageInstance);

                _packageSvc = packageInstance;
                // If the package cannot be loaded, the method returns with _result still null.
                if (packageInstance == null)
                    return;

                ReportWizardService wizardService = new ReportWizardService(packageInstance as IPackageService);
                _result = wizardService.CreateReportWizard(null);
                // A null result is treated as a user cancel; WizardCancelledException tells Visual
                // Studio to stop adding the item.
                if (_result == null)
                    throw new WizardCancelledException();

                // Initialize the nuget installer service.
                ServiceProvider serviceProvider = new ServiceProvider((global::Microsoft.VisualStudio.OLE.Interop.IServiceProvider)packageInstance);
                // May be null; then ProjectItemFinishedGenerating skips all package handling.
                _nugetService = serviceProvider.GetService(typeof(SNugetInstallerService)) as INugetInstallerService;
                // Only templates with non-empty $wizarddata$ get the NuGet wizard and a package
                // list.
                if (replacementsDictionary.Keys.Contains<string>("$wizarddata$"))
                {
                    string wizardData = replacementsDictionary["$wizarddata$"];
                    if (!string.IsNullOrEmpty(wizardData))
                    {
                        // Loading by full strong name throws if the assembly is missing; the
                        // general catch below reports that.
                        var nugetAssembly = Assembly.Load("NuGet.VisualStudio.Interop, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=b03f5f7f11d50a3a");

                        _nugetWizard = nugetAssembly.CreateInstance("NuGet.VisualStudio.TemplateWizard") as IWizard;
                        // Passes on the same RunStarted arguments so the NuGet wizard can do its
                        // own setup for this template.
                        _nugetWizard?.RunStarted(automationObject, replacementsDictionary, runKind, customParams);

                        _nugetPackages = GetNugetPackages(wizardData);
                    }
                }

                string pageTitle;
                // Falls back to "Report" when the template gives no safe item name.
                if (!replacementsDictionary.TryGetValue("$safeitemname$", out pageTitle))
                    pageTitle = "Report";
                replacementsDictionary["$customreportname$"] = WizardHepler.GetUniqueName(_result, pageTitle, automationObject, replacementsDictionary);
            }
            catch (WizardCancelledException exc)
            {
                // Cancellation leaves the wizard instead of reaching the message box below.
                throw exc;
            }
            catch (Exception exc)
            {
                // Other errors are shown unless the DTE reports SuppressUI. A failure to read
                // SuppressUI counts as false. The wizard then continues without a result.
                _DTE _dte = automationObject as _DTE;
                bool suppressUi = false;
                try
                {
                    suppressUi = _dte != null ? _dte.SuppressUI : false;
                }
                catch { }

                if (!suppressUi)
                {
                    MessageBox.Show(exc.Message + "\n" + exc.StackTrace, Application.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            return true;
        }

        protected void UpdateLicx(ProjectItem projectItem, string pageReportClass)
        {
            ThreadHelper.ThrowIfNotOnUIThread("UpdateLicx");
            // .NET Core projects skip the licx update entirely.
            if (ProjectHelper.IsNetcoreApp(projectItem.ContainingProject))
                return;
            var licxReports = new Dictionary<string, string>();
            // One licx entry maps the chosen report class to the full assembly name.
            licxReports.Add(pageReportClass, AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports"));
            LicxEditor.UpdateLicx(projectItem.ContainingProject.DTE, projectItem.ContainingProject, licxReports);
        }

        public object GetService(object serviceProviderObject, Type serviceType)
        {
            // Returns null when the object is not an IServiceProvider.
            var sp = serviceProviderObject as System.IServiceProvider;
            if (sp != null)
            {
                return sp.GetService(serviceType);
            }
            return null;
        }

        private Dictionary<string, string> GetNugetPackages(string data)
        {
            // Reads every "package" element below the root in the vstemplate namespace. For
            // example, <package id="A" version="1.0"/> yields the entry A to 1.0. A missing id or
            // version attribute throws, and a repeated id throws from Dictionary.Add.
            var doc = System.Xml.Linq.XDocument.Parse(data);

            var ns = (System.Xml.Linq.XNamespace)"http://schemas.microsoft.com/developer/vstemplate/2005";
            var packages = doc.Root.Descendants(ns + "package");

            var result = new Dictionary<string, string>();
            foreach (var package in packages)
            {
                result.Add(package.Attribute("id").Value, package.Attribute("version").Value);
            }
            return result;
        }
    }
}

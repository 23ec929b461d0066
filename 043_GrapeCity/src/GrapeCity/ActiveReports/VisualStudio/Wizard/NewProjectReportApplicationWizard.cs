/*
 * Drives the new-project template flow for a report application. RunStarted loads the report
 * provider package and runs the report wizard with the template's project type. When the wizard
 * returns a result, it sets $customreportname$ and the package map; while there is no result,
 * ShouldAddProjectItem throws WizardCancelledException. After the project is generated, two walks
 * over its items replace template report content with the result and register providers.
 * RunFinished defers the package update to the next idle pass of the UI message loop. State flows
 * between callbacks through the _result, packageSvc, _nugetPackages and _project fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;

using Application = System.Windows.Forms.Application;
using IOPath = System.IO.Path;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    /// <summary>
    /// Class handling the Visual Studio wizard callouts for report applications
    /// </summary>
    internal class NewProjectReportApplicationWizard : IWizard
    {
        /// <summary>
        /// Wizard result; null means setup ended early or the wizard returned nothing, and
        /// ShouldAddProjectItem then cancels the run.
        /// </summary>
        private object _result;
        private IVsPackage packageSvc;
        private Dictionary<string, string> _nugetPackages;
        /// <summary>
        /// Set by ProjectFinishedGenerating; RunFinished needs it together with the package map to
        /// schedule updates.
        /// </summary>
        private Project _project;

        public void BeforeOpeningFile(ProjectItem projectItem)
        {
        }

        public void ProjectFinishedGenerating(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ProjectFinishedGenerating));

            _project = project;

            try
            {
                // Both walks run. The first checks the files of each item itself, the second the
                // first file of each child item, so a report is found under either nesting. A
                // failure in either walk is logged and does not propagate.
                RecursiveVisitNodesForOldSdk(project.ProjectItems);
                RecursiveVisitNodes(project.ProjectItems);
            }
            catch (Exception ex)
            {
                ActivityLog.LogError(nameof(NewProjectReportApplicationWizard), ex.ToString());

                var dte = project.DTE as EnvDTE._DTE;
                bool isSilent = false;

                try
                {
                    isSilent = dte?.SuppressUI ?? false;
                }
                catch
                {
                }
            }
        }

        public void ProjectItemFinishedGenerating(ProjectItem projectItem)
        {
        }

        /// <summary>
        /// Called when the wizard has completed all tasks.
        /// </summary>
        public void RunFinished()
        {
            // Nothing to schedule without a generated project and a package map.
            if (_project != null && _nugetPackages != null)
            {
                var project = _project;
                var svc = packageSvc;
                var packages = _nugetPackages;
                // Declared before assignment so the lambda can refer to itself when unsubscribing.
                EventHandler idleHandler = null;

                idleHandler = (s, e) =>
                {
                    ThreadHelper.ThrowIfNotOnUIThread(nameof(RunFinished));
                    // Unsubscribing first makes the update run once, although Idle is raised
                    // repeatedly.
                    Application.Idle -= idleHandler;
                    WizardHelper.UpdatePackages(project, svc, packages);
                };

                // Deferred to Idle, so the update runs only after the current callbacks return and
                // the message loop becomes idle.
                Application.Idle += idleHandler;
            }
        }

        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RunStarted));

            // Returning here leaves _result null, so ShouldAddProjectItem cancels project
            // creation.
            if (!(Package.GetGlobalService(typeof(SVsShell)) is IVsShell shell))
            {
                return;
            }

            IVsPackage packageSvc = null;
            var reportProviderPackageGuid = new Guid("24BD2A7E-2F2D-428A-B515-57488CC2AB23");
            shell.LoadPackage(ref reportProviderPackageGuid, out packageSvc);
            this.packageSvc = packageSvc;

            if (packageSvc == null)
            {
                return;
            }

            NameValueCollection wizardData = new NameValueCollection();
            // Only $projecttype$ is forwarded to the wizard.
            if (replacementsDictionary.Keys.Contains("$projecttype$"))
            {
                wizardData.Add("$projecttype$", replacementsDictionary["$projecttype$"]);
            }

            _result = WizardHelper.CreateReportUsingWizard(
                packageSvc, wizardData, out var chosenSampleBaseName);
            if (_result != null)
            {
                // Falls back to "Report" when no sample name was recorded, e.g. a null or empty
                // chosenSampleBaseName gives base name "Report".
                string baseName = string.IsNullOrEmpty(chosenSampleBaseName) ? "Report" : chosenSampleBaseName;

                replacementsDictionary["$customreportname$"] = WizardHelper.GetUniqueName(
                    _result, baseName, automationObject, replacementsDictionary);

                // The package map is parsed only after the wizard returned a result.
                if (replacementsDictionary.Keys.Contains("$wizarddata$"))
                {
                    var wizardDataString = replacementsDictionary["$wizarddata$"];

                    if (!string.IsNullOrEmpty(wizardDataString))
                    {
                        _nugetPackages = WizardHelper.GetNugetPackages(wizardDataString);
                    }
                }
            }
        }

        public bool ShouldAddProjectItem(string filePath)
        {
            // Thrown for each item while there is no wizard result, cancelling the whole project
            // creation.
            if (_result == null)
            {
                throw new WizardCancelledException();
            }

            return true;
        }

        private void RecursiveVisitNodes(ProjectItems projectItems)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RecursiveVisitNodes));

            foreach (ProjectItem item in projectItems)
            {
                // Folder kinds are walked recursively. For any other item, its children are
                // scanned; content is replaced in the child, but the provider is registered on the
                // parent item.
                if (item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" ||
                    item.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
                {
                    // This ProjectItem represents a physical folder
                    RecursiveVisitNodes(item.ProjectItems);
                }
                else
                {
                    foreach (ProjectItem currItem in item.ProjectItems)
                    {
                        // Only each child's first file name is checked, and the comparison is
                        // case-sensitive, e.g. "Report1.rdlx" gives ".rdlx" and matches.
                        var fileExtension = IOPath.GetExtension(currItem.FileNames[0]);

                        if (fileExtension == ".rdlx" || fileExtension == ".rpx")
                        {
                            // first parameter is ProjectItem for the report page, replace template code
                            WizardHelper.UpdateEmptyReport(currItem, _result);
                            WizardHelper.TryToRegisterProvider(_result, packageSvc, item);
                        }
                    }
                }
            }
        }

        private void RecursiveVisitNodesForOldSdk(ProjectItems projectItems)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RecursiveVisitNodesForOldSdk));

            foreach (ProjectItem item in projectItems)
            {
                if (item.Kind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" ||
                    item.Kind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}")
                {
                    // This ProjectItem represents a physical folder
                    RecursiveVisitNodesForOldSdk(item.ProjectItems);
                }
                else
                {
                    for (short i = 0; i < item.FileCount; i++)
                    {
                        var fileExtension = IOPath.GetExtension(item.FileNames[i]);

                        // Each matching file triggers the update and registration on the same
                        // item, so an item with two report files is processed twice.
                        if (fileExtension == ".rdlx" || fileExtension == ".rpx")
                        {
                            // first parameter is ProjectItem for the report page, replace template code
                            WizardHelper.UpdateEmptyReport(item, _result);
                            WizardHelper.TryToRegisterProvider(_result, packageSvc, item);
                        }
                    }
                }
            }
        }
    }
}

/*
 * Drives Visual Studio's add-new-item template flow for a report item. RunStarted reads template
 * parameters and loads the report provider package. Unless the template carries the code-based
 * flag, it also runs the report wizard and writes the resulting report name back into the
 * replacements so the template expands with it. ProjectItemFinishedGenerating then uses the wizard
 * result kept in _result to patch the generated item, register a provider and queue DependentUpon
 * changes. RunFinished applies those queued changes, updates packages and selects the last item in
 * Solution Explorer. All state lives in fields set by earlier callbacks and read by later ones on
 * the UI thread.
 */
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;

using Application = System.Windows.Forms.Application;
using EnvDTEProject = EnvDTE.Project;
using EnvDTEProjectItem = EnvDTE.ProjectItem;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
    internal class NewItemReportWizard : IWizard
    {
        /// <summary>
        /// Object returned by the report wizard in RunStarted; it stays null when the code-based
        /// flag skips the wizard or setup ends early, and ProjectItemFinishedGenerating picks its
        /// branch on it.
        /// </summary>
        private object _result;
        /// <summary>
        /// Package loaded in RunStarted and passed to provider registration and package updates; it
        /// stays null when the shell service or the package is unavailable.
        /// </summary>
        private IVsPackage _packageSvc;
        /// <summary>
        /// Most recently generated or opened item; RunFinished does nothing while it is null and
        /// otherwise uses its project and DTE.
        /// </summary>
        private EnvDTE.ProjectItem _lastProjectItem;
        /// <summary>
        /// Package map parsed from $wizarddata$; it stays null when that parameter is absent or
        /// empty, and then RunFinished skips package updates.
        /// </summary>
        private Dictionary<string, string> _nugetPackages;
        /// <summary>
        /// Project-file and item path pairs handed to UpdateDependentUpon for each generated item,
        /// then applied in one batch in RunFinished.
        /// </summary>
        private readonly List<(string ProjectPath, string ItemPath)> _sdkDependentUponUpdates = new List<(string, string)>();
        private string _itemName;
        /// <summary>
        /// Set only by the presence of $codebasedSectionReportFlag$; it skips the report wizard and
        /// selects code-based provider registration.
        /// </summary>
        private bool _isCodeBasedReport;

        public void BeforeOpeningFile(EnvDTEProjectItem projectItem)
        {
            // Kept so RunFinished can reach this item's project and select it.
            _lastProjectItem = projectItem;
        }

        [SuppressMessage("Major Code Smell", "S4487:Unread \"private\" fields should be removed", Justification = "False positive")]
        public void ProjectFinishedGenerating(EnvDTEProject project)
        {
        }

        public void ProjectItemFinishedGenerating(EnvDTEProjectItem projectItem)
        {
            // For an item with a wizard result, this updates the licx, replaces the empty template
            // content and registers a provider; a code-based item only gets code-based
            // registration. Every path that doesn't return early then queues DependentUpon changes
            // and saves the project. Exceptions are written to the activity log instead of
            // propagating.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(ProjectItemFinishedGenerating));

            _lastProjectItem = projectItem;

            try
            {
                if (_result != null)
                {
                    // When the helper classifies the result as one of its report types, the item
                    // is left as generated: no licx, content, provider or DependentUpon changes
                    // and no save.
                    if (WizardHelper.IsReportTypes(_result))
                    {
                        return;
                    }

                    var pageReportClass = WizardHelper.GetClassName(_result);
                    // The class name taken from the result is written to the licx; UpdateLicx
                    // skips this for .NET Core SDK-style projects.
                    UpdateLicx(projectItem, pageReportClass);
                    WizardHelper.UpdateEmptyReport(projectItem, _result);
                    WizardHelper.TryToRegisterProvider(_result, _packageSvc, projectItem);
                }
                else if (_isCodeBasedReport)
                {
                    WizardHelper.TryToRegisterCodeBasedProvider(_packageSvc, projectItem);
                }

                // Reached for wizard items, code-based items and items without a result, using the
                // root name captured in RunStarted.
                WizardHelper.UpdateDependentUpon(projectItem, _itemName, _sdkDependentUponUpdates);
                WizardHelper.SaveProjectFile(projectItem.ContainingProject);
            }
            catch (Exception ex)
            {
                ActivityLog.LogError(nameof(NewItemReportWizard), ex.ToString());
            }
        }

        /// <summary>
        /// Called when the wizard has completed all tasks.
        /// </summary>
        public void RunFinished()
        {
            // Without any generated or opened item there is no project to update or item to
            // select; the UI-thread check only runs past this return.
            if (_lastProjectItem == null)
            {
                return;
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(RunFinished));

            // Queued DependentUpon changes are applied once for the whole run, against the last
            // item's project.
            if (_sdkDependentUponUpdates.Count > 0)
            {
                WizardHelper.ApplyDependentUponUpdates(_lastProjectItem.ContainingProject, _sdkDependentUponUpdates);
            }

            if (_nugetPackages != null)
            {
                // Fields are copied to locals so the async lambda captures these values rather
                // than reading the fields later.
                var project = _lastProjectItem.ContainingProject;
                var svc = _packageSvc;
                var packages = _nugetPackages;
                var lastItem = _lastProjectItem;

                // Run blocks the UI thread until the package update completes, while still letting
                // continuations that need the main thread proceed.
                ThreadHelper.JoinableTaskFactory.Run(async () =>
                 {
                     await WizardHelper.UpdatePackagesAsync(project, svc, packages);
                     // Selection in Solution Explorer needs the main thread, so control returns to
                     // it after the awaited update.
                     await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
                     // The DTE must be a DTE2 to reach tool windows; a null anywhere in the chain
                     // skips selection.
                     var hierarchyItems = (lastItem.DTE as EnvDTE80.DTE2)?.ToolWindows?.SolutionExplorer?.UIHierarchyItems;
                     if (hierarchyItems != null)
                     {
                         Helper.SelectProjectItem(hierarchyItems, lastItem);
                     }
                 });
            }
            else
            {
                // Same selection as above when no package update is needed.
                var hierarchyItems = (_lastProjectItem.DTE as EnvDTE80.DTE2)?.ToolWindows?.SolutionExplorer?.UIHierarchyItems;
                if (hierarchyItems != null)
                {
                    Helper.SelectProjectItem(hierarchyItems, _lastProjectItem);
                }
            }
        }

        /// <summary>
        /// Runs custom wizard logic at the beginning of a project item being generated.
        /// </summary>
        /// <param name="automationObject">The automation object, used to check whether the UI is suppressed.</param>
        /// <param name="replacementsDictionary">The template parameters to read and update.</param>
        /// <param name="runKind">Not used in ActiveReports code.</param>
        /// <param name="customParams">Not used in ActiveReports code.</param>
        public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(RunStarted));

            try
            {
                // Read with the indexer, so a template without $rootname$ throws here and ends up
                // in the general catch below.
                _itemName = replacementsDictionary["$rootname$"];
                if (replacementsDictionary.ContainsKey("$codebasedSectionReportFlag$"))
                {
                    _isCodeBasedReport = true;
                }

                if (!(Package.GetGlobalService(typeof(SVsShell)) is IVsShell shell))
                {
                    return;
                }

                IVsPackage packageSvc = null;

                // LoadPackage fills packageSvc; a null result ends setup with _result still null.
                var reportProviderPackageGuid = new Guid("24BD2A7E-2F2D-428A-B515-57488CC2AB23");
                shell.LoadPackage(ref reportProviderPackageGuid, out packageSvc);
                _packageSvc = packageSvc;
                if (packageSvc == null)
                {
                    return;
                }

                if (replacementsDictionary.Keys.Contains("$wizarddata$"))
                {
                    var wizardData = replacementsDictionary["$wizarddata$"];

                    if (!string.IsNullOrEmpty(wizardData))
                    {
                        // Parsed before the code-based check, so code-based items can also get
                        // package updates.
                        _nugetPackages = WizardHelper.GetNugetPackages(wizardData);
                    }
                }

                // Code-based items skip the wizard and get no $customreportname$ value.
                if (!_isCodeBasedReport)
                {
                    NameValueCollection wizardData = new NameValueCollection();
                    // Only the solution directory is forwarded to the wizard, and only when the
                    // template supplies it.
                    if (replacementsDictionary.TryGetValue("$solutiondirectory$", out var solutionDirectory))
                    {
                        wizardData.Add("$solutiondirectory$", solutionDirectory);
                    }

                    _result = WizardHelper.CreateReportUsingWizard(packageSvc, wizardData, out var chosenSampleBaseName);
                    if (_result == null)
                    {
                        // WizardCancelledException thrown - prevent file from being saved
                        throw new WizardCancelledException();
                    }

                    // candidateName stays null when $safeitemname$ is missing; the helper decides
                    // between it and the chosen sample name.
                    replacementsDictionary.TryGetValue("$safeitemname$", out var candidateName);

                    string reportName = WizardHelper.ResolveNewItemReportName(candidateName, chosenSampleBaseName);

                    // Stored as $customreportname$ so the template substitutes it into the
                    // generated files.
                    replacementsDictionary["$customreportname$"] = WizardHelper.GetUniqueName(
                        _result, reportName, automationObject, replacementsDictionary);
                }
            }
            catch (WizardCancelledException)
            {
                // Rethrown so the cancellation reaches the template engine instead of being shown
                // as an error.
                throw;
            }
            catch (Exception ex)
            {
                // Other failures are shown, not rethrown, so generation continues. The message box
                // is suppressed when the DTE reports SuppressUI, and a failure reading that flag
                // counts as not silent.
                EnvDTE._DTE dte = automationObject as EnvDTE._DTE;
                bool isSilent = false;

                try
                {
                    isSilent = dte?.SuppressUI ?? false;
                }
                catch
                {
                }

                if (!isSilent)
                {
                    MessageBox.Show(ex.Message + "\n" + ex.StackTrace, Application.ProductName, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Determines whether the project item should be added to the project by checking the filename.
        /// </summary>
        /// <param name="filePath">The file name of the project item to be added.</param>
        /// <returns>true if the project item should be added to the project; otherwise, false.</returns>
        public bool ShouldAddProjectItem(string filePath)
        {
            // Every file is added; cancellation is raised from RunStarted instead.
            return true;
        }

        protected void UpdateLicx(EnvDTE.ProjectItem projectItem, string pageReportClass)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateLicx));

            // SDK-style .NET Core projects get no licx update.
            if (ProjectHelper.IsNetcoreApp(projectItem.ContainingProject))
            {
                return;
            }

            // A single entry maps the report class to the full assembly name.
            var packages = new Dictionary<string, string> { { pageReportClass, AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports") } };
            LicxEditor.UpdateLicx(projectItem.ContainingProject.DTE, projectItem.ContainingProject, packages);
        }

        public object GetService(object serviceProviderObject, Type serviceType)
        {
            // Returns null when the object doesn't implement IServiceProvider.
            return (serviceProviderObject is IServiceProvider provider) ? provider.GetService(serviceType) : null;
        }
    }
}

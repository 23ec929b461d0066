/*
 * Runs as the wizard for a new report item template and carries state between the template
 * engine's callbacks through its fields. RunStarted loads a package by its GUID and reads the
 * template replacements. Unless the template sets the code-based flag, it also shows a
 * report-creation dialog, and the dialog's result decides the report name.
 * ProjectItemFinishedGenerating uses that result to add license entries, fill the generated report
 * and register a provider. It also queues dependent-upon updates and saves the project.
 * RunFinished applies the queued updates, installs any NuGet packages the template listed, and
 * selects the last generated item in Solution Explorer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Forms = System.Windows.Forms;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal class NewItemReportWizard :
		IWizard
	{
		/// <summary>
		/// Filled by WizardHelper.UpdateDependentUpon for each generated item, then applied in one
		/// pass in RunFinished once every item exists.
		/// </summary>
		private readonly List<(string, string)> _sdkDependentUponUpdates = new List<(string, string)>();

		/// <summary>
		/// Report object returned by the creation dialog; it stays null for code-based reports and
		/// when RunStarted stops before the dialog runs.
		/// </summary>
		private object _result;


		private IVsPackage _packageSvc;

		/// <summary>
		/// Latest item seen by BeforeOpeningFile or ProjectItemFinishedGenerating; RunFinished uses
		/// it to reach the project and does nothing while it is null.
		/// </summary>
		private ProjectItem _lastProjectItem;

		/// <summary>
		/// Stays null unless $wizarddata$ held a non-empty value and the package loaded.
		/// </summary>
		private Dictionary<string, string> _nugetPackages;

		private string _itemName;

		private bool _isCodeBasedReport;


		public void BeforeOpeningFile(ProjectItem projectItem)
		{
			_lastProjectItem = projectItem;
		}

		public void ProjectFinishedGenerating(EnvDTE.Project project)
		{
		}

		public void ProjectItemFinishedGenerating(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("ProjectItemFinishedGenerating");
			_lastProjectItem = projectItem;
			try
			{
				if (_result != null)
				{
					// A result that IsReportTypes accepts skips everything below, including the
					// dependent-upon queueing and the project save.
					if (WizardHelper.IsReportTypes(_result))
						return;

					string reportClass = WizardHelper.GetClassName(_result);
					UpdateLicx(projectItem, reportClass);
					WizardHelper.UpdateEmptyReport(projectItem, _result);
					WizardHelper.TryToRegisterProvider(_result, _packageSvc, projectItem);
				}
				else if (_isCodeBasedReport)
				{
					WizardHelper.TryToRegisterCodeBasedProvider(_packageSvc, projectItem);
				}

				WizardHelper.UpdateDependentUpon(projectItem, _itemName, _sdkDependentUponUpdates);
				// Saves only when the project has unsaved changes from the steps above.
				if (!projectItem.ContainingProject.Saved)
					projectItem.ContainingProject.Save(string.Empty);
			}
			catch { }
		}

		public void RunFinished()
		{
			if (_lastProjectItem == null)
				return;

			ThreadHelper.ThrowIfNotOnUIThread("RunFinished");

			if (_sdkDependentUponUpdates.Count > 0)
				WizardHelper.ApplyDependentUponUpdates(_lastProjectItem.ContainingProject, _sdkDependentUponUpdates);

			if (_nugetPackages != null)
			{
				// Copied into locals so the async lambda captures these values rather than reading
				// the fields later.
				var project = _lastProjectItem.ContainingProject;
				var svc = _packageSvc;
				var packages = _nugetPackages;
				var lastItem = _lastProjectItem;

				// Run blocks this UI-thread call until the package update finishes. The switch
				// back to the main thread is needed because the DTE and Solution Explorer objects
				// below must be used on the UI thread.
				ThreadHelper.JoinableTaskFactory.Run(async () =>
				{
					await WizardHelper.UpdatePackagesAsync(project, svc, packages);
					await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();

					var dte = lastItem.DTE as EnvDTE80.DTE2;
					var solutionExplorer = dte?.ToolWindows?.SolutionExplorer;
					if (solutionExplorer == null)
						return;

					var uiH = solutionExplorer.UIHierarchyItems;
					if (uiH == null)
						return;

					Helper.SelectProjectItem(uiH, lastItem);
				});
			}
			else
			{
				var dte = _lastProjectItem.DTE as EnvDTE80.DTE2;
				var solutionExplorer = dte?.ToolWindows?.SolutionExplorer;
				if (solutionExplorer == null)
					return;

				var uiH = solutionExplorer.UIHierarchyItems;
				if (uiH == null)
					return;

				Helper.SelectProjectItem(uiH, _lastProjectItem);
			}
		}

		public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
			ThreadHelper.ThrowIfNotOnUIThread("RunStarted");
			try
			{
				// A missing $rootname$ throws here; the general catch below reports it as a
				// message box.
				_itemName = replacementsDictionary["$rootname$"];
				// Only the key's presence matters; its value is never read.
				if (replacementsDictionary.ContainsKey("$codebasedSectionReportFlag$"))
					_isCodeBasedReport = true;

				var shell = Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
				if (shell == null)
					return;

				IVsPackage pkg = null;
				var pkgGuid = new Guid("24BD2A7E-2F2D-428A-B515-57488CC2AB23");
				shell.LoadPackage(ref pkgGuid, out pkg);
				_packageSvc = pkg;

				// Without the package, no dialog runs and _result stays null, so
				// ProjectItemFinishedGenerating takes the code-based branch only if the flag was
				// set.
				if (pkg == null)
					return;

				if (replacementsDictionary.Keys.Contains("$wizarddata$"))
				{
					string projectPackages = replacementsDictionary["$wizarddata$"];
					if (!string.IsNullOrEmpty(projectPackages))
						_nugetPackages = WizardHelper.GetNugetPackages(projectPackages);
				}

				if (!_isCodeBasedReport)
				{
					var collection = new NameValueCollection();
					if (replacementsDictionary.TryGetValue("$solutiondirectory$", out var solutionDir))
						collection.Add("$solutiondirectory$", solutionDir);
					_result = WizardHelper.CreateReportUsingWizard(pkg, collection);
					// A null result means the dialog was cancelled. WizardCancelledException tells
					// the template engine to abort, which is why the first catch rethrows it
					// instead of showing it.
					if (_result == null)
						throw new WizardCancelledException();

					string reportName;
					if (!replacementsDictionary.TryGetValue("$safeitemname$", out reportName))
						reportName = "Report";
					// The unique name is stored under $customreportname$ for the template to
					// substitute.
					replacementsDictionary["$customreportname$"] = WizardHelper.GetUniqueName(_result, reportName, automationObject, replacementsDictionary);
				}
			}
#pragma warning disable CA1031 // Do not catch general exception types
			catch (WizardCancelledException){ throw; }
			catch (Exception ex)
			{
				// Errors are shown unless the DTE reports SuppressUI. Reading that property can
				// itself throw, so it is wrapped separately and treated as false.
				var dte = automationObject as _DTE;
				bool suppressUI = false;
				try
				{
					suppressUI = dte?.SuppressUI == true;
				}
				catch
				{
					// Ignore
				}

				if (!suppressUI)
					Forms.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, Forms.Application.ProductName, Forms.MessageBoxButtons.OK, Forms.MessageBoxIcon.Error);
			}
#pragma warning restore CA1031 // Do not catch general exception types
		}

		public bool ShouldAddProjectItem(string filePath)
		{
			return true;
		}

		protected void UpdateLicx(ProjectItem projectItem, string pageReportClass)
		{
			ThreadHelper.ThrowIfNotOnUIThread("UpdateLicx");
			// .NET Core SDK-style projects get no licx entry.
			if (ProjectHelper.IsNetcoreApp(projectItem.ContainingProject))
				return;
			// Maps the report class name to the full assembly name, the form of a licx entry.
			var reportClassesToLicxEntries = new Dictionary<string, string>
				{{pageReportClass, global::AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports")}};

			LicxEditor.UpdateLicx(projectItem.ContainingProject.DTE as _DTE, projectItem.ContainingProject, reportClassesToLicxEntries);
		}

		public object GetService(object serviceProviderObject, Type serviceType)
		{
			// Returns null when the given object is not an IServiceProvider.
			var serviceProvider = serviceProviderObject as IServiceProvider;
			if (serviceProvider != null)
				return serviceProvider.GetService(serviceType);

			return null;
		}
	}
}

/*
 * Drives the Visual Studio template wizard that adds one report item to an existing project.
 * RunStarted loads a package by a fixed GUID through the shell service and asks
 * WizardHepler.CreateReportWizard for a result object; a null result cancels the template. If the
 * template carries $wizarddata$, RunStarted also starts the NuGet template wizard and reads its
 * package list. RunStarted then writes $customreportname$. The fields carry state between hooks,
 * so RunStarted must run before ProjectItemFinishedGenerating, which updates the generated item.
 * RunFinished selects the item that BeforeOpeningFile recorded.
 */
using EnvDTE;
using EnvDTE80;
using GrapeCity.ActiveReports.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Application = System.Windows.Forms.Application;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal class NewItemReportWizard : IWizard
	{
		/// <summary>
		/// Set in RunStarted; stays null when the shell or package is unavailable, and later hooks
		/// then pass null onward.
		/// </summary>
		private object _result;
		private IVsPackage _packageSvc;
		/// <summary>
		/// Recorded by BeforeOpeningFile; RunFinished does nothing while it is still null.
		/// </summary>
		private ProjectItem _lastProjectItem;
		/// <summary>
		/// Both NuGet fields stay null unless $wizarddata$ is present and non-empty, and are passed
		/// to WizardHepler as they are.
		/// </summary>
		private Dictionary<string, string> _nugetPackages;
		private IWizard _nugetWizard;

		#region IWizard

		public void BeforeOpeningFile(ProjectItem projectItem)
		{
			_lastProjectItem = projectItem;
		}

		public void ProjectFinishedGenerating(Project project)
		{
		}

		public void ProjectItemFinishedGenerating(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(ProjectItemFinishedGenerating));
			// Every exception here is swallowed, so a failed update leaves the generated item in
			// place without any message.
			try
			{
				var reportClassName = WizardHepler.GetClassName(_result);

				// The licx update runs before the report-type check, so it happens for every item,
				// including those that return early.
				UpdateLicx(projectItem, reportClassName);

				if (WizardHepler.IsReportTypes(_result))
					return;

				WizardHepler.UpdateEmptyReport(projectItem, _result);
				WizardHepler.TryToRegisterProvider(_result, _packageSvc, projectItem);

				WizardHepler.ProjectItemFinishedGenerating(projectItem, _packageSvc, _nugetWizard, _nugetPackages);
			}
			catch
			{
			}
		}

		public void RunFinished()
		{
			if (_lastProjectItem == null)
				return;

			ThreadHelper.ThrowIfNotOnUIThread(nameof(RunFinished));
			// Lets the NuGet wizard started in RunStarted finish its own run before the selection
			// changes.
			_nugetWizard?.RunFinished();

			// Any link in this chain may be null; the method then returns without selecting
			// anything.
			var solutionExplorer = (_lastProjectItem.DTE as DTE2)?.ToolWindows?.SolutionExplorer;
			if (solutionExplorer == null) return;
			var uiHierarchyItems = solutionExplorer.UIHierarchyItems;
			if (uiHierarchyItems == null) return;

			Helper.SelectProjectItem(uiHierarchyItems, _lastProjectItem);
		}

		public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(RunStarted));
			try
			{
				var shell = Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
				if (shell == null) return;

				IVsPackage package = null;
				var guid = new Guid("14CC6FF8-C1FF-4EFD-9AC5-496EAD51828A");
				shell.LoadPackage(ref guid, out package);
				_packageSvc = package;
				if (package == null) return;

				_result = WizardHepler.CreateReportWizard(package, null);

				// WizardCancelledException makes the template engine abort the item. It is
				// rethrown below rather than shown as an error.
				if (_result == null)
					throw new WizardCancelledException();

				if (replacementsDictionary.Keys.Contains("$wizarddata$"))
				{
					var wizarddata = replacementsDictionary["$wizarddata$"];
					if (!string.IsNullOrEmpty(wizarddata))
					{
						// The interop assembly is loaded by strong name and the wizard is created
						// by type name. If the cast fails, _nugetWizard is null but the package
						// list is still parsed.
						var asm = Assembly.Load("NuGet.VisualStudio.Interop, Version=1.0.0.0, Culture=Neutral, PublicKeyToken=b03f5f7f11d50a3a");
						_nugetWizard = asm.CreateInstance("NuGet.VisualStudio.TemplateWizard") as IWizard;
						_nugetWizard?.RunStarted(automationObject, replacementsDictionary, runKind, customParams);

						_nugetPackages = GetNugetPackages(wizarddata);
					}
				}

				if (!replacementsDictionary.TryGetValue("$safeitemname$", out var reportName))
					reportName = "Report";

				replacementsDictionary["$customreportname$"] = WizardHepler.GetUniqueName(_result, reportName, automationObject, replacementsDictionary);
			}
			catch (WizardCancelledException)
			{
				throw;
			}
			catch (Exception ex)
			{
				var dte2 = automationObject as _DTE;
				bool suppress = false;
				try
				{
					// Reading SuppressUI is guarded on its own, and a failure counts as not
					// suppressed, so the error box is still shown.
					suppress = dte2?.SuppressUI ?? false;
				}
				catch { }

				if (!suppress)
				{
					// After the message the error is swallowed, and the template goes on with
					// whatever state was set before the exception.
					System.Windows.Forms.MessageBox.Show(ex.Message + "\n" + ex.StackTrace, Application.ProductName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
				}
			}
		}

		public bool ShouldAddProjectItem(string filePath)
		{
			return true;
		}

		protected void UpdateLicx(ProjectItem projectItem, string pageReportClass)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof(UpdateLicx));
			// .NET Core projects skip the licx update entirely.
			if (ProjectHelper.IsNetcoreApp(projectItem.ContainingProject))
			{
				return;
			}
			var licxList = new Dictionary<string, string> { { pageReportClass, global::AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports") } };
			LicxEditor.UpdateLicx(projectItem.ContainingProject.DTE as _DTE, projectItem.ContainingProject, licxList);
		}

		public object GetService(object serviceProviderObject, Type serviceType)
		{
			// Returns null when the object is not an IServiceProvider.
			return (serviceProviderObject as IServiceProvider)?.GetService(serviceType);
		}

		#endregion IWizard

		/// <summary>
		/// Maps each vstemplate-namespace package element's id to its version; for example,
		/// &lt;package id="A" version="1.0"/&gt; yields {"A": "1.0"}. A duplicate id or a missing
		/// attribute throws, and RunStarted's general catch reports it.
		/// </summary>
		private Dictionary<string, string> GetNugetPackages(string data)
		{
			var xdoc = XDocument.Parse(data);
			XNamespace ns = "http://schemas.microsoft.com/developer/vstemplate/2005";
			var packageElements = xdoc.Root.Descendants(ns + "package");
			var nugetPackages = new Dictionary<string, string>();
			foreach (var xElement in packageElements)
			{
				nugetPackages.Add(xElement.Attribute("id").Value, xElement.Attribute("version").Value);
			}

			return nugetPackages;
		}
	}
}

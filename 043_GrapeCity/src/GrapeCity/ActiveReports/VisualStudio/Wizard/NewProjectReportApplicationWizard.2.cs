/*
 * Runs as the wizard for a new report application project, and cancels the whole project when no
 * report is produced. RunStarted loads the package, passes $projecttype$ to the report-creation
 * dialog and keeps its result. If there is no result, ShouldAddProjectItem throws
 * WizardCancelledException at the first file. After generation, the project tree is walked twice
 * to fill .rdlx and .rpx files from the result and register providers. RunFinished then defers the
 * NuGet package install to the next Windows Forms idle event.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using Forms = System.Windows.Forms;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal class NewProjectReportApplicationWizard :
		IWizard
	{
		private object _result;

		private IVsPackage packageSvc;

		private Dictionary<string, string> _nugetPackages;

		private EnvDTE.Project _project;


		public void BeforeOpeningFile(ProjectItem projectItem)
		{
		}

		public void ProjectFinishedGenerating(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("ProjectFinishedGenerating");
			try
			{
				// Both walks run: the first checks each item's own files, and the second checks
				// files nested under an item.
				RecursiveVisitNodesForOldSdk(project.ProjectItems);
				RecursiveVisitNodes(project.ProjectItems);
				// Set only when both walks succeed, so an exception here also stops RunFinished
				// from installing packages.
				_project = project;
			}
			catch (Exception ex)
			{
				var dte = project.DTE as _DTE;
				try
				{
					var suppressUI = dte?.SuppressUI;
					if (suppressUI != true)
						Forms.MessageBox.Show(ex.Message);
				}
				catch
				{
					// Ignore
				}
			}
		}

		public void ProjectItemFinishedGenerating(ProjectItem projectItem)
		{
		}

		public void RunFinished()
		{
			if (_project != null && _nugetPackages != null)
			{
				var project = _project;
				var svc = packageSvc;
				var packages = _nugetPackages;

				// Declared before it is assigned so the lambda can unsubscribe itself. This makes
				// the install run once, on the first idle event after the wizard returns.
				EventHandler idleHandler = null;
				idleHandler = (s, e) =>
				{
					ThreadHelper.ThrowIfNotOnUIThread("RunFinished");
					Forms.Application.Idle -= idleHandler;
					WizardHelper.UpdatePackages(project, svc, packages);
				};
				Forms.Application.Idle += idleHandler;
			}
		}

		public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
			ThreadHelper.ThrowIfNotOnUIThread("RunStarted");
			var shell = Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
			if (shell == null)
				return;

			IVsPackage pkg = null;
			var pkgGuid = new Guid("24BD2A7E-2F2D-428A-B515-57488CC2AB23");
			shell.LoadPackage(ref pkgGuid, out pkg);
			packageSvc = pkg;

			if (pkg == null)
				return;

			var collection = new NameValueCollection();
			if (replacementsDictionary.Keys.Contains("$projecttype$"))
			{
				collection.Add("$projecttype$", replacementsDictionary["$projecttype$"]);
			}
			_result = WizardHelper.CreateReportUsingWizard(pkg, collection);
			// When shell, package or dialog yields nothing, _result stays null, and
			// ShouldAddProjectItem cancels the project.
			if (_result != null)
			{
				var reportName = "Report";
				replacementsDictionary["$customreportname$"] = WizardHelper.GetUniqueName(_result, reportName, automationObject, replacementsDictionary);

				if (replacementsDictionary.Keys.Contains("$wizarddata$"))
				{
					string projectPackages = replacementsDictionary["$wizarddata$"];
					if (!string.IsNullOrEmpty(projectPackages))
						_nugetPackages = WizardHelper.GetNugetPackages(projectPackages);
				}
			}
		}

		public bool ShouldAddProjectItem(string filePath)
		{
			if (_result == null)
				throw new WizardCancelledException();

			return true;
		}

		private void RecursiveVisitNodes(ProjectItems projectItems)
		{
			ThreadHelper.ThrowIfNotOnUIThread("RecursiveVisitNodes");
			foreach (ProjectItem projectItem in projectItems)
			{
				// Physical and virtual folders are searched recursively; any other item has its
				// child items checked.
				if (projectItem.Kind == VSConstants.ItemTypeGuid.PhysicalFolder_string)
				{
					RecursiveVisitNodes(projectItem.ProjectItems);
				}
				else if(projectItem.Kind == VSConstants.ItemTypeGuid.VirtualFolder_string)
				{
					RecursiveVisitNodes(projectItem.ProjectItems);
				}
				else
				{
					foreach (ProjectItem subItem in projectItem.ProjectItems)
					{
						// Only the first file name of each child item is examined.
						var ext = Path.GetExtension(subItem.FileNames[0]);
						if ((ext == ".rdlx") || (ext == ".rpx"))
						{
							WizardHelper.UpdateEmptyReport(subItem, _result);
							// The child item is filled, but the provider is registered against its
							// parent item.
							WizardHelper.TryToRegisterProvider(_result, packageSvc, projectItem);
						}
					}
				}
			}
		}

		private void RecursiveVisitNodesForOldSdk(ProjectItems projectItems)
		{
			ThreadHelper.ThrowIfNotOnUIThread("RecursiveVisitNodesForOldSdk");
			foreach (ProjectItem projectItem in projectItems)
			{
				if (projectItem.Kind == VSConstants.ItemTypeGuid.PhysicalFolder_string)
				{
					RecursiveVisitNodesForOldSdk(projectItem.ProjectItems);
				}
				else if (projectItem.Kind == VSConstants.ItemTypeGuid.VirtualFolder_string)
				{
					RecursiveVisitNodesForOldSdk(projectItem.ProjectItems);
				}
				else
				{
					// Checks every file of the item, so an item with two report files is updated
					// and registered twice.
					for (short i = 0; i < projectItem.FileCount; ++i)
					{
						string fileName = projectItem.FileNames[i];
						string ext = Path.GetExtension(fileName);
						if ((ext == ".rdlx") || (ext == ".rpx"))
						{
							WizardHelper.UpdateEmptyReport(projectItem, _result);
							WizardHelper.TryToRegisterProvider(_result, packageSvc, projectItem);
						}
					}
				}
			}
		}
	}
}

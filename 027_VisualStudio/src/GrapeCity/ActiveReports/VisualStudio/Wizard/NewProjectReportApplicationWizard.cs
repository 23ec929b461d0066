/*
 * Drives the template wizard for a new report application project. RunStarted loads the same
 * package as the item wizard and forwards $projecttype$, when present, to
 * WizardHepler.CreateReportWizard; a null result cancels the template. It then sets
 * $customreportname$ to a unique name based on "Report". After generation,
 * ProjectFinishedGenerating walks the project tree twice. For every .rdlx or .rpx file it finds,
 * it calls UpdateEmptyReport and TryToRegisterProvider with the stored result.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TemplateWizard;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	internal class NewProjectReportApplicationWizard : IWizard
	{
		/// <summary>
		/// Set in RunStarted and read by both tree walks.
		/// </summary>
		private object _result;
		private IVsPackage packageSvc;
		#region IWizard
		public void BeforeOpeningFile(ProjectItem projectItem)
		{
		}

		public void ProjectFinishedGenerating(Project project)
		{
			try
			{
				// The first walk checks each item's own file names. The second checks the items
				// nested under each non-folder item.
				RecursiveVisitNodesForOldSdk(project.ProjectItems);

				RecursiveVisitNodes(project.ProjectItems);

			}
			catch (Exception)
			{
				var dte2 = project.DTE as _DTE;
				try
				{
					var suppress = dte2?.SuppressUI ?? false;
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

		public void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams)
		{
			var shell = Package.GetGlobalService(typeof(SVsShell)) as IVsShell;
			if (shell == null) return;

			IVsPackage package = null;
			var guid = new Guid("14CC6FF8-C1FF-4EFD-9AC5-496EAD51828A");
			shell.LoadPackage(ref guid, out package);
			packageSvc = package;
			if (package == null) return;
			// Only $projecttype$ is forwarded; otherwise an empty collection is passed, never
			// null.
			var parms = new NameValueCollection();
			if (replacementsDictionary.Keys.Contains("$projecttype$"))
			{
				parms.Add("$projecttype$", replacementsDictionary["$projecttype$"]);
			}

			_result = WizardHepler.CreateReportWizard(package, parms);
			if (_result == null)
				throw new WizardCancelledException();

			// The base name is always "Report" here, whatever item name the template supplies.
			var reportName = "Report";
			replacementsDictionary["$customreportname$"] =
				WizardHepler.GetUniqueName(_result, reportName, automationObject, replacementsDictionary);
		}

		public bool ShouldAddProjectItem(string filePath)
		{
			return true;
		}
		#endregion
		/// <summary>
		/// Folders are recursed into. For other items only their direct children are checked, and
		/// the parent item is the one passed to TryToRegisterProvider.
		/// </summary>
		void RecursiveVisitNodes(ProjectItems projectItems)
		{
			foreach (ProjectItem pi in projectItems)
			{

				if ((pi.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder || pi.Kind == EnvDTE.Constants.vsProjectItemKindVirtualFolder))
				{
					RecursiveVisitNodes(pi.ProjectItems);
				}
				else
				{
					foreach (ProjectItem subitem in pi.ProjectItems)
					{
						var fileExt = Path.GetExtension(subitem.FileNames[0]);
						// The comparison is case-sensitive, so ".RDLX" is not matched.
						if (fileExt == ".rdlx" || fileExt == ".rpx")
						{
							WizardHepler.UpdateEmptyReport(subitem, _result);
							WizardHepler.TryToRegisterProvider(_result, packageSvc, pi);
						}
					}
				}
			}
		}

		void RecursiveVisitNodesForOldSdk(ProjectItems projectItems)
		{
			foreach (ProjectItem pi in projectItems)
			{

				if ((pi.Kind == EnvDTE.Constants.vsProjectItemKindPhysicalFolder || pi.Kind == EnvDTE.Constants.vsProjectItemKindVirtualFolder))
				{
					RecursiveVisitNodesForOldSdk(pi.ProjectItems);
				}
				else
				{
					// Checks every file name of the item itself, indexes 0 to FileCount - 1;
					// subitem is the same object as pi.
					for (short i = 0; i < pi.FileCount; i++)
					{
						var subitem = pi;
						var fileExt = Path.GetExtension(subitem.FileNames[i]);
						if (fileExt == ".rdlx" || fileExt == ".rpx")
						{
							WizardHepler.UpdateEmptyReport(subitem, _result);
							WizardHepler.TryToRegisterProvider(_result, packageSvc, pi);
						}
					}
				}
			}
		}
	}
}

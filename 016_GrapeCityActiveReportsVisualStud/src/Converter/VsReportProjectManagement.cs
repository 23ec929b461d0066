/*
 * Performs the project edits that a conversion needs through DTE and the IVsSolution hierarchy:
 * closing and deleting items, adding files, nesting a file under another, setting a SubType and
 * creating the App_GlobalResources folder. Only the DTE object and the project's unique name are
 * kept, and the Project property looks the project up again on each access. Every public method
 * other than the constructor must run on the UI thread and swallows exceptions. A failed edit
 * therefore reports nothing to the caller, apart from the null that EnsureGlobalResourcesFolder
 * returns.
 */
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsReportProjectManagement : IReportProjectManagement
	{
		private readonly string _projectUniqueName;
		private readonly EnvDTE.DTE _dte;

		/// <summary>
		/// Stores DTE and UniqueName rather than the Project object; later calls resolve the
		/// project from the solution by that name.
		/// </summary>
		public VsReportProjectManagement(EnvDTE.Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_dte = project.DTE;
			_projectUniqueName = project.UniqueName;
		}

		public void CloseDocument(string filePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var item = FindProjectItem(filePath);
				// Items that are not found in the solution, or that are not open in an editor, are
				// left alone; closing prompts about unsaved changes.
				if (item?.Document != null)
					item.Document.Close(EnvDTE.vsSaveChanges.vsSaveChangesPrompt);
			}
			catch (Exception)
			{
				//any VS operation could fail if VS is busy
			}
		}

		public void DeleteItem(string filePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var item = FindProjectItem(filePath);
				item?.Delete();
			}
			catch (Exception)
			{
				//any VS operation could fail if VS is busy
			}
		}

		public void AddFileToProject(string filePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				Project.ProjectItems.AddFromFile(filePath);
			}
			catch (Exception)
			{
				//any VS operation could fail if VS is busy
			}
		}

		public void AddCodeBasedReportToProject(string filePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				Project.ProjectItems.AddFromFile(filePath);
				// The SubType is written only after the file has been added; if AddFromFile
				// throws, SetSubType is skipped.
				SetSubType(filePath, "Component");
			}
			catch (Exception)
			{
				//any VS operation could fail if VS is busy
			}
		}

		private void SetSubType(string filePath, string subType)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			// Hierarchy item id that means no item; the unchecked cast of -1 gives uint.MaxValue,
			// 4294967295.
			const uint VSITEMID_NIL = unchecked((uint)-1);
			// Each lookup step returns silently when the service, hierarchy, property storage or
			// item is unavailable, so the SubType may simply remain unset.
			var solution = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
			if (solution == null) return;
			solution.GetProjectOfUniqueName(_projectUniqueName, out var hierarchy);
			if (hierarchy == null) return;
			var buildPropStorage = hierarchy as IVsBuildPropertyStorage;
			if (buildPropStorage == null) return;
			// ParseCanonicalName maps the file path to a hierarchy item id; a result other than
			// S_OK, or a nil id, ends without writing the attribute.
			if (hierarchy.ParseCanonicalName(filePath, out var itemId) != VSConstants.S_OK || itemId == VSITEMID_NIL) return;
			buildPropStorage.SetItemAttribute(itemId, "SubType", subType);
		}

		public void AddFileAsChildOfItem(string parentFilePath, string childFilePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var item = FindProjectItem(parentFilePath);
				// When the parent item is not found, nothing is added.
				item?.ProjectItems.AddFromFile(childFilePath);
			}
			catch (Exception)
			{
				//any VS operation could fail if VS is busy
			}
		}

		public string? EnsureGlobalResourcesFolder()
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				// An existing folder is reused; otherwise it is created, and null is returned if
				// neither step yields an item. The path comes from the project file's directory,
				// e.g. a project file in folder Web gives Web\App_GlobalResources.
				var existing = Project.ProjectItems.GetProjectItemSafe("App_GlobalResources");
				if (existing == null)
				{
					existing = Project.ProjectItems.AddFolder("App_GlobalResources", "");
				}
				if (existing == null)
					return null;
				return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Project.FileName)!, "App_GlobalResources");
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Searches the whole solution, not just this project, and turns any failure into null.
		/// </summary>
		private EnvDTE.ProjectItem? FindProjectItem(string filePath)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				var solution = _dte.Solution;
				return solution.FindProjectItem(filePath);
			}
			catch (Exception)
			{
				return null;
			}
		}

		private EnvDTE.Project Project
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				var solution = _dte.Solution;
				return solution.Item(_projectUniqueName);
			}
		}
	}
}

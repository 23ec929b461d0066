/*
 * Performs project-level file operations on one Visual Studio project through DTE: closing
 * documents, deleting items, adding files or nested child files, setting an item's SubType, and
 * ensuring an App_GlobalResources folder. Only the DTE and the project's unique name are stored,
 * and the Project property resolves the project again on every access. Every public method
 * requires the UI thread and catches all exceptions. Callers therefore get no failure signal,
 * except that EnsureGlobalResourcesFolder returns null.
 */
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.IO;
using Task = System.Threading.Tasks.Task;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal sealed class VsReportProjectManagement : IReportProjectManagement
    {
        /// <summary>
        /// The same unique name is used for the DTE lookup in Project and for the IVsSolution
        /// lookup in SetSubType.
        /// </summary>
        private readonly string _projectUniqueName;
        private readonly DTE _dte;

        public VsReportProjectManagement(Project project)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _dte = project.DTE;
            _projectUniqueName = project.UniqueName;
        }

        /// <summary>
        /// The item is searched for across the whole solution, not only this project. Closing uses
        /// the prompt option, so the user may be asked about unsaved changes. A path that matches
        /// no item does nothing.
        /// </summary>
        public void CloseDocument(string filePath)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                var item = FindProjectItem(filePath);
                if (item?.Document != null)
                {
                    item.Document.Close(vsSaveChanges.vsSaveChangesPrompt);
                }
            }
            catch (Exception)
            {
                // We don't care if document can't be closed. Kinda empty catch block in here.
            }
        }

        /// <summary>
        /// ProjectItem.Delete removes the item from the project and deletes it from storage. A path
        /// that matches no item is ignored.
        /// </summary>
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
                // We don't care if file can't be deleted. Kinda empty catch block in here.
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
                // We don't care if file can't be added. Kinda empty catch block in here.
            }
        }

        /// <summary>
        /// The order matters: the file must be in the project before SetSubType can resolve its
        /// item id. If AddFromFile throws, no SubType is set.
        /// </summary>
        public void AddCodeBasedReportToProject(string filePath)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                Project.ProjectItems.AddFromFile(filePath);
                SetSubType(filePath, "Component");
            }
            catch (Exception)
            {
                // We don't care if file can't be added. Kinda empty catch block in here.
            }
        }

        /// <summary>
        /// Returns silently when the solution service, the hierarchy or the build property storage
        /// is unavailable, or when the path does not map to an item.
        /// </summary>
        private void SetSubType(string filePath, string subType)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (solution == null)
                return;

            IVsHierarchy hierarchy;
            solution.GetProjectOfUniqueName(_projectUniqueName, out hierarchy);
            if (hierarchy == null)
                return;

            IVsBuildPropertyStorage storage = hierarchy as IVsBuildPropertyStorage;
            uint itemId;
            // ParseCanonicalName maps the full file path to a hierarchy item id. The SubType
            // attribute is written only on S_OK with an id other than VSITEMID_NIL.
            if (storage != null &&
                hierarchy.ParseCanonicalName(filePath, out itemId) == VSConstants.S_OK &&
                itemId != VSConstants.VSITEMID_NIL)
            {
                storage.SetItemAttribute(itemId, "SubType", subType);
            }
        }

        /// <summary>
        /// The parent is looked up across the solution. If it is not found, the child is not added
        /// anywhere.
        /// </summary>
        public void AddFileAsChildOfItem(string parentFilePath, string childFilePath)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                var parentItem = FindProjectItem(parentFilePath);
                parentItem?.ProjectItems.AddFromFile(childFilePath);
            }
            catch (Exception)
            {
                // We don't care if file can't be added. Kinda empty catch block in here.
            }
        }

        /// <summary>
        /// Looks for the folder and creates it when missing. It then returns the folder path beside
        /// the project file: for a project file C:\Site\Site.csproj, that is
        /// C:\Site\App_GlobalResources. It returns null when the folder cannot be obtained or any
        /// call throws.
        /// </summary>
        public string EnsureGlobalResourcesFolder()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                var folderItem = Project.ProjectItems.GetProjectItemSafe("App_GlobalResources");
                if (folderItem == null)
                {
                    folderItem = Project.ProjectItems.AddFolder("App_GlobalResources");
                }

                if (folderItem == null)
                {
                    return null;
                }

                return Path.Combine(Path.GetDirectoryName(Project.FileName), "App_GlobalResources");
            }
            catch (Exception)
            {
                // We don't care if file can't be added. Kinda empty catch block in here.
            }
            return null;
        }

        /// <summary>
        /// Any exception from the solution-wide search is turned into null, so callers only have to
        /// handle a missing item.
        /// </summary>
        private ProjectItem FindProjectItem(string filePath)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            try
            {
                return _dte.Solution.FindProjectItem(filePath);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Resolved through Solution.Item on every access. Each use performs a fresh lookup by
        /// unique name.
        /// </summary>
        private Project Project
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                return _dte.Solution.Item(_projectUniqueName);
            }
        }
    }
}

/*
 * Wraps the DTE automation object and its Solution behind ISolutionAdapter. It lists projects,
 * saves open documents, runs the runtime-licenses build command and finds web site projects that
 * contain a given file. Synchronous members require the UI thread. The async ones switch to the
 * main thread themselves before touching DTE.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.Web.Design.Tools;
using Microsoft.VisualStudio.Shell;
using Project = EnvDTE.Project;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Adapters
{
    internal class DteSolutionAdapter : ISolutionAdapter
    {
        private readonly _DTE _dte;
        private readonly Solution _solution;

        /// <summary>
        /// Must be constructed on the UI thread. A null dte throws ArgumentNullException, and the
        /// Solution is captured once here.
        /// </summary>
        public DteSolutionAdapter(_DTE dte)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _dte = dte ?? throw new ArgumentNullException(nameof(dte));
            _solution = dte.Solution;
        }

        public string FullName
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                return _solution.FullName;
            }
        }

        /// <summary>
        /// An iterator, so the thread check runs at enumeration time rather than at the call.
        /// </summary>
        public IEnumerable<IProjectAdapter> GetProjects()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            foreach (Project project in _solution.Projects)
            {
                yield return new DteProjectAdapter(project);
            }
        }

        public async Task SaveAllDocumentsAsync()
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            foreach (EnvDTE.Document doc in _dte.Documents)
            {
                // Only documents with unsaved changes are saved.
                if (!doc.Saved)
                    doc.Save();
            }
        }

        /// <summary>
        /// Selects the licenses item in Solution Explorer and expands it with the default action
        /// when it is not already expanded. It then runs Build.BuildRuntimeLicenses. It returns
        /// without doing anything when Solution Explorer or the item cannot be found.
        /// </summary>
        public async Task BuildRuntimeLicensesAsync(string licensesItemPath)
        {
            await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
            var window = (_dte as EnvDTE80.DTE2)?.ToolWindows?.SolutionExplorer;
            if (window == null)
                return;

            var item = window.GetItem(licensesItemPath);
            if (item == null)
                return;

            item.Select(vsUISelectionType.vsUISelectionTypeSelect);
            if (item.UIHierarchyItems?.Expanded != true)
                window.DoDefaultAction();

            _dte.ExecuteCommand("Build.BuildRuntimeLicenses");
        }

        public IEnumerable<(IProjectAdapter Project, string FilePath)> FindProjectsWithFile(string fileName)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            foreach (Project project in _solution.Projects)
            {
                // Only web site projects are searched. For each one, TryFindProjectItem supplies
                // the file path that is yielded with the project.
                if (!WebProjectHelper.IsWebSiteProject(project))
                    continue;
                string filePath = null;
                if (ProjectExtensions.TryFindProjectItem(project, _dte, fileName, out filePath))
                    yield return (new DteProjectAdapter(project), filePath);
            }
        }
    }
}

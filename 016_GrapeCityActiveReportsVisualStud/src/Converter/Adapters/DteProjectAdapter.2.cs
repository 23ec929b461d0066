/*
 * Exposes a Visual Studio automation project to the converter through IProjectAdapter by
 * forwarding each member to the wrapped EnvDTE Project or to the project helper classes. Almost
 * every member first asserts it is on the UI thread, so callers must switch to the main thread
 * before reading names, kind, language, web status or items. DefaultNamespace and HasCodeModel
 * tolerate a null project, while the other members dereference it directly. GetItems wraps each
 * top-level project item in a new DteProjectItemAdapter.
 */
using System.Collections.Generic;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using Microsoft.VisualStudio.Shell;
using VSLangProj;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Adapters
{
    /// <summary>
    /// Thin wrapper around EnvDTE.Project that satisfies IProjectAdapter.
    /// </summary>
    internal class DteProjectAdapter : IProjectAdapter
    {
        private readonly Project _project;

        public DteProjectAdapter(Project project)
        {
            _project = project;
        }

        /// <summary>
        /// Returns the wrapped DTE object itself, so a caller that needs the raw automation project
        /// can get it back through the interface.
        /// </summary>
        public object CurrentProject => _project;

        public string Name
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(Name));
                return _project.Name;
            }
        }

        public string FullName
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(FullName));
                return _project.FullName;
            }
        }

        public string FileName
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(FileName));
                return _project.FileName;
            }
        }

        public string Kind
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(Kind));
                return _project.Kind;
            }
        }

        /// <summary>
        /// Delegates to GrapeCity.ActiveReports.VisualStudio.ProjectHelper.GetProjectLanguage.
        /// </summary>
        public string GetLanguage()
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetLanguage));
            return GrapeCity.ActiveReports.VisualStudio.ProjectHelper.GetProjectLanguage(_project);
        }

        public bool IsWebApplication
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebApplication));
                return GrapeCity.ActiveReports.VisualStudio.WebProjectHelper.IsWebApplicationProject(_project);
            }
        }

        /// <summary>
        /// Performs no UI-thread check; a null project and a project without a code model both give
        /// false.
        /// </summary>
        public bool HasCodeModel => _project?.CodeModel != null;

        public string DefaultNamespace
        {
            get
            {
                // The thread assertion sits inside the try, so a call off the UI thread returns
                // "Default" instead of throwing, as does any failure while reading the property.
                try
                {
                    ThreadHelper.ThrowIfNotOnUIThread(nameof(DefaultNamespace));
                    // A missing property, a non-string value or an empty string all fall back to
                    // "Default"; for example "Reports" is returned as is, while "" becomes
                    // "Default".
                    return _project?.Properties?.Item("DefaultNamespace")?.Value as string
                           is { Length: > 0 } ns ? ns : "Default";
                }
                catch
                {
                    return "Default";
                }
            }
        }

        public IEnumerable<IProjectItemAdapter> GetItems()
        {
            // Because this is an iterator, the thread check and the null test run only when
            // enumeration begins, not when GetItems is called, and each enumeration creates fresh
            // adapters.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetItems));
            if (_project.ProjectItems == null)
                yield break;

            foreach (ProjectItem item in _project.ProjectItems)
                yield return new DteProjectItemAdapter(item);
        }
    }
}

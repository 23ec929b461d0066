/*
 * Wraps an EnvDTE ProjectItem behind IProjectItemAdapter, so converter code can read names, state,
 * file paths, children and projects without touching DTE directly. Every member asserts that it
 * runs on the UI thread before it touches the DTE object. Related items are wrapped lazily in new
 * adapters, either DteProjectItemAdapter or DteProjectAdapter. GetNestedCodeFilePath finds the
 * code file that belongs to an item. It first checks nested children, then for web site projects
 * falls back to matching sibling file names.
 */
using System.Collections.Generic;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Core.Converter.Tools;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio.Shell;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.Adapters
{
    internal class DteProjectItemAdapter : IProjectItemAdapter
    {
        /// <summary>
        /// The wrapped DTE item. No null check is made here, so a null item fails on first member
        /// access.
        /// </summary>
        private readonly ProjectItem _item;

        public DteProjectItemAdapter(ProjectItem item)
        {
            _item = item;
        }

        public object CurrentItem => _item;
        public string Name
        {
            get
            {
                // ThrowIfNotOnUIThread throws when called off the main thread. This guard repeats
                // before every DTE access below.
                ThreadHelper.ThrowIfNotOnUIThread();
                return _item.Name;
            }
        }
        public string Kind
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                return _item.Kind;
            }
        }
        public bool IsSaved
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                return _item.Saved;
            }
        }
        public bool IsOpen
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                // vsViewKindAny reports the item as open in any kind of view, not only a code or
                // designer view.
                return _item.IsOpen[EnvDTE.Constants.vsViewKindAny];
            }
        }

        public string GetFilePath()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return _item.GetItemFilePath();
        }


        public IProjectAdapter SubProject
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                // A null SubProject or ContainingProject is returned as null rather than wrapped.
                return _item.SubProject != null ? new DteProjectAdapter(_item.SubProject) : null;
            }
        }

        /// <summary>
        /// This is an iterator, so the thread check and the enumeration run only when the caller
        /// starts enumerating. That must also happen on the UI thread.
        /// </summary>
        public IEnumerable<IProjectItemAdapter> GetChildren()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_item.ProjectItems == null)
                yield break;
            foreach (ProjectItem subItem in _item.ProjectItems)
            {
                yield return new DteProjectItemAdapter(subItem);
            }
        }

        public IProjectAdapter ContainingProject
        {
            get
            {
                ThreadHelper.ThrowIfNotOnUIThread();
                return _item.ContainingProject != null ? new DteProjectAdapter(_item.ContainingProject) : null;
            }
        }

        public void Save()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            _item.Save();
        }

        public IEnumerable<string> GetProjectItemFiles()
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            return _item.GetItemFilePaths();
        }

        /// <summary>
        /// Returns the first nested child that has a FileCodeModel. Otherwise, in a web site
        /// project, it looks for a sibling named item + ".cs" or ".vb", ignoring case. Returns null
        /// when nothing matches.
        /// </summary>
        public string GetNestedCodeFilePath(IEnumerable<IProjectItemAdapter> siblings)
        {
            ThreadHelper.ThrowIfNotOnUIThread();
            if (_item.ProjectItems != null)
            {
                foreach (ProjectItem subItem in _item.ProjectItems)
                {
                    if (subItem.FileCodeModel != null)
                        return subItem.GetItemFilePath();
                }
            }

            if (ContainingProject != null && WebUtils.IsWebSiteProject(ContainingProject.Kind) && siblings != null)
            {
                var path = _item.GetItemFilePath();
                var folder = System.IO.Path.GetDirectoryName(ContainingProject.FileName);
                // Takes the path relative to the project folder, which assumes the item lies under
                // that folder. For example, folder "C:\Site" and path "C:\Site\Reports\A.rpx" give
                // "Reports\A.rpx", which a sibling "Reports\A.rpx.cs" then matches.
                var name = path.Substring(folder.Length + 1);
                foreach (IProjectItemAdapter siblingItem in siblings)
                {
                    // Skips null entries and this adapter by reference, then skips any sibling
                    // with the same file path.
                    if (siblingItem == null || siblingItem == this)
                        continue;
                    var itemPath = siblingItem.GetFilePath();
                    if (itemPath == path)
                        continue;
                    var itemFolder = System.IO.Path.GetDirectoryName(siblingItem.ContainingProject?.FileName ?? string.Empty);
                    // Siblings without a project folder are skipped, because no relative name can
                    // be cut from their path.
                    if (string.IsNullOrEmpty(itemFolder))
                        continue;
                    var itemName = itemPath.Substring(itemFolder.Length + 1);
                    if (itemName.Equals(name + ".CS", System.StringComparison.InvariantCultureIgnoreCase) ||
                        itemName.Equals(name + ".VB", System.StringComparison.InvariantCultureIgnoreCase))
                        return itemPath;
                }
            }
            return null;
        }
    }
}

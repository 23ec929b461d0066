/*
 * Wraps a DTE ProjectItems collection behind IProjectItemsProvider, yielding its top-level entries
 * as typed ProjectItem objects; the filtering cast runs lazily on each enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public class ProjectItemsProvider : IProjectItemsProvider
    {
        private readonly ProjectItems _projectItems;

        public ProjectItemsProvider(ProjectItems projectItems)
        {
            _projectItems = projectItems;
        }

        public IEnumerable<ProjectItem> GetProjectItems()
        {
            return _projectItems.OfType<ProjectItem>();
        }
    }
}

/*
 * Wraps a DTE ProjectItems collection and returns only its entries that are ProjectItem, through
 * OfType.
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

        public IEnumerable<ProjectItem> GetProjectItems() => _projectItems.OfType<ProjectItem>();
    }
}

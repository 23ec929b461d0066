using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio
{
    /// <summary>
    /// DTE Helper class
    /// </summary>
    static class DTEHelper
    {
        /// <summary>
        /// Returns Project item
        /// </summary>
        /// <param name="items">collection of project items</param>
        /// <param name="name">project item name</param>
        /// <returns>Project item which match specified name</returns>
        public static ProjectItem GetProjectItem(ProjectItems items, string name)
        {
            // DTE objects must be used on the UI thread; this throws elsewhere.
            ThreadHelper.ThrowIfNotOnUIThread(nameof(GetProjectItem));
            try
            {
                // ProjectItems.Item throws when no item has that name, so the exception becomes a
                // null result.
                return items.Item(name);
            }
            catch
            {
            }
            return null;
        }
    }
}

/*
 * Looks up a project item by name and returns null instead of throwing when the lookup fails.
 */
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio
{
    internal static class DTEHelper
    {
        public static ProjectItem? GetProjectItem(ProjectItems items, string name)
        {
            try
            {
                return items.Item(name);
            }
            catch { }
            return null;
        }
    }
}

/*
 * Classifies DTE projects as Website or web application projects by their Kind GUID. Three
 * IsWebSiteProject overloads chain from a service provider to its ProjectItem, then to the
 * containing Project, where the check happens. A null at any step gives false.
 */
using System;
using EnvDTE;
using EnvDTE80;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using Project = EnvDTE.Project;
using ProjectItem = EnvDTE.ProjectItem;

namespace GrapeCity.ActiveReports.VisualStudio
{
    public static class WebProjectHelper
    {

        #region  member metods

        /// <summary>
        /// Check whether the specified provider is context for the WebSite Project.
        /// </summary>
        /// <param name="provider">Service provider instance which points to the WebSite file, i.e ProjectItem</param>
        /// <returns>True if the specified provider is context for the WebSite Project, otherwise False.</returns>
        public static bool IsWebSiteProject(IServiceProvider provider)
        {
            // The null test comes before the thread check, so a null provider returns false on any
            // thread; the ProjectItem overload checks the thread first.
            if (provider == null)
            {
                return false;
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebSiteProject));

            // A provider that doesn't supply a ProjectItem passes null, which returns false.
            return IsWebSiteProject(provider.GetService(typeof(ProjectItem)) as ProjectItem);
        }

        public static bool IsWebSiteProject(ProjectItem item)
        {
            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebSiteProject));

            if (item == null || item.ContainingProject == null)
            {
                return false;
            }

            return IsWebSiteProject(item.ContainingProject);
        }

        public static bool IsWebSiteProject(Project project)
        {
            if (project == null)
            {
                return false;
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebSiteProject));

            // Case-insensitive comparison with the same kind GUID that GetProjectLanguage treats
            // as a Website project.
            if (project.Kind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsWebApplicationProject(Project project)
        {
            if (project == null)
            {
                return false;
            }

            ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebApplicationProject));

            if (project.Kind.Equals("{349c5851-65df-11da-9384-00065b846f21}", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            // ExtenderNames is read as string[]; any other type gives null, which makes the test
            // below false.
            string[] projectCapabilities = project.ExtenderNames as string[];
            // Besides the direct kind above, either of two other kinds counts when its first
            // extender name is exactly "WebApplication"; later extender names are ignored.
            if ((project.Kind.Equals("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.InvariantCultureIgnoreCase) ||
                project.Kind.Equals("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", StringComparison.InvariantCultureIgnoreCase)) &&
                (projectCapabilities != null && projectCapabilities.Length > 0 && projectCapabilities[0] == "WebApplication"))
            {
                    return true;
            }

            return false;
        }

        #endregion member metods
    }
}

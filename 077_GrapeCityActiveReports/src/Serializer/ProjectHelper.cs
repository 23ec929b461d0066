using System;
using EnvDTE;

namespace GrapeCity.ActiveReports.Serializer
{
    // Summary:
    //     Helper for project related values and checks.
    internal static class ProjectHelper
    {
        /// <summary>
        /// Project kind GUID compared against ContainingProject.Kind, ignoring case.
        /// </summary>
        private const string ProjectKindWeb = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

        // Summary:
        //     Checks a given project item if it is from a web type project.
        public static bool IsWebProject(IServiceProvider provider)
        {
            if (provider == null)
            {
                return false;
            }

            // The project item comes from the service provider, so any provider that cannot supply
            // a ProjectItem counts as a non-web project.
            ProjectItem? projectItem = provider.GetService(typeof(ProjectItem)) as ProjectItem;
            if (projectItem is null)
            {
                return false;
            }

            if (projectItem.ContainingProject.Kind.Equals(ProjectKindWeb, StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}

/*
 * Decides whether the designed item belongs to a web project. It compares the containing project's
 * Kind string case-insensitively with a fixed GUID string. A null provider, or a provider with no
 * ProjectItem service, gives false.
 */
using System;
using System.ComponentModel.Design;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.Serializer
{
    internal static class ProjectHelper
    {
        private const string ProjectKindWeb = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

        public static bool IsWebProject(IServiceProvider provider)
        {
            ThreadHelper.ThrowIfNotOnUIThread();

            if (provider == null)
                return false;

            ProjectItem projectItem = provider.GetService(typeof(ProjectItem)) as ProjectItem;

            if (projectItem == null)
                return false;

            if (projectItem.ContainingProject.Kind.Equals(ProjectKindWeb, System.StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}

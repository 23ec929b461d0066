/*
 * Decides whether the designer's project is a web project by comparing the containing project's
 * Kind with a fixed GUID, ignoring case. A null provider, or no ProjectItem service, gives false.
 */
using System;
using EnvDTE;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.Serializer
{
	internal static class ProjectHelper
	{
		public static bool IsWebProject(IServiceProvider provider)
		{
			ThreadHelper.ThrowIfNotOnUIThread("IsWebProject");
			if (provider == null)
				return false;

			if (!(provider.GetService(typeof(ProjectItem)) is ProjectItem projectItem))
				return false;

			if (projectItem.ContainingProject.Kind.Equals(ProjectKindWeb, StringComparison.InvariantCultureIgnoreCase))
				return true;
				
			return false;
		}

		private const string ProjectKindWeb = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

	}
}

/*
 * Reports whether the project containing the provider's ProjectItem has a Kind equal to
 * ProjectKindWeb, ignoring case. A null provider or a missing ProjectItem gives false.
 */
using System;
using EnvDTE;
namespace GrapeCity.ActiveReports.Serializer.Internal
{
	internal static class WebProjectDetector
	{
		private const string ProjectKindWeb = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

		public static bool IsWebProject(IServiceProvider provider)
		{
			if (provider == null)
			{
				return false;
			}
			if (!(provider.GetService(typeof(EnvDTE.ProjectItem)) is EnvDTE.ProjectItem projectItem))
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

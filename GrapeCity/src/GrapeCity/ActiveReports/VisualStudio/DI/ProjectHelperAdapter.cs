/*
 * Wraps the static ProjectHelper GUID and target-framework lookups behind IProjectHelper so the
 * container can hand them out.
 */
using System;
using VSLangProj;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	public class ProjectHelperAdapter : IProjectHelper
	{
		public Guid GetProjectGuid(EnvDTE.Project project)
		{
			return ProjectHelper.GetProjectGuid(project);
		}

		public string[] GetTargetFrameworks(EnvDTE.Project project)
		{
			return ProjectHelper.GetTargetFrameworks(project);
		}
	}
}

/*
 * Reads a project's GUID and its target framework names through EnvDTE.
 */
using System;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.DI
{
	public interface IProjectHelper
	{
		Guid GetProjectGuid ( EnvDTE.Project project );
		string[] GetTargetFrameworks ( EnvDTE.Project project );
	}
}

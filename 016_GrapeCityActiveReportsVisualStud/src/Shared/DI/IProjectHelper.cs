/*
 * Looks up a project's GUID and its list of target frameworks.
 */
using System;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Shared.DI
{
    public interface IProjectHelper
    {
        Guid GetProjectGuid(Project project);
        string[] GetTargetFrameworks(Project project);
    }
}

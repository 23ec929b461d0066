using EnvDTE;
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Core.DI
{
    public interface IProjectHelper
    {
        /// <summary>
        /// Gets the unique identifier for a specific project.
        /// </summary>
        /// <param name="project">The project instance.</param>
        /// <returns>The unique identifier for the project.</returns>
        Guid GetProjectGuid(Project project);

        /// <summary>
        /// Gets the target frameworks for a specific project.
        /// </summary>
        /// <param name="project">The project instance.</param>
        /// <returns>An array of target frameworks for the project.</returns>
        string[] GetTargetFrameworks(Project project);

        /// <summary>
        /// Gets the project from the solution by its guid.
        /// </summary>
        /// <param name="projectGuid">The guid of project.</param>
        /// <returns>There is project from the solution by its guid.</returns>
        Project GetDteProjectFromGuid(Guid projectGuid);
    }
}

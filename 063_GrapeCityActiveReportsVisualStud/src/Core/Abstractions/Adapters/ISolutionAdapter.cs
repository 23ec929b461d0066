/*
 * Gives access to a solution's projects and to async solution-wide work: saving all documents and
 * building runtime licenses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters
{
    public interface ISolutionAdapter
    {
        string FullName { get; }

        IEnumerable<IProjectAdapter> GetProjects();

        Task SaveAllDocumentsAsync();

        Task BuildRuntimeLicensesAsync(string licensesItemPath);

        /// <summary>
        /// Each match pairs a project with a file path, so callers get both without a second
        /// lookup.
        /// </summary>
        IEnumerable<(IProjectAdapter Project, string FilePath)> FindProjectsWithFile(string fileName);
    }
}

/*
 * Asynchronous package-update task for one project. It is initialized with the DTE, a project, and
 * package and reference managers, and it runs or applies a name-to-version package map. It also
 * reports references, ProjectInfo and project-style flags.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager;
using GrapeCity.ActiveReports.VisualStudio.Converter;

namespace GrapeCity.ActiveReports.VisualStudio.Shared.DI
{
    public interface IUpdatePackagesTask
    {
        Task RunAsync();

        Task UpdatePackagesAsync(IDictionary<string, string> packages);

        Task InitializeAsync(_DTE dte, Project project, NugetPackageManager packageManager, ReferencesManager referencesManager);

        Task<IEnumerable<string>> GetArReferencesAsync();

        Task<ProjectInfo> GetProjectInfoAsync();

        bool IsWebSite { get; }

        bool IsNewSdkStyle { get; }

        bool IsNetcore { get; }
    }
}

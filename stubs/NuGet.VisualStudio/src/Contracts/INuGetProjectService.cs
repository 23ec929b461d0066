// Stand-in for Visual Studio's NuGet API (see the project file): the project service Visual Studio's service broker
// hands out, which lists a project's installed packages. Visual Studio answers it; nothing here does.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NuGet.VisualStudio.Contracts
{
    public interface INuGetProjectService
    {
        Task<InstalledPackagesResult> GetInstalledPackagesAsync(Guid projectId, CancellationToken cancellationToken);
    }
}

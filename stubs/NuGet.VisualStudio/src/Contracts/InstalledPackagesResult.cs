// Stand-in for Visual Studio's NuGet API (see the project file): what the project service answers, a status and the
// packages it found.
using System.Collections.Generic;

namespace NuGet.VisualStudio.Contracts
{
    public enum InstalledPackageResultStatus
    {
        Unknown,
        Successful,
        ProjectNotReady,
        ProjectInvalid
    }

    public sealed class InstalledPackagesResult
    {
        public InstalledPackagesResult(InstalledPackageResultStatus status, IReadOnlyCollection<NuGetInstalledPackage> packages)
        {
            Status = status;
            Packages = packages;
        }

        public InstalledPackageResultStatus Status { get; }

        public IReadOnlyCollection<NuGetInstalledPackage> Packages { get; }
    }
}

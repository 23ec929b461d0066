// Stand-in for Visual Studio's NuGet API (see the project file): the package installer Visual Studio's component model
// hands out. Visual Studio installs the packages; nothing here does.
using System.Collections.Generic;
using EnvDTE;

namespace NuGet.VisualStudio
{
    public interface IVsPackageInstaller
    {
        // Installs one package version from a package source into the project.
        void InstallPackage(string source, Project project, string packageId, string version, bool ignoreDependencies);

        // Installs the packages (id -> version) from the repository a registry key names.
        void InstallPackagesFromRegistryRepository(string keyName, bool isPreUnzipped, bool skipAssemblyReferences, bool ignoreDependencies, Project project, IDictionary<string, string> packageVersions);
    }

    public interface IVsPackageInstaller2 : IVsPackageInstaller
    {
    }
}

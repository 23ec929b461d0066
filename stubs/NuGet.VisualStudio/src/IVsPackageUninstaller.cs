// Stand-in for Visual Studio's NuGet API (see the project file): the package uninstaller Visual Studio's component
// model hands out. Visual Studio removes the package; nothing here does.
using EnvDTE;

namespace NuGet.VisualStudio
{
    public interface IVsPackageUninstaller
    {
        void UninstallPackage(Project project, string packageId, bool removeDependencies);
    }
}

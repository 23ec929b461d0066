// Stand-in for Visual Studio's NuGet API (see the project file): one package installed in a project, as the project
// service lists it.
namespace NuGet.VisualStudio.Contracts
{
    public sealed class NuGetInstalledPackage
    {
        public NuGetInstalledPackage(string id, string version, bool directDependency)
        {
            Id = id;
            Version = version;
            DirectDependency = directDependency;
        }

        public string Id { get; }

        public string Version { get; }

        // True for a package the project references itself, false for one that comes in through another.
        public bool DirectDependency { get; }
    }
}

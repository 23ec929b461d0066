/*
 * Describe where local NuGet packages come from. The base type holds the folder path, and each
 * sealed subtype adds the one value that identifies its source: a registry key or an extension id.
 * InstallationPack's static constructor creates one of them.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal abstract class NuGetRepository
    {
        public readonly string NuGetFolder;

        public NuGetRepository(string nuGetFolder)
        {
            NuGetFolder = nuGetFolder;
        }
    }

    internal sealed class NuGetRegistryRepository : NuGetRepository
    {
        public readonly string RepositoryKey;

        public NuGetRegistryRepository(string nuGetFolder, string repositoryKey) : base (nuGetFolder)
        {
            RepositoryKey = repositoryKey;
        }
    }

    internal sealed class NuGetExtensionRepository : NuGetRepository
    {
        public readonly string ExtensionId;

        public NuGetExtensionRepository(string nuGetFolder, string extensionId) : base(nuGetFolder)
        {
            ExtensionId = extensionId;
        }
    }
}

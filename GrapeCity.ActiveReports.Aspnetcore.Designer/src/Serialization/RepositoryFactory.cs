/*
 * Chooses the repository implementation for a resource type, passing the same directory and
 * topDirOnly setting to each choice.
 */
using GrapeCity.ActiveReports.Web.Designer;
using System.IO;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class RepositoryFactory
    {
        public static IResourceRepositoryProvider CreateProvider(ResourceType resourceType, DirectoryInfo directory, bool topDirOnly)
        {
            switch (resourceType)
            {
                case ResourceType.Report:
                    return new RdlResourceRepository(directory, topDirOnly);
                case ResourceType.Theme:
                    return new ThemeResourceRepository(directory, topDirOnly);
                case ResourceType.Image:
                    return new ImageResourceRepository(directory, topDirOnly);
                case ResourceType.SharedDataSet:
                    return new DataSetResourceRepository(directory, topDirOnly);
                // Any other resource type falls back to the plain FileResourceRepository rather
                // than failing.
                default:
                    return new FileResourceRepository(directory, topDirOnly);
            }
        }
    }
}

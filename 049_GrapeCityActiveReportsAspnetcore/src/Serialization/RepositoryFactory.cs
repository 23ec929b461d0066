using GrapeCity.ActiveReports.Web.Designer;
using System.IO;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal static class RepositoryFactory
    {
        /// <summary>
        /// Selects the repository that handles one resource type; unlisted types fall back to a
        /// plain file repository.
        /// </summary>
        public static IResourceRepositoryProvider CreateProvider(ResourceType resourceType, DirectoryInfo directory, bool topDirOnly)
        {
            switch (resourceType)
            {
                case ResourceType.Report:
                    return new RdlResourceRepository(directory, topDirOnly);
                case ResourceType.ReportTheme:
                    return new ThemeResourceRepository(directory, topDirOnly);
                case ResourceType.Image:
                    return new ImageResourceRepository(directory, topDirOnly);
                case ResourceType.ReportPreview:
                    // Report previews use a generic repository, not the report repository.
                    return new GenericResourceRepository(directory, topDirOnly);
                case ResourceType.ReservedDataSetTemplate:
                    return new DataSetResourceRepository(directory, topDirOnly);
                case ResourceType.SectionReport:
                    return new RpxResourceRepository(directory, topDirOnly);
                default:
                    return new FileResourceRepository(directory, topDirOnly);
            }
        }
    }
}

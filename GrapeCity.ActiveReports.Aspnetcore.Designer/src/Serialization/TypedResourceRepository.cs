using System.IO;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// A file store's resources, each type listed by the repository RepositoryFactory picks for it (declared nowhere:
    /// written from ReportDesignerConfiguration.UseFileStore, which hands the backend one provider for the folder, and
    /// RepositoryFactory, which nothing else calls). Resources are read and described as the plain file repository does.
    /// </summary>
    internal class TypedResourceRepository : FileResourceRepository
    {
        private readonly DirectoryInfo _rootDirectory;
        private readonly bool _topDirOnly;

        public TypedResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly)
        {
            _rootDirectory = rootDirectory;
            _topDirOnly = topDirOnly;
        }

        /// <summary>
        /// A type with no repository of its own gets the plain file repository, which lists nothing.
        /// </summary>
        public override ResourceDescriptor[] ListResources(ResourceType resourceType)
            => RepositoryFactory.CreateProvider(resourceType, _rootDirectory, _topDirOnly).ListResources(resourceType);
    }
}

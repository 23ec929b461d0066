using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Web.Designer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// Lists the folder's report themes (.rdlx-theme) (declared nowhere: written from RepositoryFactory, which picks it
    /// for the themes, and ThemeService, which lists it).
    /// </summary>
    internal class ThemeResourceRepository : FileResourceRepository
    {
        private const string ThemeExtension = ".rdlx-theme";

        public ThemeResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly) { }

        public override ResourceDescriptor[] ListResources(ResourceType resourceType) => GetFiles(fileInfo => fileInfo.Extension.Equals(ThemeExtension, StringComparison.OrdinalIgnoreCase))
            .Select(fileInfo =>
            {
                var fullName = EncodeFilePath(fileInfo);
                return new ResourceDescriptor
                {
                    Id = EncodeResourceName(fullName),
                    Name = Path.GetFileNameWithoutExtension(fullName)
                };
            })
            .ToArray();
    }
}

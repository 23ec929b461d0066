using System;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Web.Designer;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// Lists the folder's page reports (.rdlx, .rdl) as report resources, the designer's templates (declared nowhere:
    /// written from RepositoryFactory, which picks it for ResourceType.Report, and TemplateService, which lists it).
    /// </summary>
    internal class RdlResourceRepository : FileResourceRepository
    {
        public RdlResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly) { }

        public override ResourceDescriptor[] ListResources(ResourceType resourceType) => GetFiles(fileInfo =>
                fileInfo.Extension.Equals(".rdlx", StringComparison.OrdinalIgnoreCase) || fileInfo.Extension.Equals(".rdl", StringComparison.OrdinalIgnoreCase))
            .Select(fileInfo =>
            {
                var fullName = EncodeFilePath(fileInfo);
                return (ResourceDescriptor)new ReportResourceDescriptor
                {
                    Id = EncodeResourceName(fullName),
                    Name = Path.GetFileNameWithoutExtension(fullName),
                    ReportType = ReportType.Rdlx
                };
            })
            .ToArray();
    }
}

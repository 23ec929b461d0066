using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using System;
using System.IO;
using System.Linq;


namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// Lists only .json files, compared case-insensitively, as dataset templates.
    /// </summary>
    internal class DataSetResourceRepository : FileResourceRepository
    {
        private const string DataSetTemplateExtension = ".json";

        public DataSetResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly) { }

        public override ResourceDescriptor[] ListResources(ResourceType resourceType) => EnumerateFiles(fileInfo => fileInfo.Extension.Equals(DataSetTemplateExtension, StringComparison.InvariantCultureIgnoreCase))
            .Select(fileInfo =>
            {
                var fullName = GetResourceFullStoreName(fileInfo);
                return new ResourceDescriptor
                {
                    Id = ToStoredResourceId(fullName),
                    Name = Path.GetFileNameWithoutExtension(fullName)
                };
            })
            .ToArray();
    }
}

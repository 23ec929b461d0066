/*
 * Lists the shared data set templates in the repository directory: files whose extension is .json,
 * compared without regard to case, each turned into a resource descriptor.
 */
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.Web.Designer;
using System;
using System.IO;
using System.Linq;


namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal class DataSetResourceRepository : FileResourceRepository
    {
        private const string DataSetTemplateExtension = ".json";

        public DataSetResourceRepository(DirectoryInfo rootDirectory, bool topDirOnly) : base(rootDirectory, topDirOnly) { }

        /// <summary>
        /// Id is the encoded form of the encoded file path, while Name keeps only the file name
        /// without directory or extension, e.g. Sales for a path ending in Sales.json.
        /// </summary>
        public override ResourceDescriptor[] ListResources(ResourceType resourceType) => GetFiles(fileInfo => fileInfo.Extension.Equals(DataSetTemplateExtension, StringComparison.InvariantCultureIgnoreCase))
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

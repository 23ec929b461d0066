/*
 * Loads reports from an IFileStore and derives each report's type from its file extension. Store
 * failures and missing data both become ReportNotFoundException.
 */
using System;
using System.IO;

namespace GrapeCity.ActiveReports.Web.Viewer.Internal
{
    internal class FileReportProvider : IReportProvider
    {
        private readonly IFileStore fileStore;

        public FileReportProvider(IFileStore fileDataProvider)
        {
            fileStore = fileDataProvider;
        }

        public Stream GetReport(string reportId)
        {
            Stream ret;
            try
            {
                ret = fileStore.GetFileData(reportId);
            }
            catch (Exception e)
            {
                // Any store exception is reported as not found, with the original kept as the
                // inner exception.
                throw new ReportNotFoundException(reportId, e);
            }

            // A store that returns null instead of throwing is also treated as not found.
            if(ret == null) throw new ReportNotFoundException(reportId);
            
            return ret;
        }

        public ReportDescriptor GetReportDescriptor(string reportId)
        {
            // A missing file or an unrecognised extension returns null rather than throwing.
            if (!fileStore.FileExists(reportId))
                return null;

            var type = GetReportFileType(reportId);
            if (type == null)
                return null;
            
            return new ReportDescriptor(type.Value);
        }

        private static ReportType? GetReportFileType(string fileName)
        {
            // Upper-casing makes the match case-insensitive: "Sales.Rdlx-Master" gives
            // ".RDLX-MASTER" and so RdlMasterXml. A name without an extension gives an empty
            // string and falls through to default.
            switch (Path.GetExtension(fileName).ToUpperInvariant())
            {
                case ".RDLX":
                case ".RDL":
                    return ReportType.RdlXml;
                case ".RDLX-MASTER":
                    return ReportType.RdlMasterXml;
                case ".RDLX-SNAP":
                    return ReportType.RdlDataSnapshot;
                case ".RPX":
                    return ReportType.RpxXml;
                case ".RDF":
                    return ReportType.Rdf;
                default:
                    return null;
            }
        }
    }

}

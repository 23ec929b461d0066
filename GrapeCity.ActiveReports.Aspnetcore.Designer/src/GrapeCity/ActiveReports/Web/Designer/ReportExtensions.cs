/*
 * Converts page (RDL) and section (RPX) report models to and from in-memory streams, in JSON and
 * in XML. JSON saving goes through the report JSON serializers and returns a fresh MemoryStream
 * over the written bytes. XML saving writes through one shared set of writer settings and rewinds
 * the same stream before returning it. Loading reads RDL XML through the persistence filter,
 * resolving resources through a caller-supplied callback and upgrading section-less layouts. It
 * reads RPX XML with DTD processing prohibited.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Provides extension methods for <see cref="GrapeCity.ActiveReports.PageReportModel.Report"/> and
    /// <see cref="GrapeCity.ActiveReports.SectionReport"/> that allow to serialize them into the
    /// <see cref="Stream"/> in XML and JSON.
    /// </summary>
    public static class ReportExtensions
    {
        internal static Stream ToJsonStream(this Report report)
        {
            var reportStream = new MemoryStream();
            ReportJsonSerializer.Save(report, reportStream);
            // Copying ToArray into a new MemoryStream gives a stream positioned at zero whose
            // length equals the serialized size, without rewinding the stream the serializer wrote
            // to.
            return new MemoryStream(reportStream.ToArray());
        }

        internal static Stream ToJsonStream(this SectionReport report)
        {
            var reportStream = new MemoryStream();
            ReportJsonSerializer2.SaveReportToJson(report, reportStream);
            return new MemoryStream(reportStream.ToArray());
        }

        internal static async Task<Report> LoadRdlJson(this StreamReader reader)
        {
            // The whole reader is read into one string before deserializing, so the full JSON body
            // is held in memory at once.
            return ReportJsonSerializer.Deserialize(await reader.ReadToEndAsync());
        }

        internal static async Task<SectionReport> LoadRpxJson(this Stream stream)
        {
            return await ReportJsonSerializer2.LoadReportFromJsonAsync(stream);
        }

        internal static Report LoadRdlXml(this StreamReader reader, GetResourceFn getResource)
        {
            var resourceLocator = new CustomResourceLocator(getResource);
            var report = PersistenceFilter.Load(reader, resourceLocator);
            // A report that is neither fixed-page nor already split into sections is upgraded, so
            // it comes back in sectioned form. Fixed-page reports, and reports with one or more
            // sections, pass through unchanged.
            if (!report.IsFixedPageReport && report.ReportSections.Count == 0)
                report.Upgrade();
            return report;
        }

        internal static SectionReport LoadRpxXml(this Stream report)
        {
            var sectionReport = new SectionReport();
            // With DTD processing prohibited, an XML body that carries a DOCTYPE makes XmlReader
            // throw instead of processing its declarations.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
            using (var xmlReader = XmlReader.Create(report, settings))
            {
                sectionReport.LoadLayout(xmlReader);
                return sectionReport;
            }
        }

        /// <summary>
        /// Adapts the GetResourceFn callback to the persistence layer's resource lookup. A null
        /// stream becomes the default Resource; any other stream is paired with a Uri built from
        /// the resource name, which may be relative or absolute.
        /// </summary>
        private class CustomResourceLocator : ResourceLocator
        {
            private readonly GetResourceFn _getResource;

            public CustomResourceLocator(GetResourceFn getResource)
            {
                _getResource = getResource;
            }

            public override Resource GetResource(ResourceInfo resourceInfo)
            {
                var stream = _getResource(resourceInfo);
                return stream == null ? default : new Resource(stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
            }
        }

        /// <summary>
        /// Shared by both ToXmlStream overloads. CloseOutput false keeps the MemoryStream open
        /// after the using block disposes the writer, so the stream can still be rewound and
        /// returned.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            CloseOutput = false,
            Encoding = System.Text.Encoding.UTF8,
            Indent = true,
            IndentChars = "\t"
        };

        public static Stream ToXmlStream(this Report report)
        {
            var reportStream = new MemoryStream();
            using (var writer = XmlWriter.Create(reportStream, WriterSettings))
            {
                new PersistenceFilter(ReportComponentFactory.Instance, report, new DefaultResourceLocator())
                    .SerializeRoot(report, writer);
                // Flushing pushes the buffered XML into the MemoryStream before the writer is
                // disposed and the stream is rewound for callers.
                writer.Flush();
            }

            reportStream.Seek(0, SeekOrigin.Begin);
            return reportStream;
        }

        public static Stream ToXmlStream(this SectionReport report)
        {
            var reportStream = new MemoryStream();
            using (var writer = XmlWriter.Create(reportStream, WriterSettings))
            {
                report.SaveLayout(writer);
                writer.Flush();
            }

            reportStream.Seek(0, SeekOrigin.Begin);
            return reportStream;
        }
    }
}

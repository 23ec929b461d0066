/*
 * Converts report definitions between object models and JSON or XML streams, for both the
 * RDL-style Report and the SectionReport models. Save methods write into a MemoryStream and hand
 * it back positioned at the start for the caller to read and dispose. Load methods read a stream
 * or reader into a report. RDL XML loading resolves referenced resources through a caller-supplied
 * function wrapped in a ResourceLocator. A loaded report that is not a fixed-page report and has
 * no sections is upgraded.
 */
using System;
using System.IO;
using System.Text.Json;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Json;
using GrapeCity.ActiveReports.Rdl.Persistence;
using System.Xml;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Aspnet.Designer.Support;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Web.Viewer;

namespace GrapeCity.ActiveReports.Web.Designer
{
    /// <summary>
    /// Provides extension methods for reports
    /// </summary>
    public static class ReportExtensions
    {
        internal static Stream ToJsonStream(this Report report)
        {
            var ms = new MemoryStream();
            ReportJsonSerializer.Save(report, ms);
            // Copying the bytes gives a new stream positioned at 0, separate from the one the
            // serializer wrote to.
            return new MemoryStream(ms.ToArray());
        }

        internal static Stream ToJsonStream(this SectionReport report)
        {
            var ms = new MemoryStream();
            ReportJsonBridge.SaveReportToJson(report, ms);
            return new MemoryStream(ms.ToArray());
        }

        internal static async Task<Report> LoadRdlJson(this StreamReader reader)
        {
            // The whole reader is consumed as text before deserializing.
            var content = await reader.ReadToEndAsync().ConfigureAwait(false);
            var report = ReportJsonSerializer.Deserialize(content);
            return report;
        }

        internal static async Task<SectionReport> LoadRpxJson(this Stream stream)
        {
            return await ReportJsonBridge.LoadReportFromJsonAsync(stream);
        }

        internal static Report LoadRdlXml(this StreamReader reader, GetResourceFn getResource)
        {
            var locator = new CustomResourceLocator(getResource);
            var report = PersistenceFilter.Load(reader, locator, false);
            // Only a report that is not a fixed-page report and has no sections is upgraded;
            // others are returned as loaded.
            if (!report.IsFixedPageReport
                && report.ReportSections.Count == 0
            )
            {
                report.Upgrade();
            }
            return report;
        }

        internal static SectionReport LoadRpxXml(this Stream report)
        {
            var section = new SectionReport();
            // A DOCTYPE in the layout raises XmlException, which is not caught here and reaches
            // the caller.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
            using (var rdr = XmlReader.Create(report, settings))
            {
                section.LoadLayout(rdr);
                return section;
            }
        }

        /// <summary>
        /// CloseOutput false keeps the MemoryStream open after the writer is disposed so it can be
        /// returned. With Encoding.UTF8 the writer also emits a UTF-8 byte order mark.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            CloseOutput = false,
            Encoding = Encoding.UTF8,
            Indent = true,
            IndentChars = "\t",
        };

        /// <summary>
        /// Saves the report definition to XML.
        /// </summary>
        /// <param name="report">The <see cref="Report"/> instance to save.</param>
        /// <returns>Stream containing XML definition of the specified <see cref="Report"/> instance.</returns>
        public static Stream ToXmlStream(this Report report)
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, WriterSettings))
            {
                new PersistenceFilter(
                        ReportComponentFactory.Instance,
                        report,
                        new DefaultResourceLocator(),
                        null,
                        false)
                    .SerializeRoot(report, writer);
                // Flushing before the stream is rewound ensures all buffered XML is in the stream.
                writer.Flush();
            }
            // The stream is rewound so callers read the XML from its first byte.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Saves the report definition to XML.
        /// </summary>
        /// <param name="report">The <see cref="SectionReport"/> instance to save.</param>
        /// <returns>Stream containing XML definition of the specified <see cref="SectionReport"/> instance.</returns>
        public static Stream ToXmlStream(this SectionReport report)
        {
            var stream = new MemoryStream();
            using (var writer = XmlWriter.Create(stream, WriterSettings))
            {
                report.SaveLayout(writer);
                writer.Flush();
            }
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        private class CustomResourceLocator : ResourceLocator
        {
            private readonly GetResourceFn _getResource;

            public CustomResourceLocator(GetResourceFn getResource)
            {
                _getResource = getResource;
            }

            /// <summary>
            /// A null stream from the delegate returns default instead of a Resource. The name is
            /// accepted as a relative or absolute Uri.
            /// </summary>
            public override Resource GetResource(ResourceInfo resourceInfo)
            {
                var stream = _getResource(resourceInfo);
                return stream is null ? default : new Resource(stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
            }
        }
    }
}

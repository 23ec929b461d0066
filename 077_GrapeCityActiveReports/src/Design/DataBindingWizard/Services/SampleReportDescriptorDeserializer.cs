/*
 * Loads the sample-report list from an XML descriptor file in the given root directory and turns
 * each Report element into a SampleReportDescriptor with absolute file and thumbnail paths. The
 * nested SampleReports and Report classes give XmlSerializer the document shape; reading or
 * parsing errors reach the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    public static class SampleReportDescriptorDeserializer
    {
        public static IEnumerable<SampleReportDescriptor> Deserialize(string sampleReportRootDirectory)
        {
            var serializer = new XmlSerializer(typeof(SampleReports));
            // FullName makes a relative root absolute against the current directory, so the
            // descriptor file and every report path resolve against the same base.
            var fileInfo = new FileInfo(sampleReportRootDirectory ?? string.Empty);

            using (var reader = XmlReader.Create(Path.Combine(
                fileInfo.FullName,
                DataBindingWizardResources.SampleReportsDescriptorFile)))
            {
                var reports = (serializer.Deserialize(reader) as SampleReports).Reports;
                // Path.Combine returns the second part unchanged when it is already rooted; the
                // projection is lazy and runs on each enumeration.
                return reports.Select(report => new SampleReportDescriptor(
                    path: Path.Combine(fileInfo.FullName, report.FilePath),
                    name: report.Name,
                    description: report.Description,
                    id: report.Id,
                    thumbnailPath: Path.Combine(fileInfo.FullName, report.Thumbnail)));
            }
        }

        public class SampleReports
        {
            [XmlElement("Report")]
            public List<Report> Reports { get; set; }
        }

        /// <summary>
        /// Id, FilePath and Thumbnail bind from attributes, while Name and Description bind from
        /// child elements.
        /// </summary>
        public class Report
        {
            [XmlAttribute]
            public string Id { get; set; }

            [XmlAttribute]
            public string FilePath { get; set; }

            [XmlAttribute]
            public string Thumbnail { get; set; }

            [XmlElement]
            public string Description { get; set; }

            [XmlElement]
            public string Name { get; set; }
        }
    }
}

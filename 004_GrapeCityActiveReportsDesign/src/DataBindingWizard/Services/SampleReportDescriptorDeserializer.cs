namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Helper class for deserializing sample report descriptors.
    /// </summary>
    public static class SampleReportDescriptorDeserializer
    {
        /// <summary>
        /// Reads the sample reports descriptor file under the given root and maps each Report entry
        /// to a descriptor whose FilePath and Thumbnail are resolved against the root's full path.
        /// A null root is treated as empty, which resolves against the current working directory.
        /// </summary>
        public static IEnumerable<SampleReportDescriptor> Deserialize(string sampleReportRootDirectory)
        {
            var serializer = new XmlSerializer(typeof(SampleReports));

            var rootInfo = new FileInfo(sampleReportRootDirectory ?? string.Empty);

            // The reader is disposed when this block exits, but Select is lazy. Deserialization
            // has already completed here, so the returned sequence only projects the in-memory
            // list.
            using (var reader = XmlReader.Create(Path.Combine(rootInfo.FullName, DataBindingWizardResources.SampleReportsDescriptorFile)))
            {
                // The cast yields null if the root element does not map to SampleReports, and
                // Reports is null when no Report element exists. Both end in a
                // NullReferenceException, the first here and the second when the sequence is
                // enumerated.
                var reports = (serializer.Deserialize(reader) as SampleReports).Reports;
                return reports.Select(
                    x => new SampleReportDescriptor(
                        Path.Combine(rootInfo.FullName, x.FilePath),
                        x.Name,
                        x.Description,
                        x.Id,
                        Path.Combine(rootInfo.FullName, x.Thumbnail)));
            }
        }

        /// <summary>
        /// Class represents &lt;SampleReports&gt; tag in XML file for deserialization.
        /// </summary>
        public class SampleReports
        {
            /// <summary>
            /// Gets or sets the &lt;Report&gt; tag in XML file for deserialization.
            /// </summary>
            [XmlElement("Report")]
            public List<Report> Reports { get; set; }
        }

        /// <summary>
        /// Class represents &lt;Report&gt; tag in XML file for deserialization.
        /// </summary>
        public class Report
        {
            /// <summary>
            /// Gets or sets the Id attribute of the &lt;Report&gt; tag.
            /// </summary>
            [XmlAttribute]
            public string Id { get; set; }

            /// <summary>
            /// Gets or sets the FilePath attribute of the &lt;Report&gt; tag.
            /// </summary>
            [XmlAttribute]
            public string FilePath { get; set; }

            /// <summary>
            /// Gets or sets the Thumbnail attribute of the &lt;Report&gt; tag.
            /// </summary>
            [XmlAttribute]
            public string Thumbnail { get; set; }

            /// <summary>
            /// Gets or sets the &lt;Description&gt; tag in XML file for deserialization.
            /// </summary>
            [XmlElement]
            public string Description { get; set; }

            /// <summary>
            /// Gets or sets the &lt;Name&gt; tag in XML file for deserialization.
            /// </summary>
            [XmlElement]
            public string Name { get; set; }
        }
    }
}

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Helper class for deserializing sample report categories descriptors.
    /// </summary>
    public static class SampleReportCategoryDescriptorDeserializer
    {
        /// <summary>
        /// Deserialize sample report categories descriptors.
        /// </summary>
        /// <param name="sampleReportRootDirectory">The sample report root directory.</param>
        /// <returns>Sample report categories IEnumerable&lt;CategoryDescriptor&gt;.</returns>
        public static IEnumerable<CategoryDescriptor> Deserialize(string sampleReportRootDirectory)
        {
            // Unlike the report deserializer, the root is passed straight to Path.Combine, so a
            // null root throws here instead of being treated as empty.
            var serializer = new XmlSerializer(typeof(Categories));
            using (var reader = XmlReader.Create(Path.Combine(sampleReportRootDirectory, DataBindingWizardResources.CategoriesDescriptorFile)))
            {
                // Throws if the root element does not map to Categories. With no Category elements
                // the list is null, and enumerating the result then throws.
                var categoryList = (serializer.Deserialize(reader) as Categories).CategoryList;
                // Only the Name attribute is carried over; the sequence is lazy but reads only the
                // already deserialized list.
                return categoryList.Select(x => new CategoryDescriptor { Name = x.Name });
            }
        }

        /// <summary>
        /// Class represents &lt;Categories&gt; tag in XML file for deserialization.
        /// </summary>
        public class Categories
        {
            /// <summary>
            /// Gets or sets the &lt;Category&gt; tag in XML file for deserialization.
            /// </summary>
            [XmlElement("Category")]
            public List<Category> CategoryList { get; set; }
        }

        /// <summary>
        /// Class represents &lt;Category&gt; tag in XML file for deserialization.
        /// </summary>
        public class Category
        {
            /// <summary>
            /// Gets or sets the Name attribute of the &lt;Category&gt; tag in XML file.
            /// </summary>
            [XmlAttribute]
            public string Name { get; set; }
        }
    }
}

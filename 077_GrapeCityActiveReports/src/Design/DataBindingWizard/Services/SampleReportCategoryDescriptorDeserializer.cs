/*
 * Loads the sample-report category list from an XML descriptor file in the given root directory
 * and yields one CategoryDescriptor per Category element, holding only its Name. XmlSerializer
 * maps the document root onto Categories and each repeated Category element onto CategoryList; I/O
 * and XML errors reach the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services
{
    public static class SampleReportCategoryDescriptorDeserializer
    {
        public static IEnumerable<CategoryDescriptor> Deserialize(string sampleReportRootDirectory)
        {
            var serializer = new XmlSerializer(typeof(Categories));
            
            using (var reader = XmlReader.Create(Path.Combine(
                sampleReportRootDirectory,
                DataBindingWizardResources.CategoriesDescriptorFile)))
            {
                var categories = (serializer.Deserialize(reader) as Categories).CategoryList;
                // The document is fully read before the reader closes; this Select is deferred and
                // runs again on each enumeration.
                return categories.Select(category => new CategoryDescriptor()
                {
                    Name = category.Name
                });
            }
        }

        public class Categories
        {
            [XmlElement("Category")]
            public List<Category> CategoryList { get; set; }
        }

        public class Category
        {
            [XmlAttribute]
            public string Name { get; set; }
        }
    }
}

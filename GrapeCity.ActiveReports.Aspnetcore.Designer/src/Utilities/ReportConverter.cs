namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Utilities
{
    using System;
    using System.IO;

    using GrapeCity.ActiveReports.PageReportModel;
    using GrapeCity.ActiveReports.Rdl.Json;
    using GrapeCity.ActiveReports.Rdl.Persistence;

    using Xml = System.Xml;

    ///<summary>
    ///Provides methods for converting .rdlx-json to .rdlx and vice versa.
    ///</summary>
    [Obsolete("This is obsolete and will be removed in the next version")]
    public static class ReportConverter
    {
        ///<summary>
        ///Converts .rdl (Xml format) into .rdlx-json content.
        ///</summary>
        ///<param name="report">Report document to convert.</param>
        ///<returns>Converts a page report from an RDL (XML) file to a page report in RDLX JSON format.</returns>
        public static byte[] ToJson(Report report)
        {
            // The whole serialized report is buffered in memory before it is returned as a byte
            // array.
            using (var ms = new MemoryStream())
            {
                ReportJsonSerializer.Save(report, ms);
                ms.Flush();
                return ms.ToArray();
            }
        }

        ///<summary>
        ///Converts .rdlx-json content into .rdl (Xml format).
        ///</summary>
        ///<param name="report">Report document to convert.</param>
        ///<returns>Converts a page report from an RDL (XML) file to a page report in XML format.</returns>
        public static byte[] ToXml(Report report)
        {
            // Default settings give output without indentation.
            var settings = new Xml.XmlWriterSettings();
            return SerializeToXml(report, settings);
        }

        internal static byte[] ToXml(Report report, bool isTemporary)
        {
            var settings = new Xml.XmlWriterSettings();
            // Temporary output stays compact; saved output is indented with tabs so it can be
            // read.
            if (!isTemporary)
            {
                settings.Indent = true;
                settings.IndentChars = "\t";
            }

            return SerializeToXml(report, settings);
        }

        private static byte[] SerializeToXml(Report report, Xml.XmlWriterSettings settings)
        {
            using (var ms = new MemoryStream())
            using (var xw = Xml.XmlWriter.Create(ms, settings))
            {
                // Uses the default resource locator; the last argument is passed as null.
                var filter = new PersistenceFilter(ReportComponentFactory.Instance, report, new DefaultResourceLocator(), null);
                filter.SerializeRoot(report, xw);
                // The writer must be flushed before ToArray, or buffered XML would be missing from
                // the result.
                xw.Flush();
                return ms.ToArray();
            }
        }


        ///<summary>
        ///Converts .rdlx-json content into report.
        ///</summary>
        ///<param name="content">Content in RDLX JSON format.</param>
        ///<returns>Converts a page report from an RDLX JSON file to a page report structure.</returns>
        public static Report FromJson(byte[] content)
        {
            // StreamReader detects a byte order mark and otherwise decodes as UTF-8.
            using (var ms = new MemoryStream(content))
            using (var reader = new StreamReader(ms))
                return ReportJsonSerializer.Deserialize(reader.ReadToEnd());
        }

        ///<summary>
        ///Converts .rdl (Xml format) content into report.
        ///</summary>
        ///<param name="content">Content in .rdl XML format.</param>
        ///<param name="resourceLocator">Optional resource locator for external resources. The default resource locator will be used if null.</param>
        ///<returns>Converts a page report from an RDL (XML) file to a page report structure.</returns>
        public static Report FromXML(byte[] content, ResourceLocator resourceLocator = null)
        {
            // A null resourceLocator is passed on unchanged to PersistenceFilter.Load.
            using(var ms = new MemoryStream(content))
            using (var reader = new StreamReader(ms))
                return PersistenceFilter.Load(reader, resourceLocator);
        }
	}
}

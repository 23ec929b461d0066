/*
 * Turns report XML into a Report object and a Report back into XML through surrogates looked up
 * from an ImportManager. Reading opens text or a file and takes the root element's namespace. It
 * builds a manager for that namespace, wraps the reader, and checks that the root is a namespaced
 * report element before the matching surrogate reads it. Writing builds a manager whose namespace
 * depends on whether the report has sections, then lets the "Report" surrogate write it.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Import;

namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
    /// <summary>
    /// Converts a Report into or from an Xml string
    /// </summary>
    internal sealed class ReportSerializer
    {
        /// <summary>
        /// Handed to every ImportManager this serializer creates. It is null when the parameterless
        /// constructor is used.
        /// </summary>
        private readonly IReportComponentFactory _componentFactory;
        /// <summary>
        /// Passed only to the manager used for reading. It stays null unless the three-argument
        /// constructor is used.
        /// </summary>
        private readonly ImportOptions _import;

        /// <summary>
        /// If true, the report is converted from a legacy report file - rdlx
        /// </summary>
        private bool _isConvertedFromLegacyReport;

        #region Serializers
        public ReportSerializer()
            : this(null)
        {
        }

        public ReportSerializer(IReportComponentFactory componentFactory)
        {
            _componentFactory = componentFactory;
        }

        public ReportSerializer(IReportComponentFactory componentFactory, ImportOptions import)
        {
            _componentFactory = componentFactory;
            _import = import;
        }

        public bool IsConvertedFromLegacyReport
        {
            get { return _isConvertedFromLegacyReport; }
            set { _isConvertedFromLegacyReport = value; }
        }

        /// <summary>
        /// Expects the reader to be positioned on the root element. The name check, namespace check
        /// and surrogate lookup must all pass, otherwise a PersistenceException is thrown.
        /// </summary>
        internal Report ReadRoot(ImportManager manager, RdlXmlReader reader)
        {
            if (manager == null)
                throw new ArgumentNullException(nameof(manager));
            if (reader == null)
                throw new ArgumentNullException(nameof(reader));
            if (!reader.IsStartElement())
                throw new ArgumentException("Must be positioned on a start element to begin.", nameof(reader));
            // The name is compared in lower case, so "Report" and "REPORT" both pass.
            if (reader.Name.ToLower(CultureInfo.InvariantCulture) != "report")
            {
                throw new PersistenceException(PersistenceException.ErrorCodes.UnrecognizedFileFormat, Resources.ReportIsNotXmlDocument);
            }

            object root = null;
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element)
            {
                // A root element without a namespace is rejected, because the surrogate is looked
                // up by name and namespace together.
                if (reader.NamespaceURI.Length == 0)
                {
                    throw new PersistenceException(PersistenceException.ErrorCodes.MissingNamespaceURI, Resources.InvalidReport_NamespaceNotFound);
                }
                var surrogate = manager.Surrogates.GetSurrogate(reader.LocalName, reader.NamespaceURI, true);
                root = surrogate.Read(reader);
            }

            // The flag is only ever raised here, never reset. A reused serializer stays marked
            // once any read report was converted.
            if (manager.IsConvertedFromLegacyReport)
                IsConvertedFromLegacyReport = true;

            return (Report)root;
        }

        public Report DeserializeRoot(TextReader textReader)
        {
            if (textReader == null)
                throw new ArgumentNullException(nameof(textReader));
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are refused and no external resolver is used while parsing. CloseInput false
            // leaves the caller's TextReader open after the XmlReader is disposed.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            settings.CloseInput = false;

            using (XmlReader reader = XmlReader.Create(textReader, settings))
            {
                var ns = string.Empty;
                // With no start element the namespace stays empty, and ReadRoot then throws
                // because the reader is not on a start element.
                if (reader.IsStartElement())
                    ns = reader.NamespaceURI;

                ImportManager manager = new ImportManager(_componentFactory, ns, null, null, _import);
                RdlXmlReader wrapper = new RdlXmlReader(reader, manager);

                return ReadRoot(manager, wrapper);
            }
        }

        public Report DeserializeRoot(FileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            using (TextReader tr = new StreamReader(file.OpenRead()))
            {
                return DeserializeRoot(tr);
            }
        }

        public bool SerializeRoot(Report reportRoot, FileInfo file)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            if (reportRoot == null)
                throw new ArgumentNullException(nameof(reportRoot));
            // FileMode.Create overwrites an existing file. Output is UTF-8, indented with one tab
            // per level.
            XmlTextWriter w = new XmlTextWriter(file.Open(FileMode.Create), Encoding.UTF8);
            w.Formatting = Formatting.Indented;
            w.Indentation = 1;
            w.IndentChar = '\t';
            w.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            SerializeRoot(reportRoot, w);
            w.Close();
            return true;
        }

        public void SerializeRoot(Report report, XmlWriter writer)
        {
            var ns = string.Empty;
            // A report with at least one section is written under the Ar2023_08 namespace. A
            // report without sections gets an empty namespace.
            if (report.ReportSections.Count > 0)
                ns = NamespaceResolver.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08);

            ImportManager dummyManager = new ImportManager(_componentFactory, ns, null, null, null);

            string rootname = "Report";
            dummyManager.Surrogates.GetSurrogate(rootname, dummyManager.NamespaceUri, true).Write(report, writer);
        }
        #endregion
    }
}

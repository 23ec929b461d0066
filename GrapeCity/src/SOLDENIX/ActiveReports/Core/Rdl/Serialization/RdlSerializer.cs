using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Import;
using GrapeCity.ActiveReports.Rdl.Persistence;
using ReportDef = GrapeCity.ActiveReports.PageReportModel.Report;
using IReportComponentFactory = GrapeCity.ActiveReports.IReportComponentFactory;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	internal sealed class RdlSerializer
	{
		private readonly IReportComponentFactory componentFactory;
		private readonly ImportOptions importOptions;

		public RdlSerializer() : this(null) { }
		public RdlSerializer(IReportComponentFactory componentFactory) { this.componentFactory = componentFactory; }
		public RdlSerializer(IReportComponentFactory componentFactory, ImportOptions import) { this.componentFactory = componentFactory; this.importOptions = import; }

		/// <summary>
		/// Needs the reader to sit on a start element named "report", in any letter case, that has
		/// a namespace. The surrogate registered for that name and namespace reads the body.
		/// </summary>
		internal ReportDef ReadReport(RdlSerializationContext manager, RdlXmlReader reader)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");
			if (reader == null)
				throw new ArgumentNullException("reader");
			if (!reader.IsStartElement())
				throw new ArgumentException("Must be positioned on a start element to begin.", "reader");
			if (reader.Name.ToLower(CultureInfo.InvariantCulture) != "report")
				throw new PersistenceException(
					PersistenceException.ErrorCodes.UnrecognizedFileFormat,
					Resources.bpvu);

			object rd = null;
			reader.MoveToContent();
			if (reader.NodeType == XmlNodeType.Element)
			{
				if (reader.NamespaceURI.Length == 0)
					throw new PersistenceException(
						PersistenceException.ErrorCodes.MissingNamespaceURI,
						Resources.bptv);

				rd = manager.Surrogates.GetSurrogate(reader.LocalName, reader.NamespaceURI, true).Read(reader);
			}

			// Stays null if MoveToContent did not stop on an element.
			return (ReportDef)rd;
		}

		/// <summary>
		/// Read a report definition from a TextReader.
		/// </summary>
		/// <param name="textReader">The TextReader containing the report definition.</param>
		/// <returns>A ReportDefinition instance.</returns>
		/// <exception cref="ArgumentNullException">The text reader is null.</exception>
		public ReportDef DeserializeRoot(TextReader textReader)
		{
			if (textReader == null)
				throw new ArgumentNullException("textReader");

			var xtr = new XmlTextReader(textReader);
			// A null resolver stops the reader from fetching external DTDs or entities while
			// parsing.
			xtr.XmlResolver = null;
			string ns = string.Empty;
			// The root element's namespace, or empty when there is none, decides which surrogates
			// the context offers.
			if (xtr.IsStartElement())
				ns = xtr.NamespaceURI;

			var man = new RdlSerializationContext(this.componentFactory, ns, null, null, importOptions);
			var rdr = new RdlXmlReader(xtr, man);
			return ReadReport(man, rdr);
		}

		/// <summary>
		/// Read a report definition from a file.
		/// </summary>
		/// <param name="file">The file containing the report definition.</param>
		/// <returns>A <see cref="Report" /> instance.</returns>
		/// <exception cref="ArgumentNullException">The file is null.</exception>
		public ReportDef DeserializeRoot(FileInfo file)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			// Disposing the StreamReader also closes the file stream.
			using (TextReader treader = new StreamReader(file.OpenRead()))
				return DeserializeRoot(treader);
		}

		/// <summary>
		/// Save the RDL to a file.
		/// </summary>
		/// <param name="reportRoot">The <see cref="Report" /> to save to the file.</param>
		/// <param name="file">The file into which to save the RDL.</param>
		/// <returns>True on success; False on failure.</returns>
		/// <exception cref="ArgumentNullException">One of the arguments is null.</exception>
		public bool SerializeRoot(Report reportRoot, FileInfo file)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			if (reportRoot == null)
				throw new ArgumentNullException("reportRoot");

			// Create the XmlTextWriter.
			XmlTextWriter xmlWriter = new XmlTextWriter(file.Open(FileMode.Create), Encoding.UTF8);

			// Use indenting for readability.
			xmlWriter.Formatting = Formatting.Indented;
			// One tab per nesting level.
			xmlWriter.Indentation = 1;
			xmlWriter.IndentChar = '\t';

			// Write the XML declaration.
			xmlWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");

			// Serialize and output the XML report data.
			SerializeRoot(reportRoot, xmlWriter);

			// Flush and close the file.
			xmlWriter.Close();

			// Always true here, since failures surface as exceptions. The writer is not closed if
			// serialization throws.
			return true;
		}

		/// <summary>
		/// Serialize the report definition to an XmlWriter.
		/// </summary>
		/// <param name="report">The report definition object.</param>
		/// <param name="writer">Where to write the object.</param>
		public void SerializeRoot(Report report, System.Xml.XmlWriter writer)
		{
			// Reports with sections are written with the Ar2023_08 namespace. Others get an empty
			// URI and rely on the context's default surrogate.
			var nsuri = string.Empty;

			if (report.ReportSections.Count > 0)
				nsuri = ReportSchemas.GetRdlNamespaceUri(NamespaceUriIdentifier.Ar2023_08);

			var manager = new RdlSerializationContext(this.componentFactory, nsuri, null, null, null);
			var surr = manager.Surrogates.GetSurrogate("Report", manager.NamespaceUri, true);
			surr.Write(report, writer);
		}
	}
}

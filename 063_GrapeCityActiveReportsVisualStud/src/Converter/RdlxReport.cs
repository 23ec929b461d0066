/*
 * Rewrites type-name prefixes inside the Code elements of a report XML file. Modify loads the file
 * with DTD processing prohibited and no resolver. It then replaces two namespace prefixes in each
 * Code element found directly under a top-level node and saves the document back to the same path
 * in the configured encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class RdlxReport : IConvertableProjectItem
	{
		private readonly string _fileName;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		private readonly Encoding _encodingToWrite;
		private readonly int _defaultCodepage;

		public RdlxReport(string fileName, string projectName, string projectFilePath, string projectKind, Encoding encodingToWrite, int defaultCodepage)
		{
			_fileName = fileName;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_encodingToWrite = encodingToWrite;
			_defaultCodepage = defaultCodepage;
		}

		public void Dispose()
		{

		}

		public string GetDisplayName()
		{
			return _fileName;
		}

		public bool CanBeSkipped => true;

		public string ProjectName => _projectName;

		public string ProjectFilePath => _projectFilePath;

		public string ProjectKind => _projectKind;

		public string MainFile => _fileName;
		public IList<string> ChildFiles => new string[0];

		public bool Modify(IConversionContext context, CancellationToken ct = default)
		{
			var xmlDocument = new XmlDocument();
			// Prohibit makes loading throw if the file contains a DTD, and the null resolver stops
			// external resources from being fetched.
			var xmlReaderSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

			using (var file = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var streamReader = CreateStreamReader(file))
			using (var reader = XmlReader.Create(streamReader, xmlReaderSettings))
			{
				xmlDocument.Load(reader);
				foreach (XmlNode node1 in xmlDocument.ChildNodes)
				{
					foreach (XmlNode node2 in node1.ChildNodes)
					{
						// Only children of top-level nodes are checked, so a Code element nested
						// deeper stays unchanged. The name comparison is exact and case-sensitive.
						if (node2.Name != "Code")
						{
							continue;
						}
							
						// Setting InnerText replaces all child nodes of the element with a single
						// text node.
						node2.InnerText = ProcessContent(node2.InnerText);
					}
				}
			}

			{
				// Saving happens only after the read stream is closed, because the writer targets
				// the same path.
				var path = _fileName;
				// Entitize writes line breaks in text as character references, so they are not
				// normalized when the file is read again.
				var xmlWriterSettings = new XmlWriterSettings
				{
					NewLineHandling = NewLineHandling.Entitize,
					Encoding = _encodingToWrite
				};
				using var xmlWriter = XmlHelper.CreateXmlWriter(path, xmlWriterSettings);
				xmlDocument.Save(xmlWriter);
			}
			return true;
		}

		/// <summary>
		/// The encoding is chosen in this order: a byte order mark lets the reader detect it from
		/// the mark, content recognized as UTF-8 is read as UTF-8, and anything else uses the code
		/// page given to the constructor.
		/// </summary>
		private StreamReader CreateStreamReader(Stream stream)
		{
			if (EncodingHelper.IsFileBOMExist(stream))
				return new StreamReader(stream, Encoding.UTF8, true);
			if (EncodingHelper.IsUTF8Encoding(stream))
				return new StreamReader(stream, new UTF8Encoding(false), false);
			return new StreamReader(stream, Encoding.GetEncoding(_defaultCodepage), false);
		}

		/// <summary>
		/// These are two ordinal string replacements on non-overlapping prefixes. Whatever follows
		/// a prefix is kept, so ReportObjectModel.Field keeps its .Field ending.
		/// </summary>
		private string ProcessContent(string content)
		{
			return content.Replace("CalroRenamics.Reports.Expressions.Remote.GlobalDataTypes.", "GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.")
				.Replace("CalroRenamics.Reports.ReportObjectModel.", "GrapeCity.ActiveReports.PageReportModel.");
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Export.Text.Page
{
	/// <summary>
	/// All of the export methods for XmlExport are static methods.
	/// </summary>
	public static class XmlExport
	{
		public static void Export(IReport report, TextWriter writer,  XmlExportSettings settings = null)
		{
			Export(report, writer, CancellationToken.None, settings);
		}

		public static void Export(IReport report, TextWriter writer, CancellationToken cancel,  XmlExportSettings settings = null)
		{
            if (settings == null)
                settings = new XmlExportSettings();
            try
            {
                // XslStylesheet holds the stylesheet text itself and defaults to an empty string,
                // so an empty value means no transform; a null value would fail here.
                if (settings.XslStylesheet.Length > 0)
                {
	                var xslTran = new XslCompiledTransform();
                    // Turn on the documentFunction Documentation says "For security reasons, this does not enable the document function. The ability to load document from Uri, is an optional feature of XslCompiledTransform."
                    // Not to use xml resolver we should give our transformer access to resources (documentFunction with href value as downloadable from network path) by enabling only the document function
                    var xsltSettings = new XsltSettings(true, false);
                    xslTran.Load(settings.XslStylesheet, xsltSettings, null);
                    byte[] document;
                    // The untransformed XML is first rendered into memory with the writer's
                    // encoding, then read back as input to the transform; the whole document is
                    // held in memory at once.
                    using (var stream = new TextXmlWriter(new MemoryStream(), writer.Encoding, false))
                    {
                        RenderReport(new XmlExportContext(stream, settings, cancel), report, null);
                        stream.Flush();
                        document = ((MemoryStream) stream.BaseStream).ToArray();
                    }
					using var memStream = new MemoryStream(document); 
                    // The intermediate document is parsed with DTDs prohibited and no resolver, so
                    // it cannot pull in external entities; character checks are off, as the writer
                    // turns characters XML cannot hold into character references.
                    using (var xmlrdr = XmlReader.Create(memStream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, CheckCharacters = false }))
                    {
                        var wrt = new TextXmlWriter(writer, settings.Formatted);                        
                        xslTran.Transform(xmlrdr, wrt);
                        wrt.Flush();
                    }
                }
                else
                {
                    var outStream = new TextXmlWriter(writer, settings.Formatted);
                    var context = new XmlExportContext(outStream, settings, cancel);
                    // Only the direct path writes an XML declaration; the transformed path leaves
                    // that to the stylesheet output.
                    context.Writer.WriteStartDocument();
                    RenderReport(context, report, null);
                    outStream.Flush();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// A null dataElementName falls back to the report's own DataElementName for the root
        /// element.
        /// </summary>
        internal static void RenderReport(XmlExportContext context, IReport report, string dataElementName)
        {
            if (dataElementName == null)
                dataElementName = report.DataElementName;

            context.Writer.WriteStartElement(dataElementName);

            if (report.DataSchema.Length > 0)
            {
                context.Writer.WriteAttributeString("xmlns", report.DataSchema);
            }

            if (!String.IsNullOrEmpty(report.Name))
            {
                context.Writer.WriteAttributeString("Name", report.Name);
            }

            // The cast assumes every IReport passed here is a ReportBase; any other implementation
            // throws InvalidCastException.
            var reportDefinition = (ReportBase) report;

            // Contents-only sections are rendered first in a separate pass, before any section is
            // written as its own element or inlined.
            foreach (var section in reportDefinition.VisibleReportSections.Where(x => x.DataElementOutput == DataElementOutput.ContentsOnly))
            {
	            context.RenderChildren(section.Body.ReportItems, true, false);
            }

            foreach (var section in reportDefinition.VisibleReportSections)
            {
                // Sections whose output is neither Output nor ContentsOnly are skipped entirely.
                switch (section.DataElementOutput)
                {
                    case DataElementOutput.Output:
                        context.Writer.WriteStartElement(section.DataElementName);
                        context.RenderChildren(section.Body.ReportItems, true, true);
                        context.Writer.WriteEndElement();
                        break;
                    case DataElementOutput.ContentsOnly:
                        context.RenderChildren(section.Body.ReportItems, false, true);
                        break;
                }
            }
            context.Writer.WriteEndElement();
            context.Writer.Flush();
        }
	}
}

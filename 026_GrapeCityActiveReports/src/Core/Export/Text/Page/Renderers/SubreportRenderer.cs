/*
 * Exports a subreport by opening an element for it and rendering its whole nested report inside it
 * through XmlExport.RenderReport, using the name "Report".
 */
using System;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class SubreportRenderer
      : ReportItemRendererBase
    {
		public override DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
		{
			// The hint returns Default without inspecting the item, so it does not depend on
			// whether a report is attached.
			return DataElementOutputResults.Default;
		}

		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			var subreport = (ISubreport)reportItem;

			if (subreport.Report == null)
			{
				return DataElementOutputResults.NoContent;
			}
			// The subreport's Name becomes the element name when DataElementName is null or empty.
			if( String.IsNullOrEmpty(subreport.DataElementName) )
			{
				context.Writer.WriteStartElement(subreport.Name);
			}
			else
			{
				context.Writer.WriteStartElement(subreport.DataElementName);
			}
			XmlExport.RenderReport( context, subreport.Report , "Report");
			context.Writer.WriteEndElement();
			return DataElementOutputResults.XmlElement;
		}
		public static readonly SubreportRenderer Instance = new SubreportRenderer();
    }
}

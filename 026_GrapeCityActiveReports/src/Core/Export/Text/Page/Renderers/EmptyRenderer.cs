/*
 * Renders nothing for an item and always reports NoContent. Its inherited hint calls Render, so
 * the hint is NoContent too.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class EmptyRenderer
      : ReportItemRendererBase
	{
		public override DataElementOutputResults Render(XmlExportContext context,IReportItem reportItem)
		{
			return DataElementOutputResults.NoContent;
		}
	}
}

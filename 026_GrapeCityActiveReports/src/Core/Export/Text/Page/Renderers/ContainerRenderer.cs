/*
 * Writes an item that holds other report items into the XML data export. The hint says whether the
 * item would yield an element, and Render can wrap the children, rendered through the context, in
 * one element named by the item's DataElementName.
 */
using System.Linq;
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class ContainerRenderer
      : ReportItemRendererBase
    {
		public override DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent;
			var container = reportItem as IReportItemContainer;
			if (container != null && container.ReportItems != null)
			{
                // The hint is XmlElement once the container has at least one child, without
                // rendering anything; cancellation is checked while the children are enumerated.
                if (container.ReportItems.WithCancellation(context.Cancel).Any())
                {
                    return DataElementOutputResults.XmlElement;
                }
            }
            return DataElementOutputResults.NoContent;
		}

		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent; // if the element should not be output into XML.

			var container = reportItem as IReportItemContainer;
			if (container == null)
				return DataElementOutputResults.NoContent;

			// The wrapper is written when the item itself or the context's render type is Output;
			// otherwise the children go straight into the current parent element.
			bool writeWrapper = reportItem.DataElementOutput == DataElementOutput.Output || context.RenderType == DataElementOutput.Output;
			DataElementOutputResults result = DataElementOutputResults.NoContent;
			if (writeWrapper)
			{
				context.Writer.WriteStartElement(reportItem.DataElementName);
				result |= DataElementOutputResults.XmlElement;
			}
			// Child flags are OR-ed in, so the result can report both the wrapper element and
			// whatever the children produced.
			result |= context.RenderChildren(container.ReportItems, true, true);
			if (writeWrapper)
			{
				context.Writer.WriteEndElement();
			}
			return result;
        }
		public static readonly ContainerRenderer Instance = new ContainerRenderer();
	}
}

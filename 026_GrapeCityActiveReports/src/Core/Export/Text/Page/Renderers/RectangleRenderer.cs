/*
 * Exports a rectangle's contained items, wrapping them in an element named by its DataElementName
 * when the item or the context's render type is Output.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class RectangleRenderer
      : ReportItemRendererBase
    {
		public override DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent;
			var container = reportItem as IReportItemContainer;
			// Unlike the container hint, a non-null but empty item collection still counts as
			// producing an element.
			if (container != null && container.ReportItems != null)
				return DataElementOutputResults.XmlElement;

			return DataElementOutputResults.NoContent;
		}

		public override DataElementOutputResults Render(XmlExportContext context, IReportItem reportItem)
        {
            // Direct cast: an item that is not an IRectangle throws instead of returning
            // NoContent.
            var rect = (IRectangle)reportItem;
            if (rect.DataElementOutput == DataElementOutput.NoOutput)
                return DataElementOutputResults.NoContent; // if the element should not be output into XML.

            bool writeWrapper = rect.DataElementOutput == DataElementOutput.Output || context.RenderType == DataElementOutput.Output;
            if (writeWrapper)
            {
                context.Writer.WriteStartElement(rect.DataElementName);
            }
            var result = context.RenderChildren(rect.ReportItems, true, true);
            if (writeWrapper)
            {
                context.Writer.WriteEndElement();
            }
            // When a wrapper is written, the children's flags are dropped and only XmlElement is
            // reported; without a wrapper, the children's combined result is passed through.
            return writeWrapper ? DataElementOutputResults.XmlElement : result;
        }
        public static readonly RectangleRenderer Instance = new RectangleRenderer();
    }
}

/*
 * Exports a part item by rendering the single report item it wraps. The hint predicts whether that
 * item becomes an element or an attribute without rendering it.
 */
using GrapeCity.ActiveReports.Export.Xml.Page;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Components.Interfaces;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal sealed class PartItemRenderer
      : ReportItemRendererBase
	{
		public override DataElementOutputResults GetRenderResultHint(XmlExportContext context, IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent;
			var partItem = reportItem as IPartItem;

            if (partItem?.ReportItem != null)
            {
				switch (partItem.ReportItem)
				{
					case ITextItem textItem:
						// Text items with ElementNormal style become elements and any other text
						// style an attribute; every non-text item is reported as an element.
						return textItem.DataElementStyle == DataElementStyle.ElementNormal ? DataElementOutputResults.XmlElement : DataElementOutputResults.XmlAttribute;
					default:
						return DataElementOutputResults.XmlElement;
				}
			}

			return DataElementOutputResults.NoContent;
		}

		public override DataElementOutputResults Render(XmlExportContext context, Extensibility.Rendering.Components.IReportItem reportItem)
		{
			if (reportItem.DataElementOutput == DataElementOutput.NoOutput)
				return DataElementOutputResults.NoContent;

			var part = reportItem as IPartItem;

			// A non-IPartItem is an error here, while the hint answers NoContent for the same
			// input.
			if (part == null)
				throw new System.Exception("IPartItem expected.");

			// The wrapped item goes through the context's child rendering inside a one-element
			// array; no wrapper element of its own is written.
			return context.RenderChildren(new Extensibility.Rendering.Components.IReportItem[] { part.ReportItem }, true, true);
		}

		public static readonly PartItemRenderer Instance = new PartItemRenderer();
	}
}

/*
 * Adapts a DrawTextLink canvas item by passing through its bounds and text, and reports it as a
 * hyperlink whose target is the item's Link.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class DrawTextLinkAdapter : CanvasItemAdapter<DrawTextLink>
	{
		public override RectangleF BoundsF => _canvasItem.Bounds;

		public override string Text => _canvasItem.Text;

		public override bool IsHyperLink => true;

		public override string Link => _canvasItem.Link;
	}
}

/*
 * Adapts a DrawText2 canvas item by passing its Bounds and Text straight through.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class DrawText2Adapter : CanvasItemAdapter<DrawText2>
	{
		public override RectangleF BoundsF => _canvasItem.Bounds;

		public override string Text => _canvasItem.Text;
	}
}

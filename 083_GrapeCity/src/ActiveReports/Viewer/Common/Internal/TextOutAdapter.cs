/*
 * Adapts a TextOut item using only its Location. The bounds start at that point with NaN width and
 * height.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal sealed class TextOutAdapter : CanvasItemAdapter<TextOut>
	{
		public override RectangleF BoundsF => new RectangleF(_canvasItem.Location, new SizeF(float.NaN, float.NaN));

		public override string Text => _canvasItem.Text;
	}
}

/*
 * Holds the drawing state for one page that is passed to renderers through IRenderContext. It
 * carries the target canvas, the page offset, a start and end position, the bounds and the
 * background color, plus a free tag slot.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal struct PageRenderContext : IRenderContext
	{
		public DrawCanvas page;
		public PointF pageOffset;
		public float startPos;
		public float endPos;
		public RectangleF bounds;
		public object tag;
		public Color backColor;

		public PageRenderContext(DrawCanvas page, PointF pageOffset, float startPos, float endPos, RectangleF bounds, Color backColor)
		{
			this.page = page;
			this.pageOffset = pageOffset;
			this.startPos = startPos;
			this.endPos = endPos;
			this.bounds = bounds;
			this.backColor = backColor;
			// A struct constructor must assign every field, and tag has no parameter, so it starts
			// as null.
			this.tag = null;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="PageRenderContext"/>.
		/// </summary>
		public override string ToString()
		{
			// Only the offset and the two positions are printed; bounds, color, canvas and tag are
			// left out.
			return "\r\nPageoffSet: " + pageOffset.ToString() + "\r\nStartPos: " + startPos.ToString() + "\r\nEndPos: " + endPos.ToString();
		}
	}
}

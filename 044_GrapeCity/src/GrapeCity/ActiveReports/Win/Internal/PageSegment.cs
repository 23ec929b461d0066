/*
 * Holds one render context for table drawing: a canvas plus its offset, start and end positions,
 * bounds and background color.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal struct PageSegment : Core.Document.JaldaFen.Table.IRenderContext
	{
		public DrawCanvas page;
		public PointF pageOffset;
		public float startPos;
		public float endPos;
		public RectangleF bounds;
		public Color backColor;
		public object tag;

		public PageSegment(DrawCanvas page, PointF pageOffset, float startPos, float endPos, RectangleF bounds, Color backColor)
		{
			this.page = page;
			this.pageOffset = pageOffset;
			this.startPos = startPos;
			this.endPos = endPos;
			this.bounds = bounds;
			this.backColor = backColor;
			// A struct constructor must assign every field, so tag starts as null.
			tag = null;
		}
		public override string ToString()
		{
			// Only the offset and positions are printed.
			return "\r\nPageoffSet: " + pageOffset.ToString() + "\r\nStartPos: " + startPos.ToString() + "\r\nEndPos: " + endPos.ToString();
		}
	}
}

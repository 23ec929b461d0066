/*
 * Mutable value type implementing IRenderContext that ties a DrawCanvas to an offset, a
 * start-to-end position range, bounds and a background color, plus a free tag left null by the
 * constructor. As a struct, assignment copies its fields.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal struct PageSegment : IRenderContext
	{
		public DrawCanvas  page;
		public PointF pageOffset;
		public float       startPos;
		public float       endPos;
		public RectangleF  bounds;
		public object      tag;
		public Color       backColor;

		public PageSegment(DrawCanvas page, PointF pageOffset, float startPos, float endPos, RectangleF bounds, Color backColor)
		{
			this.page       = page;
			this.pageOffset = pageOffset;
			this.startPos   = startPos;
			this.endPos     = endPos;
			this.bounds     = bounds;
			this.backColor  = backColor;
			tag = null;
		}
		public override string ToString()
		{
			// Each value starts on its own CRLF line; bounds, backColor, page and tag are left
			// out.
			return "\r\nPageoffSet: " + pageOffset +
				   "\r\nStartPos: " + startPos.ToString() +
				   "\r\nEndPos: " + endPos.ToString();
		}
	}
}

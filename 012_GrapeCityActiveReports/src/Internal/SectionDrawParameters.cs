/*
 * Immutable bundle of the geometry for drawing one section: page offset and width, start and end
 * draw positions, section height, and whether the section repeats. SectionDrawContext exposes
 * these through its own properties.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
	internal class SectionDrawParameters
	{
	    public readonly PointF PageOffset;
	    public readonly float PageWidth;
	    public readonly float DrawStartPos;
	    public readonly float DrawEndPos;
	    public readonly float SectionHeight;
	    public readonly bool IsRepeated;

		public SectionDrawParameters(PointF pageOffset, float pageWidth, float drawStartPos, float drawEndPos, float sectionHeight, bool isRepeated)
		{
			this.PageOffset = pageOffset;
			this.PageWidth = pageWidth;
			this.DrawStartPos = drawStartPos;
			this.DrawEndPos = drawEndPos;
			this.SectionHeight = sectionHeight;
			this.IsRepeated = isRepeated;
		}
    }
}

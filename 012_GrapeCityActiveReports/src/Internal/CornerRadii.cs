/*
 * Integer radius for each corner of a rounded rectangle, listed clockwise from top-left.
 */
namespace GrapeCity.ActiveReports.Internal
{
	internal class CornerRadii
	{
		public int TopLeft { get; set; }
		public int TopRight { get; set; }
		public int BottomRight { get; set; }
		public int BottomLeft { get; set; }
	}
}

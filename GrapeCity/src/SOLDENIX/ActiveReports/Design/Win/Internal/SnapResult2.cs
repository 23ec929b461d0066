/*
 * Pairs the horizontal and vertical snap points chosen for a drag with the distance to move along
 * each axis. The fields cannot change after construction, and a default value holds null points
 * and zero deltas.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal struct SnapResult2
	{
		public readonly SnapPoint2 HorizontalSnapPoint;
		public readonly float HorizontalDelta;
		public readonly SnapPoint2 VerticalSnapPoint;
		public readonly float VerticalDelta;

		internal SnapResult2(SnapPoint2 horizontalSnapPoint, float horzDelta, SnapPoint2 verticalSnapPoint, float vertDelta)
		{
			HorizontalSnapPoint = horizontalSnapPoint;
			HorizontalDelta = horzDelta;
			VerticalSnapPoint = verticalSnapPoint;
			VerticalDelta = vertDelta;
		}
	}
}

/*
 * Result of a snap for both axes: the snap point matched horizontally and vertically, each paired
 * with a float delta, all fixed by the constructor.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	struct SnapResult
	{
		public readonly SnapPoint2 HorizontalSnapPoint;

		public readonly float HorizontalDelta;

		public readonly SnapPoint2 VerticalSnapPoint;

		public readonly float VerticalDelta;

		internal SnapResult(SnapPoint2 horizontalSnapPoint, float horizontalDelta, SnapPoint2 verticalSnapPoint, float verticalDelta)
		{
			HorizontalSnapPoint = horizontalSnapPoint;
			HorizontalDelta = horizontalDelta;
			VerticalSnapPoint = verticalSnapPoint;
			VerticalDelta = verticalDelta;
		}
	}
}

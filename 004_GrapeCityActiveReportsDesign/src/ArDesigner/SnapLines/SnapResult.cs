/*
 * Immutable result of a snap with one outcome per axis. Each axis carries the SnapPoint that was
 * matched together with its float delta.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal struct SnapResult
	{
		public readonly SnapPoint HorizontalSnapPoint;

		public readonly float HorizontalDelta;

		public readonly SnapPoint VerticalSnapPoint;

		public readonly float VerticalDelta;

		internal SnapResult(SnapPoint horizontalSnapPoint, float horizontalDelta, SnapPoint verticalSnapPoint, float verticalDelta)
		{
			HorizontalSnapPoint = horizontalSnapPoint;
			HorizontalDelta = horizontalDelta;
			VerticalSnapPoint = verticalSnapPoint;
			VerticalDelta = verticalDelta;
		}
	}
}

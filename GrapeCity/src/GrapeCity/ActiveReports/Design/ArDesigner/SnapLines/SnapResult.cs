/*
 * Carries the outcome of a snap on each axis: the snap point found and the offset stored with it.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.SnapLines
{
	internal struct SnapResult
	{
		public readonly SnapPoint HorizontalSnapPoint;
		public readonly float HorizontalDelta;
		public readonly SnapPoint VerticalSnapPoint;
		public readonly float VerticalDelta;

		internal SnapResult(SnapPoint h, float x, SnapPoint v, float y)
		{
			HorizontalSnapPoint = h;
			HorizontalDelta = x;
			VerticalSnapPoint = v;
			VerticalDelta = y;
		}
	}
}

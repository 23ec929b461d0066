/*
 * Surface item for a report control that exposes its bounds and owning section, and turns hit-test
 * points with a size delta into new bounds or a moving point.
 */
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface IControlItem : IReportItem<ARControl>
	{
		RectangleF Bounds { get; }

		RectangleF EffectiveBoundsWithinSection { get; }

		ISectionItem Section { get; }

		void UpdateBounds(HitTestPoints hitTestPoints, SizeF delta);

		RectangleF AdjustNewBounds(HitTestPoints hitTestPoints, SizeF delta);

		PointF GetMovingPoint(HitTestPoints hitTestPoints);
	}
}

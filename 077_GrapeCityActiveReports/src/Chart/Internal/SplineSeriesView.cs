/*
 * Draws line-layer series as 3D tension curves. CreateLineItem makes a TensionCurve3D without
 * points from an ExtendedSplineStyle, and DrawPolyline sets the points and adds it.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class SplineSeriesView : LineLayer
	{
		public SplineSeriesView(
			SeriesView layer)
			: base(layer)
		{ }
		protected override SceneItem CreateLineItem(StyleBase style)
		{
			ExtendedSplineStyle series = style as ExtendedSplineStyle;
			SceneItem segment = null;
			// Any other style type gives no item.
			if (series != null)
			{
				segment = new TensionCurve3D(series.Line, series.Backdrop.GraphicsBackdrop, series.Width, series.Tension, null);
			}
			return segment;
		}
		protected override void DrawPolyline(ProjectionRenderer device, SceneItem shape, PointF[] data, GrapeCity.ActiveReports.Drawing.LineJoin linejoin)
		{
			TensionCurve3D segment = shape as TensionCurve3D;
			// A single point is not drawn.
			if (data.Length > 1)
			{
				segment.PointData = data;
				device.AddItem(segment);
			}
		}
	}
}

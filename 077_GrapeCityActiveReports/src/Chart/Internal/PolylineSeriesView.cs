/*
 * Draws line-layer series as splines: CreateLineItem prepares a SplineItem from the style, and
 * DrawPolyline gives it the points and adds it.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class PolylineSeriesView : LineLayer
	{
		public PolylineSeriesView(
			SeriesView layer)
			: base(layer)
		{ }
		protected override SceneItem CreateLineItem(StyleBase style)
		{
			SplineStyle xy = style as SplineStyle;
			SplineItem spline = new SplineItem();

			// Only a SplineStyle supplies tension and line; with any other style both keep the
			// SplineItem's defaults.
			if (xy != null)
			{
				spline.Tension = xy.Tension;
				spline.LineStyle = xy.Line;
			}
			return spline;
		}
		protected override void DrawPolyline(ProjectionRenderer device, SceneItem shape, PointF[] data, GrapeCity.ActiveReports.Drawing.LineJoin linejoin)
		{
			SplineItem spline = shape as SplineItem;
			// Drawing needs at least two points and a line style.
			if (data.Length > 1)
			{
				if (spline.LineStyle != null)
				{
					spline.Points = data;
					device.AddItem(spline);
				}
			}
		}
	}
}

/*
 * Clustered renderer that draws each run of points as a plain 3D polyline on its series plane,
 * with a line marker in the legend. DrawFillPath is not overridden, so nothing is filled.
 */
using System.Collections.Generic;
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class LinePointsRenderer : ClusteredSeriesRenderer
	{
		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendMarkers(seriesView,  StdLegendMarkers.Line);
        }

		protected override void DrawLinePath(Graphics3DBase device, List<PointF> points, ChartSeries2 view)
		{
			GraphicStyle lineSeriesStyle = view.Style as GraphicStyle;
			// This skips drawing when Line.Weight is 0, since Line is the pen that
			// does the drawing.
			if (lineSeriesStyle == null || lineSeriesStyle.Line == null || points.Count < 2 || lineSeriesStyle.Line.Weight == 0f)
			{
				return;
			}
			device.Draw(new Polyline3D(lineSeriesStyle.Line, points.ToArray()));
		}
    }
}

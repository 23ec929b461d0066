/*
 * Clustered renderer that draws each run as a thick 3D ribbon. Its depth is the ThickLineStyle
 * width scaled by WidthFactor, and GetSeriesWidth reports the same unscaled width for slot layout.
 */
using System.Collections.Generic;
using System.Drawing;
using StdLegendMarkers = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class ThickLineRenderer : ClusteredSeriesRenderer
	{
		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendMarkers(seriesView, StdLegendMarkers.Line);
		}

		protected override void DrawLinePath(Graphics3DBase device, List<PointF> points, ChartSeries2 view)
		{
			ThickLineStyle lineSeriesStyle = view.Style as ThickLineStyle;
			if (lineSeriesStyle == null)
			{
				return;
			}
			if (points.Count < 2)
			{
				return;
			}
			int count = points.Count;
			int start = 0;
			// An end point sharing X with its neighbour is dropped. With X values 10, 10, 20, 30
			// the ribbon uses the last three points.
			if (points[count - 1].X == points[count - 2].X)
			{
				count--;
			}
			if (points[0].X == points[1].X)
			{
				count--;
				start = 1;
			}
			if (count < 2)
			{
				return;
			}
			PointF[] array = new PointF[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = points[i + start];
			}
			// LineBackdrop is preferred; Backdrop is used only when LineBackdrop is null.
			ChartBackdrop fillStyle = null;
			if (lineSeriesStyle.LineBackdrop != null)
			{
				fillStyle = lineSeriesStyle.LineBackdrop.GraphicsBackdrop;
			}
			else if (lineSeriesStyle.Backdrop != null)
			{
				fillStyle = lineSeriesStyle.Backdrop.GraphicsBackdrop;
			}
			ThickLine3D polygon = new ThickLine3D(lineSeriesStyle.Line, fillStyle, base.WidthFactor * lineSeriesStyle.Width, lineSeriesStyle.Thickness, array);
			// An invisible pen is cleared, and the ribbon is drawn only if a pen or a fill
			// remains.
			if (GraphicsHelper.LineIsNullOrInvisible(polygon.LineStyle))
			{
				polygon.LineStyle = null;
			}
			if (polygon.LineStyle != null || polygon.FillStyle != null)
				device.Draw(polygon);
		}

		protected override float GetSeriesWidth(ChartSeries2 view)
		{
			ThickLineStyle lineSeriesStyle = view.Style as ThickLineStyle;
			if (lineSeriesStyle != null)
			{
				return lineSeriesStyle.Width;
			}
			return base.GetSeriesWidth(view);
		}
	}
}

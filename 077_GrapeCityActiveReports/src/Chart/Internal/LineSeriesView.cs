/*
 * Draws each series of an area layer as one open spline and computes the value range of such a
 * curve. CalculateValueBounds is also used by AreaSeriesView, so both report the extent of the
 * curved path. A curve that overshoots the data between points therefore widens that range.
 */
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class LineSeriesView :
		AreaLayerBase, IMinMaxCalculator {
		public LineSeriesView(SeriesView layer)
			: base(layer)
		{
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Line);
		}
		protected override void DrawArea(ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView)
		{
			SplineItem spline;
			SplineStyle lineStyle = seriesView.Style as SplineStyle;
			// Nothing is drawn without a SplineStyle that has a line, or with fewer than two
			// points.
			if (lineStyle != null)
			{
				if (lineStyle.Line != null)
				{
					if (points.Count >= 2)
					{
						spline = new SplineItem(lineStyle.Line, (PointF[])points.ToArray(typeof(PointF)));
						spline.Tension = lineStyle.Tension;
						if (spline.LineStyle != null)
						{
							device.AddItem(spline);
						}
					}
				}
			}
		}
		public void CalcMinMaxValue(IDataProvider dataProvider, out double minValue, out double maxValue)
		{
			CalculateValueBounds(dataProvider, out minValue, out maxValue);
		}
		internal static void CalculateValueBounds(IDataProvider dataProvider, out double minValue, out double maxValue)
		{
			// Points are (index, value) pairs; the curve uses tension 0.5, and its bounding box
			// gives the minimum and maximum.
			using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
			{
				PointF[] curvePoints = new PointF[dataProvider.Count];
				int valueCount = 0;
				for (int i = 0; i < curvePoints.Length; i++)
				{
					if (!dataProvider.IsEmpty(i))
					{
						// Empty entries are skipped; only values are packed at the front of the array,
						// which is then cut to their count, so no unused (0,0) entry shapes the curve.
						curvePoints[valueCount] = new PointF(i, (float)dataProvider[i]);
						valueCount++;
					}
				}
				// With fewer than two values no curve is added, and the bounds come from the empty
				// path.
				if (valueCount > 1)
				{
					Array.Resize(ref curvePoints, valueCount);
					path.AddCurve(curvePoints, 0.5f);
				}
				RectangleF bounds = path.GetBounds();
				minValue = Math.Min(bounds.Top, bounds.Bottom);
				maxValue = Math.Max(bounds.Top, bounds.Bottom);
			}
		}
	}
}

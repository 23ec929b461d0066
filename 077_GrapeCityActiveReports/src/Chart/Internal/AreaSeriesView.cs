/*
 * Renders an area layer's series as filled tension curves. DrawArea takes the projected points for
 * one series, trims vertical end segments and adds a single TensionCurve3D to the device. Legend
 * items use the Area marker and copy fill, border and line from an ExtendedLineStyle. The value
 * range comes from LineSeriesView.CalculateValueBounds, so the axis covers the curved path and not
 * only the raw values.
 */
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class AreaSeriesView :
		AreaLayerBase, IMinMaxCalculator {
		public AreaSeriesView(SeriesView layer)
			: base(layer)
		{
		}
		public override LegendItemBase[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendItemsWithMarker(seriesView, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers.Area);
		}
		public override LegendItemBase CreateLegendItem(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.StdLegendMarkers markerStyle, StyleBase seriesStyle, string text, SeriesMarker marker)
		{
			LegendItem2 attr = new LegendItem2();
			attr.Style = markerStyle;
			attr.Text = text;
			attr.Marker = marker;
			// Only an ExtendedLineStyle supplies backdrop, border and line; with any other style
			// the legend item carries just marker style, text and marker.
			ExtendedLineStyle lineSeries = seriesStyle as ExtendedLineStyle;
			if (lineSeries != null)
			{
				attr.Backdrop = lineSeries.LineBackdrop;
				attr.Border = new LineElement(lineSeries.BorderLine, 0);
				attr.Line = lineSeries.Line;
			}
			return new LegendItem3(attr);
		}
		protected override void DrawArea(ProjectionRenderer device, ArrayList points, ChartSeries2 seriesView)
		{
			ExtendedSplineStyle style = seriesView.Style as ExtendedSplineStyle;
			if (style == null)
			{
				return;
			}
			if (points.Count < 2)
				return;

			// An end point that shares X with its neighbour is dropped, so vertical edges are
			// trimmed and the curve starts and ends on data. Example:
			// (0,0),(0,5),(1,7),(2,3),(2,0) keeps count 3 from start 1, giving (0,5),(1,7),(2,3).
			int count = points.Count;
			int start = 0;
			if (((PointF)points[count - 1]).X == ((PointF)points[count - 2]).X)
			{
				count -= 1;
			}
			if (((PointF)points[0]).X == ((PointF)points[1]).X)
			{
				--count;
				start = 1;
			}
			// Both trims together can leave a single point, which is too few for a curve.
			if (count < 2)
				return;

			PointF[] data = new PointF[count];
			for (int i = 0; i < count; ++i)
			{
				data[i] = (PointF)points[i + start];
			}
			Graphics.Backdrop back = null;
			// LineBackdrop takes priority over Backdrop; with neither, the curve has no fill.
			if (style.LineBackdrop != null)
			{
				back = style.LineBackdrop.GraphicsBackdrop;
			}
			else if (style.Backdrop != null)
			{
				back = style.Backdrop.GraphicsBackdrop;
			}
			TensionCurve3D spline = new TensionCurve3D(style.Line, back, ScaleFactor * style.Width, style.Tension, data);
			// A zero-weight line is cleared, and the curve is added only if a line or a fill
			// remains.
			if (spline.LineStyle != null && spline.LineStyle.Weight == 0)
			{
				spline.LineStyle = null;
			}
			if (spline.LineStyle != null || spline.FillStyle != null)
			{
				device.AddItem(spline);
			}
		}
		protected override float GetSeriesWidth(ChartSeries2 seriesView)
		{
			ExtendedLineStyle lineStyle = seriesView.Style as ExtendedLineStyle;
			if (lineStyle != null)
			{
				return lineStyle.Width;
			}
			return base.GetSeriesWidth(seriesView);
		}
		/// <summary>
		/// Delegating to the line calculation makes the reported range include any overshoot of the
		/// curve between points.
		/// </summary>
		public void CalcMinMaxValue(IDataProvider dataProvider, out double minValue, out double maxValue)
		{
			LineSeriesView.CalculateValueBounds(dataProvider, out minValue, out maxValue);
		}
	}
}

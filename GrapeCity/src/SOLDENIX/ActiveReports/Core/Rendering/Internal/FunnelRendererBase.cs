/*
 * Provides the shared base for the funnel renderers, plus a renderer that draws bars between two
 * series values. Prepare measures the largest label of the first visible series and stores it.
 * Draw then shrinks the axis world area by that size, places the funnel's center point and hands
 * the remaining width and height to the subclass's DrawSeries, so Prepare must run before Draw.
 * GetSeriesValues and GetPointGap supply the filtered values and the gap fraction used by the
 * subclasses' layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class FunnelRendererBase : SeriesRenderer2
	{
		protected abstract void DrawSeries(Viewport3D viewport, Series2 layer, System.Drawing.PointF origin,
			float width, float height, SeriesView series);

		// PRIVATE MEMBERS
		private System.Drawing.SizeF labelSize;

		// PROTECTED PROPERTIES
		protected System.Drawing.SizeF LabelSize
		{
			get { return labelSize; }
		}

		// OVERRIDES
		public override void Prepare(IRenderContext2 context)
		{
			base.Prepare(context);

			SeriesView firstSeries = null;
			// Only the first series is measured; GetFilteredSeriesColl yields at most one anyway.
			foreach (SeriesView view in this.GetFilteredSeriesColl())
			{
				firstSeries = view;
				break;
			}
			this.MeasureLabels(context, this.Layer, firstSeries);
		}

		public override void Draw(Viewport3D viewport)
		{
			float cx = this.Layer.AxisX.WorldWidth;
			float cy = this.Layer.AxisY.WorldWidth;
			SeriesView ptSeries = null;
			foreach (SeriesView view in this.GetFilteredSeriesColl())
			{
				ptSeries = view;
				break;
			}
			if (ptSeries == null) return;
			// Label space is taken off once across for one column of outside labels and once down,
			// with half the label height left above and half below through pt.Y.
			float w = cx - this.labelSize.Width;
			float tallHeight = cy - this.labelSize.Height;
			// pt.X is the funnel's center line: with width 400 and labels 100 wide, w is 300 and
			// pt.X is 150, moved to 250 when labels go on the left.
			System.Drawing.PointF pt = new
System.Drawing.PointF(w / 2f, this.labelSize.Height / 2f);
			FunnelSeriesStyle kcl = ptSeries.Style as FunnelSeriesStyle;
			// we have to take into account the space for external labels pushing vertex to the opposite side
			if (kcl != null && kcl.OutsideLabelsPlacement == LabelsPlacement.Left)
			{ pt.X += this.labelSize.Width; }
			this.DrawSeries(viewport, this.Layer, pt, w, tallHeight, ptSeries);
		}

		// INTERNAL METHODS
		protected static float GetPointGap(int count, FunnelSeriesStyle style)
		{
			if (style == null) return 0f;
			// With no funnel style there are no gaps, and with one point the raw percentage is
			// used. Otherwise the percentage is capped at (100 - count) / (count - 1), so 2 points
			// with PointGapPct 120 give 0.98 and 5 points with 10 give 0.1.
			if (count <= 1) return style.PointGapPct / 100f;
			else return System.Math.Min(style.PointGapPct, (100 - count) / (count - 1)) / 100f;
		}

		protected void MeasureLabels(IRenderContext2 context, Series2 layer, SeriesView series)
		{
			float maxWidth = 0f, maxHeight = 0f;
			// The label size stays zero unless the series has a FunnelSeriesStyle.
			if (series != null && series.Style as FunnelSeriesStyle != null)
			{
				int count = series.Series.Count;
				for (int i = 0; i < count; i++)
				{
					// Each point is measured with its own marker or the series marker, using only
					// the label font.
					ChartMarker marker = series.Point[i].Marker ?? series.Marker;
					if (marker != null && marker.Label != null)
					{
						MarkerLabel markerLabel = marker.Label;
						int border = 0;
						// A visible border adds its weight to both sides of the width but only
						// once to the height.
						if (markerLabel.BorderLine != null && markerLabel.BorderLine.Style != LineStyle.None)
							border = (int)markerLabel.BorderLine.Weight;
						TextLabelShape label = new TextLabelShape(new TextFont() { Font = markerLabel.Font.Font }, PointF.Empty,
layer.GetLabelText(series, i, markerLabel.Format));
						TextMeasurement2 locBounds = context.MeasureText(label);
						maxWidth = System.Math.Max(maxWidth, locBounds.Bounds.Width + border * 2);
						maxHeight = System.Math.Max(maxHeight, locBounds.Bounds.Height + border);
					}
				}
			}
			this.labelSize = new System.Drawing.SizeF(maxWidth, maxHeight);
		}

		protected System.Collections.Generic.IList<double> GetSeriesValues(SeriesView series, out double total)
		{
			int count = series.Series.Count;
			// PosSum of the raw series sets the MinPointHeight floor: with a sum of 200 and
			// MinPointHeight 5 the floor is 10, so a value of 4 is raised to 10.
			double sum = series.Series.Aggregate(GrapeCity.ActiveReports.Rendering.Components.Chart.AggregateFunc.PosSum);
			System.Collections.Generic.List<double> values = new System.Collections.Generic.List<double>();
			FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
			double minValue = 0;
			if (style != null)
			{ minValue = sum * (double)style.MinPointHeight / 100; }

			// total sums the raised values, so it can exceed the raw positive sum. The list holds
			// only the kept values, so its positions shift past any skipped point.
			total = 0;
			for (int i = 0; i < count; i++)
			{
				double value = series.Series[i];
				if (series.Series.IsEmpty(i)) continue;
				// ignore non-positive values, exclude them from total sum
				if (value <= 0) continue;
				// apply MinPointHeight setting if any
				value = System.Math.Max(minValue, value);
				values.Add(value);
				total = total + value;
			}
			return values;
		}

		public override LegendItemBase[] CreateLegendItems(SeriesView series)
		{
			return this.CreateLegendMarkers(series, StdLegendMarkers.Bar);
		}

		public override System.Collections.IEnumerable GetFilteredSeriesColl()
		{
			// Returns the first visible series only, or an empty list, so a funnel shows one
			// series.
			System.Collections.ArrayList result = new System.Collections.ArrayList();

			foreach (SeriesView view in this.Layer.SeriesViews)
				if (view.Visible)
				{
					result.Add(view);
					break;
				}

			return result;
		}

		public override int SeriesIndex(SeriesIndexes index)
		{
			// One value per point: Count is 1 and the values sit at index 0; any other index gives
			// -1.
			int result = -1;
			switch (index)
			{
				case SeriesIndexes.Count:
					result = 1;
					break;
				case SeriesIndexes.Value:
					result = 0;
					break;
			}
			return result;
		}
	}

	// Shape="Bars"
	internal class ColumnRenderer : BarSeriesRenderer
	{
		// CONSTRUCTORS
		public ColumnRenderer() : this(100)
		{
		}

		public ColumnRenderer(float width) : base(width)
		{
		}

		public override int SeriesIndex(SeriesIndexes index)
		{
			// Two values per point, the bar's two ends, stored from index 0.
			int y = -1;
			switch (index)
			{
				case SeriesIndexes.Count:
					y = 2;
					break; //  Series size
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					y = 0;
					break; //  YValues series
			}
			return y;
		}

		public override int[] SeriesIndexA(SeriesIndexes index)
		{
			// For Value and YValue this returns every index below Count, that is {0, 1}.
			int y = SeriesIndex(SeriesIndexes.Count);
			if (index == SeriesIndexes.Value || index == SeriesIndexes.YValue)
			{
				int[] z = new int[y];
				for (int i = 0; i < y; i++) z[i] = i;
				return z;
			}
			else
			{
				return base.SeriesIndexA(index);
			}
		}

		protected override bool ComputeBarBounds(SeriesView series, int seriesIndex, int pointIndex, ref System.Drawing.RectangleF
bounds, ref System.Drawing.PointF center)
		{
			// Series 0 and 1 supply the bar's two ends in either order; they are swapped so the
			// height is never negative.
			WrappedSeries lowSeries = series.SeriesSet[0];
			WrappedSeries highSeries = series.SeriesSet[1];

			float ptVal = this.Layer.AxisY.ToWorldFromValue(lowSeries[pointIndex]);
			float ptVal2 = this.Layer.AxisY.ToWorldFromValue(highSeries[pointIndex]);

			if (ptVal > ptVal2)
			{
				float tmp = ptVal; ptVal = ptVal2; ptVal2 = tmp;
			}
			float pos, ww;
			this.Layer.AxisX.GetPointBounds(pointIndex, out pos, out ww);
			// Bars of different series sit side by side in the point slot: series k starts k bar
			// widths plus BarSkip after pos.
			bounds = new
System.Drawing.RectangleF(pos + this.BarWidth * seriesIndex + this.BarSkip, ptVal, this.BarWidth, ptVal2 - ptVal);
			center = new
System.Drawing.PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
			// The bar counts as visible only when both its height and BarWidth reach 80; otherwise
			// CreateBarShape leaves out the border.
			return !(System.Math.Abs(bounds.Height) < 80 || this.BarWidth < 80);
		}

		protected override void CreateBarShape(SeriesView series, int seriesIndex, int pointIndex, out Drawable shape,
			out System.Drawing.PointF center)
		{
			BorderedSeriesStyle style = series.Point[pointIndex].SeriesStyle as BorderedSeriesStyle;
			System.Drawing.RectangleF bounds = System.Drawing.RectangleF.Empty;
			System.Drawing.PointF pt = System.Drawing.PointF.Empty;
			bool visible = this.ComputeBarBounds(series, seriesIndex, pointIndex, ref bounds, ref
pt);
			// The border needs both a visible bar and a visible style line.
			bool hasBorder = (style != null) && !GeometryHelper.LineIsNullOrInvisible(style.BorderLine);
			Pen2 border = ((visible & hasBorder)) ? style.BorderLine : null;

			BackdropFill fill = null;
			// The fill is a clone of the style backdrop fitted to the bar bounds, and a bar with
			// no height gets no fill.
			if (style != null && style.Backdrop != null && bounds.Height > 0)
			{
				fill =
style.Backdrop.GraphicsBackdrop.Clone() as BackdropFill;
				fill.IsFitRequested = true;
				fill.FitToRectangle(bounds);
			}

			// With neither fill nor border no shape is made, and center is left empty.
			if (fill != null || border != null)
			{
				shape = new RectangleShape(border, fill, bounds);
				center = pt;
			}
			else
			{
				shape = null;
				center = System.Drawing.PointF.Empty;
			}
		}
	}
}

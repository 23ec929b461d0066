/*
 * Measures label space for the first visible series in Prepare, then in Draw subtracts that space
 * from the plot area and passes the remaining width, height and a top-centre point to the
 * subclass's DrawColumns. The label size is kept in a field between the two calls, so Prepare must
 * run first. GetPointValues supplies the positive values, raised to a minimum height, that
 * subclasses lay out, and GetPointGap turns the gap setting into a fraction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal abstract class BarSeriesBase : SeriesRendererBase
	{
		// Fields
		private SizeF labelsSize;

		// Methods
		protected abstract void DrawColumns(Graphics3DBase graphics, ChartLayer layer, PointF center, float width, float height, ChartSeries2 series);

		// Properties
		protected SizeF LabelsSize
		{
			get
			{
				return this.labelsSize;
			}
		}

		// Methods
		public override void Prepare(ChartMeasureDevice device)
		{
			base.Prepare(device);
			ChartSeries2 view = null;
			// Only the first visible series is used; GetFilteredSeriesColl yields at most one.
			foreach(ChartSeries2 seriesView in this.GetFilteredSeriesColl())
			{
				view = seriesView;
				break;
			}
			this.MeasureLabels(device, Layer, view);
		}

		public override void Draw(Graphics3DBase device)
		{
			float worldWidth = Layer.AxisX.WorldWidth;
			float worldHeight = Layer.AxisY.WorldWidth;
			ChartSeries2 view = null;
			foreach(ChartSeries2 seriesView in this.GetFilteredSeriesColl())
			{
				view = seriesView;
				break;
			}
			if (view == null)
			{
				return;
			}
			// Label space is reserved once across the width and once in height; the center starts
			// half a label height down so the top label fits.
			float width = worldWidth - this.labelsSize.Width;
			float height = worldHeight - this.labelsSize.Height;
			PointF center = new PointF(width / 2f, this.labelsSize.Height / 2f);
			FunnelSeriesStyle style = view.Style as FunnelSeriesStyle;
			// With labels on the left, the drawing shifts right by the label width to leave room
			// on that side.
			if ((style != null) && (style.OutsideLabelsPlacement == LabelsPlacement.Left))
			{
				center.X += this.labelsSize.Width;
			}
			this.DrawColumns(device, Layer, center, width, height, view);
		}

		protected static float GetPointGap(int count, FunnelSeriesStyle style)
		{
			if (style == null)
			{
				return 0f;
			}
			if (count <= 1)
			{
				return style.PointGapPct / 100f;
			}
			return Math.Min(style.PointGapPct, (float)((100 - count) / (count - 1))) / 100f;
		}

		protected void MeasureLabels(ChartMeasureDevice device, ChartLayer layer, ChartSeries2 series)
		{
			float maxWidth = 0f;
			float maxHeight = 0f;
			if (series != null && series.Style is FunnelSeriesStyle)
			{
				int count = series.Series.Count;
				for (int index = 0; index < count; index++)
				{
					// A point's own marker overrides the series marker; the border weight is added
					// on both sides horizontally but once vertically.
					Marker2 marker = series.Point[index].Marker ?? series.Marker;
					if (marker != null && marker.Label != null)
					{
						MarkerLabel label = marker.Label;
						int borderWidth = 0;
						if ((label.BorderLine != null) && (label.BorderLine.Style != LineStyle.None))
						{
							borderWidth = (int)label.BorderLine.Weight;
						}
						TextLabel text = new TextLabel(new TextStyle2 { Font = label.Font.Font }, PointF.Empty, layer.GetLabelText(series, index, label.Format));
						TextMeasure measure = device.MeasureText(text);
						maxWidth = Math.Max(maxWidth, measure.Bounds.Width + borderWidth * 2);
						maxHeight = Math.Max(maxHeight, measure.Bounds.Height + borderWidth);
					}
				}
			}
			this.labelsSize = new SizeF(maxWidth, maxHeight);
		}

		protected IList<double> GetPointValues(ChartSeries2 series, out double total)
		{
			int count = series.Series.Count;
			double val = series.Series.CalculateAggregate(AggregateFunc.PosSum);
			var res = new List<double>();
			var style = series.Style as FunnelSeriesStyle;
			var minValue = 0d;
			if (style != null)
			{
				minValue = val * style.MinPointHeight / 100;
			}

			total = 0;
			for (int j = 0; j < count; j++)
			{
				var v = series.Series[j];
				if (series.Series.IsEmpty(j) || v <= 0)
				{
					continue;
				}

				v = Math.Max(minValue, v);
				res.Add(v);
				total += v;
			}

			return res;
		}

		public override LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendMarkers(seriesView, StdLegendMarkers.Bar);
		}

		public override IEnumerable GetFilteredSeriesColl()
		{
			ArrayList list = new ArrayList();
			foreach(ChartSeries2 view in Layer.SeriesViews)
			{
				if (view.Visible)
				{
					list.Add(view);
					break;
				}
			}
			return list;
		}

		public override int SeriesIndex(SeriesIndexes idx)
		{
			int result = -1;
			switch(idx)
			{
				case SeriesIndexes.Value:
					result = 0;
					break;
				case SeriesIndexes.Count:
					result = 1;
					break;
			}
			return result;
		}
	}
}

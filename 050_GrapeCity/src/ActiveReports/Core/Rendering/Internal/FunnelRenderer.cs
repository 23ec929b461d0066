/*
 * Lays out one series as a funnel in one of two ways and draws it as flat segments unless a
 * subclass supplies other drawables. With FunnelStyle YIsHeight, each value sets its segment's
 * height and the outline narrows linearly toward a neck; otherwise all segments are equally tall
 * and each edge is as wide as one value. Both layouts set neckWidth and neckHeight, which the
 * segments read while drawing, so they must be set before the segments are drawn. Labels are
 * collected during layout and drawn after all segments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FunnelRenderer : BarSeriesBase
	{
		// Fields
		private const float GAP_TICKLEN = 3f;
		/// <summary>
		/// After a layout pass these hold the neck in drawing coordinates, with neckHeight being
		/// the absolute Y where the neck ends rather than a length.
		/// </summary>
		private float neckWidth;
		private float neckHeight;

		// Properties
		protected float NeckWidth
		{
			get
			{
				return this.neckWidth;
			}
		}
		protected float NeckHeight
		{
			get
			{
				return this.neckHeight;
			}
		}

		// Methods
		protected override void DrawColumns(Graphics3DBase graphics, ChartLayer layer, PointF center, float width, float height, ChartSeries2 series)
		{
			// Any other style, including a missing FunnelSeriesStyle, uses the width layout.
			if ((series.Style is FunnelSeriesStyle) && (series.Style as FunnelSeriesStyle).FunnelStyle == FunnelStyle.YIsHeight)
			{
				this.DrawHeightFunnel(graphics, layer, center, width, height, series);
				return;
			}
			this.DrawWidthFunnel(graphics, layer, center, width, height, series);
		}

		protected void DrawHeightFunnel(Graphics3DBase graphics, ChartLayer layer, PointF center, float width, float height, ChartSeries2 series)
		{
			double total;
			IList<double> values = this.GetPointValues(series, out total);
			int count = values.Count;
			// Nothing is drawn without a positive value, or when there is neither a series style
			// nor per-point styles.
			if ((count <= 0) || (total <= 0))
			{
				return;
			}
			if ((series.Style == null) && (!series.Point.HasPerPointStyles))
			{
				return;
			}
			FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
			float gap = BarSeriesBase.GetPointGap(count, style);
			float neckWidthPct = 0f;
			float neckHeightPct = 0f;
			if (style != null)
			{
				// Neck sizes are capped at 50 percent and measured against a funnel one unit wide
				// and total units tall.
				neckWidthPct = Math.Min(style.NeckWidth, 50f) / 100f;
				neckHeightPct = Math.Min(style.NeckHeight, 50f) / 100f;
			}
			ArrayList segments = new ArrayList(count);
			ArrayList labels = new ArrayList();
			float maxWidth = 1f;
			// Layout works in value units (width 1, height total) and scales to the plot with
			// scaleX and scaleY only when building bounds.
			float maxHeight = (float)total;
			float scaleX = width / maxWidth;
			float scaleY = height / maxHeight;
			this.neckWidth = neckWidthPct * maxWidth;
			this.neckHeight = neckHeightPct * maxHeight;
			float offset = 0f;
			for (int k = 0; k < count; ++k)
			{
				// Walks values from last to first, so the last value sits at the origin end, where
				// the funnel is narrowest.
				int index = (count - k) - 1;
				double value = values[index];
				if ((!series.Series.IsEmpty(index)) && !(value <= 0))
				{
					// Heights shrink so that all value heights plus count - 1 gaps of total * gap
					// add up to exactly total.
					float segmentHeight = (float)value * (1f - ((count - 1) * gap));
					// Width grows linearly from neckWidth at neckHeight to 1 at total. Example
					// with no neck or gap and values [10, 30]: the 30 segment spans 0 to 30 with
					// edge widths 0 and 0.75 (topFactor 0), then the 10 segment spans 30 to 40
					// with widths 0.75 and 1 (topFactor 0.75).
					float bottomWidth = (((offset + segmentHeight) <= this.neckHeight) ? 0f : ((((offset + segmentHeight) - this.neckHeight) * (maxWidth - this.neckWidth)) / (maxHeight - this.neckHeight))) + this.neckWidth;
					float topFactor = (((((offset <= this.neckHeight) ? 0f : (((offset - this.neckHeight) * (maxWidth - this.neckWidth)) / (maxHeight - this.neckHeight))) + this.neckWidth) / bottomWidth));
					// Bounds take the segment's wider width, centred horizontally in the plot.
					RectangleF bounds = new RectangleF(((center.X - (width / 2f)) + ((scaleX * (maxWidth - bottomWidth)) / 2f)), (center.Y + (scaleY * offset)), (scaleX * bottomWidth), (scaleY * segmentHeight));
					// Factor 1 goes to the edge at bounds.Y + Height and topFactor to the edge at
					// bounds.Y, matching how FunnelSegment.Render reads its two factors.
					ChartDrawable segment = this.CreateSegment(bounds, 1f, topFactor, index, series);
					if (segment != null)
					{
						segments.Add(segment);
					}
					if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length > 0)
					{
						labels.AddRange(this.CreateSegmentLabel(center, bounds, topFactor, width, series, style, index, layer));
					}
					offset += segmentHeight + (((float)total * gap));
				}
			}
			// The conversion to drawing coordinates waits until after the loop, which needs value
			// units, and must come before drawing, which reads these values.
			this.neckWidth *= scaleX;
			this.neckHeight = center.Y + (this.neckHeight * scaleY);
			// Segments are drawn first and labels last, so labels stay on top.
			this.SortSegments(segments, graphics);
			foreach(object item in segments)
			{
				((ChartDrawable)item).Draw(graphics);
			}
			if (labels.Count > 0)
			{
				graphics.Draw(labels);
			}
		}

		protected void DrawWidthFunnel(Graphics3DBase graphics, ChartLayer layer, PointF center, float width, float height, ChartSeries2 series)
		{
			double total;
			IList<double> values = this.GetPointValues(series, out total);
			int count = values.Count;
			// At least two values are needed, since each segment spans two neighbours.
			if ((count <= 1) || (total <= 0))
			{
				return;
			}
			if ((series.Style == null) && (!series.Point.HasPerPointStyles))
			{
				return;
			}
			// The largest value sets the full width; each edge's factor is its value over that
			// maximum.
			double maxValue = double.MinValue;
			for (int k = 0; k < count; ++k)
			{
				maxValue = Math.Max(maxValue, values[k]);
			}
			FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
			float gap = 0f;
			if (style != null)
			{
				// Same cap as GetPointGap: with 4 points, (100 - 4) / 3 = 32 percent at most.
				gap = Math.Min(style.PointGapPct, (float)((100 - count) / (count - 1))) / 100f;
			}
			ArrayList segments = new ArrayList(count);
			ArrayList labels = new ArrayList();
			float maxWidth = (float)maxValue;
			// Each segment is 1 - (count - 2) * gap tall and is followed by (count - 1) * gap, so
			// the count - 1 segments and their gaps fill exactly count - 1 units.
			float maxHeight = count - 1;
			float scaleX = width / maxWidth;
			float scaleY = height / maxHeight;
			this.neckWidth = 0f;
			this.neckHeight = 0f;
			float offset = 0f;
			for (int k = 0; k < (count - 1); ++k)
			{
				// Starts with the pair (count - 2, count - 1), so the last value forms the edge at
				// the origin. Example with values [40, 20, 10]: maxWidth is 40 and the first
				// segment has factors 0.5 (value 20) and 0.25 (value 10).
				int index = (count - k) - 2;
				int nextIndex = index + 1;
				double value = values[index];
				double nextValue = values[nextIndex];
				float segmentHeight = 1f - ((count - 2) * gap);
				float segmentWidth = maxWidth;
				float topFactor = (float)(value / ((double)maxWidth));
				float bottomFactor = (float)(nextValue / ((double)maxWidth));
				RectangleF bounds = new RectangleF((center.X - (width / 2f)), (center.Y + (scaleY * offset)), (scaleX * segmentWidth), (scaleY * segmentHeight));
				ChartDrawable segment = this.CreateSegment(bounds, topFactor, bottomFactor, index, series);
				if (segment != null)
				{
					segments.Add(segment);
				}
				if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length > 0)
				{
					// Each value labels the edge at bounds.Y + Height; the last value's edge at
					// bounds.Y is labelled once, on the first segment built.
					labels.AddRange(this.CreateEdgeLabel(center, bounds, topFactor, bounds.Height, width, series, style, index, layer));
					if (nextIndex == (count - 1))
					{
						labels.AddRange(this.CreateEdgeLabel(center, bounds, bottomFactor, 0f, width, series, style, nextIndex, layer));
					}
				}
				offset += segmentHeight + ((count - 1) * gap);
			}
			this.SortSegments(segments, graphics);
			foreach(object item in segments)
			{
				((ChartDrawable)item).Draw(graphics);
			}
			if (labels.Count > 0)
			{
				graphics.Draw(labels);
			}
		}

		/// <summary>
		/// Outside labels sit at the plot edge on the chosen side, joined by a callout to the
		/// midpoint of the segment's slanted side: on the right that is bounds.X + Width * (3 +
		/// factor) / 4, the average of the two edges' right ends, plus 3 units of clearance.
		/// </summary>
		protected ArrayList CreateSegmentLabel(PointF center, RectangleF bounds, float factor, float width, ChartSeries2 series, FunnelSeriesStyle style, int index, ChartLayer layer)
		{
			ArrayList result = new ArrayList();
			Marker2 marker = series.Point[index].Marker;
			if (marker == null)
			{
				marker = series.Marker;
			}
			TextAnchor anchor;
			PointF location;
			if (style.OutsideLabels)
			{
				PointF[] points = new PointF[2];
				if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					points[0] = new PointF(((bounds.X + ((bounds.Width * (3f + factor)) / 4f)) + 3f), bounds.Y + (bounds.Height / 2f));
					points[1] = new PointF(center.X + (width / 2f), points[0].Y);
					anchor = TextAnchor.MiddleLeft;
					location = points[1];
				}
				else
				{
					points[1] = new PointF(((bounds.X + ((bounds.Width * (1f - factor)) / 4f)) - 3f), bounds.Y + (bounds.Height / 2f));
					points[0] = new PointF(center.X - (width / 2f), points[1].Y);
					anchor = TextAnchor.MiddleRight;
					location = points[0];
				}
				Polyline3D callout = new Polyline3D(points);
				if (style.CalloutLine == null)
				{
					// Without a configured callout line, the callout takes the label's font color.
					callout.LineStyle = new Pen2(marker.Label.Font.Color);
				}
				else
				{
					callout.LineStyle = style.CalloutLine;
				}
				result.Add(callout);
			}
			else
			{
				location = new PointF(center.X, bounds.Y + (bounds.Height / 2f));
				anchor = TextAnchor.Center;
			}
			TextStyle2 textStyle = new TextStyle2();
			textStyle.Anchor = anchor;
			textStyle.Color = marker.Label.Font.Color;
			textStyle.Font = marker.Label.Font.Font;
			textStyle.Angle = marker.Label.Font.Angle;
			// ExternalBounds is the largest label size measured in Prepare.
			textStyle.ExternalBounds = base.LabelsSize;
			string text = layer.GetLabelText(series, index, marker.Label.Format);
			TextLabel label = new TextLabel(textStyle, location, text);
			label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
			label.BoundLineStyle = marker.Label.BorderLine;
			result.Add(label);
			return result;
		}

		/// <summary>
		/// Works like CreateSegmentLabel but for one edge in the width layout: the callout starts 3
		/// units beyond the edge end at center.X plus or minus bounds.Width * factor / 2, and the
		/// label's Y is bounds.Y + offsetY.
		/// </summary>
		protected ArrayList CreateEdgeLabel(PointF center, RectangleF bounds, float factor, float offsetY, float width, ChartSeries2 series, FunnelSeriesStyle style, int index, ChartLayer layer)
		{
			ArrayList result = new ArrayList();
			Marker2 marker = series.Point[index].Marker;
			if (marker == null)
			{
				marker = series.Marker;
			}
			TextAnchor anchor;
			PointF location;
			if (style.OutsideLabels)
			{
				PointF[] points = new PointF[2];
				if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					points[0] = new PointF(((center.X + ((bounds.Width * factor) / 2f)) + 3f), bounds.Y + offsetY);
					points[1] = new PointF(center.X + (width / 2f), points[0].Y);
					anchor = TextAnchor.MiddleLeft;
					location = points[1];
				}
				else
				{
					points[1] = new PointF(((center.X - ((bounds.Width * factor) / 2f)) - 3f), bounds.Y + offsetY);
					points[0] = new PointF(center.X - (width / 2f), points[1].Y);
					anchor = TextAnchor.MiddleRight;
					location = points[0];
				}
				Polyline3D callout = new Polyline3D(points);
				if (style.CalloutLine == null)
				{
					callout.LineStyle = new Pen2(marker.Label.Font.Color);
				}
				else
				{
					callout.LineStyle = style.CalloutLine;
				}
				result.Add(callout);
			}
			else
			{
				location = new PointF(center.X, bounds.Y + offsetY);
				anchor = TextAnchor.Center;
			}
			TextStyle2 textStyle = new TextStyle2();
			textStyle.Anchor = anchor;
			textStyle.Color = marker.Label.Font.Color;
			textStyle.Font = marker.Label.Font.Font;
			textStyle.Angle = marker.Label.Font.Angle;
			string text = layer.GetLabelText(series, index, marker.Label.Format);
			TextLabel label = new TextLabel(textStyle, location, text);
			label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
			label.BoundLineStyle = marker.Label.BorderLine;
			result.Add(label);
			return result;
		}

		/// <summary>
		/// Flat segment by default; the 3D subclass overrides this together with SortSegments.
		/// </summary>
		protected virtual ChartDrawable CreateSegment(RectangleF bounds, float topFactor, float bottomFactor, int index, ChartSeries2 series)
		{
			return new FunnelSegment(bounds, topFactor, bottomFactor, this, index, series.ControlMouseHandler)
			{
				FillStyle = series.GetPointFillStyle(index, bounds, false),
				LineStyle = series.GetPointBorderStyle(index)
			};
		}

		/// <summary>
		/// Flat segments are not sorted and draw in creation order.
		/// </summary>
		protected virtual void SortSegments(ArrayList segments, Graphics3DBase graphics)
		{
		}

		// Nested Types
		private class FunnelSegment : ChartDrawable
		{
			// Fields
			private RectangleF bounds;
			private float topFactor;
			private float bottomFactor;
			private FunnelRenderer funnel;
			private Pen2 lineStyle;
			private ChartBackdrop fillStyle;

			// Methods
			public FunnelSegment(RectangleF bounds, float topFactor, float bottomFactor, FunnelRenderer funnel, int itemIndex, ShapeHandler mouseHandler) : base(itemIndex, mouseHandler)
			{
				this.bounds = bounds;
				this.topFactor = topFactor;
				this.bottomFactor = bottomFactor;
				this.funnel = funnel;
			}

			// Properties
			public ChartBackdrop FillStyle
			{
				get
				{
					return this.fillStyle;
				}
				set
				{
					this.fillStyle = value;
				}
			}
			public Pen2 LineStyle
			{
				get
				{
					return this.lineStyle;
				}
				set
				{
					this.lineStyle = value;
				}
			}

			/// <summary>
			/// Chooses the polygon by where neckY falls: at or before y it is a trapezoid with edge
			/// widths bottomFactor and topFactor of the bounds width; at or after y + height it is
			/// a rectangle neckWidth wide; otherwise a hexagon neckWidth wide up to neckY that
			/// widens to the full bounds at y + height.
			/// </summary>
			protected override void Render(Graphics3DBase graphics)
			{
				float x = this.bounds.X;
				float y = this.bounds.Y;
				float width = this.bounds.Width;
				float height = this.bounds.Height;
				float neckY = this.funnel.NeckHeight;
				float neckWidth = this.funnel.NeckWidth;
				PointF[] points;
				if (neckY <= y)
				{
					points = new PointF[]
					{
						new PointF(x + ((width * (1f - this.bottomFactor)) / 2f), y),
						new PointF(x + ((width * (1f - this.topFactor)) / 2f), y + height),
						new PointF(x + ((width * (1f + this.topFactor)) / 2f), y + height),
						new PointF(x + ((width * (1f + this.bottomFactor)) / 2f), y)
					};
				}
				else if (neckY >= (y + height))
				{
					points = new PointF[]
					{
						new PointF(x + ((width - neckWidth) / 2f), y),
						new PointF(x + ((width - neckWidth) / 2f), y + height),
						new PointF(x + ((width + neckWidth) / 2f), y + height),
						new PointF(x + ((width + neckWidth) / 2f), y)
					};
				}
				else
				{
					points = new PointF[]
					{
						new PointF(x + ((width - neckWidth) / 2f), y),
						new PointF(x + ((width - neckWidth) / 2f), neckY),
						new PointF(x, y + height),
						new PointF(x + width, y + height),
						new PointF(x + ((width + neckWidth) / 2f), neckY),
						new PointF(x + ((width + neckWidth) / 2f), y)
					};
				}
				// Fill is skipped when absent or marked no-fill; the outline is drawn closed over
				// the same points.
				if (this.FillStyle != null && !this.FillStyle.IsNoFill)
				{
					graphics.FillPolygon(this.FillStyle, points);
				}
				if (this.LineStyle != null)
				{
					graphics.DrawPolygon(this.LineStyle, points, true);
				}
			}
		}
	}
}

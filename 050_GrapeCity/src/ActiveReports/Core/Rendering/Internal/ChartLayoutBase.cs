/*
 * Lays out and draws category charts: line, pie and 3-D pie. ChartLayoutBase.Draw counts the
 * visible series, takes the longest one as the point count and clips that range to the X axis. It
 * stores the result in firstIndex and pointCount and then calls the subclass's DrawSeries.
 * PieLayout works in two passes: Prepare measures outside labels and explode margins, and Draw
 * uses those cached sizes to fit a radius and spread one full circle over the positive sums of
 * every visible series. DepthPieLayout replaces only the slice drawing, building extruded
 * cylinders instead of flat segments.
 */
#nullable disable
using System;
using System.Collections;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal abstract class ChartLayoutBase: SeriesRendererBase
	{
		/// <summary>
		/// Index of the first point to draw after axis clipping; set by Draw just before DrawSeries
		/// runs.
		/// </summary>
		protected int firstIndex;

		/// <summary>
		/// Number of points to draw from firstIndex on; also set by Draw, and never zero when
		/// DrawSeries is called.
		/// </summary>
		protected int pointCount;

		/// <summary>
		/// Count of series in the filtered collection, recomputed on each Draw.
		/// </summary>
		protected int visibleSeriesCount;

		protected abstract void DrawSeries(Graphics3DBase device, ChartLayer chartLayer);

		public override void Draw(Graphics3DBase device)
		{
			int start = 0;
			int count = 0;
			// The point count starts as the length of the longest visible series, so shorter
			// series may lack values near the end of the range.
			IEnumerable enumerable = this.GetFilteredSeriesColl();
			this.visibleSeriesCount = 0;
			foreach (ChartSeries2 seriesView in enumerable)
			{
				this.visibleSeriesCount++;
				count = Math.Max(count, seriesView.Series.Count);
			}
			// With no visible series there is nothing to lay out, so DrawSeries is not called.
			if (this.visibleSeriesCount == 0)
			{
				return;
			}
			// Narrows the range to the points the X axis shows; an axis that shows none leaves
			// count at zero, and drawing stops.
			ChartLayoutBase.ClipRange(ref start, ref count, this.Layer.AxisX);
			if (count <= 0)
			{
				return;
			}
			this.firstIndex = start;
			this.pointCount = count;
			this.DrawSeries(device, this.Layer);
		}

		/// <summary>
		/// Intersects [start, start+count) with the axis range [first, first+length), clamping
		/// count at zero. For example, start 0, count 10 and an axis range of first 2, length 5
		/// become start 2, count 8, and then count 2-2+5 = 5.
		/// </summary>
		internal static void ClipRange(ref int start, ref int count, ChartAxis axis)
		{
			int first;
			int length;
			axis.GetPointsRange(out first, out length);
			// Moves the start up to the axis's first point and shortens count by the same amount.
			if (first > start)
			{
				int shift = first - start;
				count -= shift;
				start = first;
			}
			// Cuts the tail so the range ends where the axis range ends.
			if (first + length < start + count)
			{
				count = first - start + length;
			}
			if (count < 0)
			{
				count = 0;
			}
		}

		/// <summary>
		/// Count is 1 and Value or YValue map to index 0; any other kind gives -1.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes idx)
		{
			int index = -1;
			switch (idx)
			{
			case SeriesIndexes.Count:
				index = 1;
				break;
			case SeriesIndexes.Value:
			case SeriesIndexes.YValue:
				index = 0;
				break;
			}
			return index;
		}
	}
    /// <summary>
    /// Reuses the bar renderer's layout but produces only marker positions, with no bar shapes.
    /// </summary>
    internal class LineLayout: BarSeriesRendererBase
	{
		public LineLayout()
		{
		}

		public LineLayout(float barGapPct) : base(barGapPct)
		{
		}

		/// <summary>
		/// Always true, so line output is clipped to the plot area.
		/// </summary>
		public override bool ClippingRequired
		{
			get
			{
				return true;
			}
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			// A single legend entry per series with no marker glyph.
			LegendItem2 legend = new LegendItem2(StdLegendMarkers.None, seriesView, seriesView.LegendText);
			return new global::LegendItem2[]
			{
				legend
			};
		}

		/// <summary>
		/// The shape is null, so nothing bar-like is drawn; only the marker position is computed.
		/// </summary>
		protected override void GetBarShape(ChartSeries2 viewInfo, int seriesIdx, int inChartSeriesIdx, out ChartDrawable markShape, out PointF markPos)
		{
			markPos = this.GetMarkerPosition(viewInfo, inChartSeriesIdx);
			markShape = null;
		}

		/// <summary>
		/// X is the middle of the point's slot on the X axis. Y is the point's world value, raised
		/// to the hole value's world position when it falls below it, so the result is the larger
		/// of the two.
		/// </summary>
		private PointF GetMarkerPosition(ChartSeries2 viewInfo, int pointIndex)
		{
			DataSeriesWrapper series = viewInfo.Series;
			float holeY = this.Layer.AxisY.ToWorldFromValue(this.Layer.AxisY.HoleValue);
			float valueY = this.Layer.AxisY.ToWorldFromValue(series[pointIndex]);
			if (holeY > valueY)
			{
				valueY = holeY;
			}
			float left;
			float right;
			this.Layer.AxisX.GetPointBounds(pointIndex, out left, out right);
			return new PointF((right + left) / 2f, valueY);
		}
	}
    internal class PieLayout : SeriesRendererBase
	{
		/// <summary>
		/// The label tick length and gap below are fractions of the radius. BuildOutsideLabel
		/// receives the radius as its scale, so MeasureLabels can reserve the same fractions.
		/// </summary>
		private const float OUTSIDE_LABEL_OFFSET = 0.2f;

		private const float OUTSIDE_LABEL_TICKLEN = 0.15f;

		private const float DOUGHNUT_MARGIN_RATIO = 0.03f;

		/// <summary>
		/// Width is the widest outside label and Height is the largest half height, each including
		/// its border; set by MeasureLabels.
		/// </summary>
		private SizeF maxLabelSize;

		/// <summary>
		/// Per-axis sum of radius fractions taken by explode offsets, label ticks and the doughnut
		/// margin; the radius is divided by 1 plus these.
		/// </summary>
		private SizeF radiusMargins;

		/// <summary>
		/// Pie values are not mapped onto axes, so false.
		/// </summary>
		public override bool IsAxisRanged
		{
			get
			{
				return false;
			}
		}

		public override void Prepare(ChartMeasureDevice device)
		{
			base.Prepare(device);
			// Labels must be measured before Draw, because the radius and the label bounds depend
			// on the cached sizes.
			this.MeasureLabels(device, this.Layer);
		}

		public override void Draw(Graphics3DBase device)
		{
			float worldWidth = this.Layer.AxisX.WorldWidth;
			float worldHeight = this.Layer.AxisY.WorldWidth;
			IEnumerable filteredSeriesColl = this.GetFilteredSeriesColl();
			// The total sums the positive values of all filtered series, so all series together
			// share one circle of 2π.
			double total = 0.0;
			foreach (ChartSeries2 seriesView in filteredSeriesColl)
			{
				total += seriesView.Series.GetFunctionValue(AggregateFunc.PosSum);
			}
			// A total of zero or less leaves no angle to share out; nothing, not even markers, is
			// drawn.
			if (total <= 0.0)
			{
				return;
			}
			// Radians per data unit; a value of 25 out of a total of 100 sweeps π/2.
			float anglePerUnit = (float)(6.2831853071795862 / total);
			float startAngle = 0f;
			bool startAngleSet = false;
			PointF center = new PointF(worldWidth / 2f, worldHeight / 2f);
			// Half of each world dimension, less the label room, divided by 1 plus the margins,
			// with the smaller result winning. For example, a width of 10, a height of 8, label
			// size (2, 1) and margins (0.38, 0.23) give min(3/1.38, 3/1.23) ≈ 2.17.
			float radius = Math.Min((worldWidth / 2f - this.maxLabelSize.Width) / (1f + this.radiusMargins.Width), (worldHeight / 2f - this.maxLabelSize.Height) / (1f + this.radiusMargins.Height));
			if (radius > 200f)
			{
				int seriesIndex = 0;
				foreach (ChartSeries2 seriesView in filteredSeriesColl)
				{
					// The start angle comes only from the first series, negated; it is then passed
					// by ref so later series continue where earlier ones ended.
					if (!startAngleSet)
					{
						if (seriesView.Style is PieStyle pieStyle)
						{
							startAngle = -pieStyle.StartAngle;
						}
						startAngleSet = true;
					}
					if (seriesView.Series.Count > 0)
					{
						// The series index grows only for series whose slices are drawn, so marker
						// positions are keyed by that running number.
						if (seriesView.Style != null || seriesView.Point.HasPerPointStyles)
						{
							this.DrawSlices(device, center, radius, anglePerUnit, ref startAngle, seriesView, seriesIndex++);
						}
					}
				}
			}
			// Markers are drawn after all slices so they sit on top of them.
			this.Layer.MarkerData.DrawMarkers(device);
		}

		public override int SeriesIndex(SeriesIndexes idx)
		{
			int index = -1;
			switch (idx)
			{
			case SeriesIndexes.Count:
				index = 1;
				break;
			case SeriesIndexes.Value:
				index = 0;
				break;
			}
			return index;
		}

		public override global::LegendItem2[] CreateLegendItems(ChartSeries2 seriesView)
		{
			return this.CreateLegendMarkers(seriesView, StdLegendMarkers.Bar);
		}

		/// <summary>
		/// Fills maxLabelSize and radiusMargins from the filtered series. Each PieStyle series adds
		/// its largest explode factor (series or per point) plus 0.2 and 0.15 to the width margin,
		/// and plus 0.2 to the height margin, since the 0.15 tick runs horizontally. A 0.03 margin
		/// is added once at the end.
		/// </summary>
		protected virtual void MeasureLabels(ChartMeasureDevice device, ChartLayer layer)
		{
			float labelWidth = 0f;
			float labelHalfHeight = 0f;
			float widthMargin = 0f;
			float heightMargin = 0f;
			foreach (ChartSeries2 seriesView in this.GetFilteredSeriesColl())
			{
				if (seriesView.Style is PieStyle pieStyle)
				{
					float explodeFactor = pieStyle.ExplodeFactor;
					for (int count = seriesView.Series.Count, j = 0; j < count; j++)
					{
						Marker2 marker = seriesView.Point[j].Marker;
						if (pieStyle.OutsideLabels && marker != null && marker.Label != null)
						{
							MarkerLabel label = marker.Label;
							int borderWidth = 0;
							if (label.BorderLine != null && label.BorderLine.Style != LineStyle.None)
							{
								borderWidth = (int)label.BorderLine.Weight;
							}
							TextLabel drawable = new TextLabel(new TextStyle2
							{
								Font = label.Font.Font
							}, PointF.Empty, layer.GetLabelText(seriesView, j, label.Format));
							SizeF sizeF = device.MeasureText(drawable).Bounds.Size;
							// The border is counted on both sides for the width, but only once for
							// the half height.
							labelWidth = Math.Max(labelWidth, sizeF.Width + (float)(borderWidth * 2));
							labelHalfHeight = Math.Max(labelHalfHeight, sizeF.Height / 2f + (float)borderWidth);
						}
						if (seriesView.Point.IsStyleSpecified(j) && seriesView.Point[j].SeriesStyle is PieStyle pointStyle)
						{
							explodeFactor = Math.Max(explodeFactor, pointStyle.ExplodeFactor);
						}
					}
					widthMargin += explodeFactor + 0.2f + 0.15f;
					heightMargin += explodeFactor + 0.2f;
				}
			}
			widthMargin += 0.03f;
			heightMargin += 0.03f;
			this.radiusMargins = new SizeF(widthMargin, heightMargin);
			this.maxLabelSize = new SizeF(labelWidth, labelHalfHeight);
		}

		protected virtual void DrawSlices(Graphics3DBase device, PointF center, float radius, float anglePerUnit, ref float angle, ChartSeries2 seriesView, int seriesIndex)
		{
			PieStyle pieStyle = seriesView.Style as PieStyle;
			bool outsideLabels = pieStyle != null && pieStyle.OutsideLabels;
			float holeSize = 0f;
			if (pieStyle != null)
			{
				holeSize = pieStyle.HoleSize;
			}
			int count = seriesView.Series.Count;
			ArrayList segments = new ArrayList(count);
			ArrayList labels = new ArrayList(count * 2);
			DrawContext context = new DrawContext();
			// Empty and non-positive points get no slice, yet the point index i is kept so styles
			// and markers stay matched to the data.
			for (int i = 0; i < count; i++)
			{
				double value = seriesView.Series[i];
				if (!seriesView.Series.IsEmpty(i) && !(value <= 0.0))
				{
					float sweep = (float)(value * (double)anglePerUnit);
					if ((angle -= sweep) <= 6.2831853071795862)
					{
						angle += 6.28318548f;
					}
					float midAngle = angle + sweep / 2f;
					// The fill is fitted to a radius-by-radius rectangle at the origin.
					DonutSegment segment = new DonutSegment(seriesView.GetPointFillStyle(i, new RectangleF(0f, 0f, radius, radius), false), seriesView.GetPointBorderStyle(i), i, seriesView.ControlMouseHandler);
					float explodeFactor = this.GetExplodeFactor(seriesView, i);
					segment.InnerRY = (segment.InnerRX = radius * holeSize);
					segment.OuterRY = (segment.OuterRX = radius);
					segment.StartAngle = angle;
					segment.SweepAngle = sweep;
					// Exploded slices move their center outward along the mid-angle by radius
					// times the explode factor.
					segment.Center = ((explodeFactor > 0f) ? new PointF(center.X + (float)Math.Cos(midAngle) * radius * explodeFactor, center.Y + (float)Math.Sin(midAngle) * radius * explodeFactor) : center);
					segments.Add(segment);
					// Labels are placed only when the series marker has a non-empty label format.
					if (seriesView.Marker != null && seriesView.Marker.Label != null && seriesView.Marker.Label.Format.Length > 0)
					{
						if (outsideLabels)
						{
							labels.AddRange(this.GetOutsideLabelMarkers(center, radius, midAngle, seriesView, pieStyle, i, context));
						}
						else
						{
							// Places the label halfway between the hole edge and the outer edge,
							// shifted by the explode offset. For example, hole 0.5 with no explode
							// gives 0.75 of the radius.
							float labelRadius = radius * (holeSize + 1f + 2f * explodeFactor) / 2f;
							PointF pos = new PointF(center.X + (float)Math.Cos(midAngle) * labelRadius, center.Y + (float)Math.Sin(midAngle) * labelRadius);
							this.PutMarkerPosition(seriesIndex, i, pos);
						}
					}
				}
			}
			// All segments of the series are drawn before its outside labels, so the labels
			// overlay the slices.
			device.Draw(segments);
			if (labels.Count > 0)
			{
				device.Draw(labels);
			}
		}

		/// <summary>
		/// Reads the per-point style; a point whose style is not a PieStyle is treated as not
		/// exploded.
		/// </summary>
		protected float GetExplodeFactor(ChartSeries2 seriesView, int pointIndex)
		{
			if (!(seriesView.Point[pointIndex].SeriesStyle is PieStyle pieStyle))
			{
				return 0f;
			}
			return pieStyle.ExplodeFactor;
		}

		protected float GetHoleSize(ChartSeries2 seriesView, int pointIndex)
		{
			if (!(seriesView.Point[pointIndex].SeriesStyle is PieStyle pieStyle))
			{
				return 0f;
			}
			return pieStyle.HoleSize;
		}

		protected ICollection GetOutsideLabelMarkers(PointF center, float radius, double angle, ChartSeries2 seriesView, PieStyle pieStyle, int pointIndex, DrawContext context)
		{
			return this.BuildOutsideLabel(center, radius, angle, seriesView, pieStyle, pointIndex, radius, context);
		}

		/// <summary>
		/// Builds a leader line and a text label for one slice. The line runs from the slice's
		/// outer edge, out radially by 0.2 of scale, then horizontally by 0.15 of scale away from
		/// the center. It returns an empty list when the adjusted label box misses the plot area.
		/// </summary>
		protected ICollection BuildOutsideLabel(PointF center, float radius, double angle, ChartSeries2 seriesView, PieStyle pieStyle, int pointIndex, float scale, DrawContext context)
		{
			ArrayList items = new ArrayList(2);
			float explodeFactor = this.GetExplodeFactor(seriesView, pointIndex);
			Marker2 marker = seriesView.Point[pointIndex].Marker;
			// Falls back to the series marker when the point has none.
			if (marker == null)
			{
				marker = seriesView.Marker;
			}
			// Normalizes the angle to [0, 2π) so the side test below works for any input.
			angle = Math.IEEERemainder(angle, 6.2831853071795862);
			if (angle < 0.0)
			{
				angle += 6.2831853071795862;
			}
			// Angles strictly between π/2 and 3π/2 point left of center, so the label grows
			// leftward.
			bool leftSide = angle > 1.5707963267948966 && angle < 4.71238898038469;
			PointF[] points = new PointF[3];
			float edgeRadius = radius * (1f + explodeFactor);
			points[0] = new PointF(center.X + (float)Math.Cos(angle) * edgeRadius, center.Y + (float)Math.Sin(angle) * edgeRadius);
			points[1] = new PointF(points[0].X + (float)Math.Cos(angle) * scale * 0.2f, points[0].Y + (float)Math.Sin(angle) * scale * 0.2f);
			points[2] = new PointF(points[1].X + 0.15f * (leftSide ? (0f - scale) : scale), points[1].Y);
			TextStyle2 style = new TextStyle2();
			style.Anchor = (leftSide ? (TextAnchor.MiddleLeft | TextAnchor.TopCenter) : (TextAnchor.MiddleRight | TextAnchor.BottomRight));
			style.Color = marker.Label.Font.Color;
			style.Font = marker.Label.Font.Font;
			style.Angle = marker.Label.Font.Angle;
			// The label box is the widest label width by the full label height, twice the cached
			// half height.
			style.ExternalBounds = new SizeF(this.maxLabelSize.Width, this.maxLabelSize.Height * 2f);
			string text = this.Layer.GetLabelText(seriesView, pointIndex, marker.Label.Format);
			// The shared DrawContext shifts this box away from labels already placed for the same
			// series.
			RectangleF bounds = context.AvoidOverlap(new RectangleF(points[2], style.ExternalBounds), leftSide);
			PointF location = default(PointF);
			RectangleF boundRect = this.Layer.PlotArea.BoundRect;
			// The plot area's size is placed at the origin to match the world coordinates the
			// label is tested in.
			boundRect = new RectangleF(location, boundRect.Size);
			if (boundRect.IntersectsWith(bounds))
			{
				points[2] = bounds.Location;
				TextLabel label = new TextLabel(style, points[2], text);
				label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
				label.BoundLineStyle = marker.Label.BorderLine;
				items.Add(new Polyline3D(new Pen2(marker.Label.Font.Color), points));
				items.Add(label);
			}
			return items;
		}
	}
	internal class DepthPieLayout: PieLayout
	{
		/// <summary>
		/// Thickness as a fraction of the diameter, kept in [0, 1] by the Depth setter.
		/// </summary>
		private float depth;

		public DepthPieLayout()
			: this(0.2f)
		{
		}

		public DepthPieLayout(float depth)
		{
			this.Depth = depth;
		}

		public float Depth
		{
			get
			{
				return this.depth;
			}
			set
			{
				// Clamps the value, so 1.5 becomes 1 and -0.1 becomes 0.
				this.depth = Math.Max(0f, Math.Min(1f, value));
			}
		}

		protected override void DrawSlices(Graphics3DBase device, PointF center, float radius, float anglePerUnit, ref float angle, ChartSeries2 seriesView, int seriesIndex)
		{
			int count = seriesView.Series.Count;
			PieStyle pieStyle = seriesView.Style as PieStyle;
			bool outsideLabels = pieStyle != null && pieStyle.OutsideLabels;
			float holeSize = 0f;
			if (pieStyle != null)
			{
				holeSize = pieStyle.HoleSize;
			}
			// The extrusion height, for example a radius of 50 and a depth of 0.2 give 20.
			float thickness = radius * 2f * this.depth;
			// Cylinders are stored by point index; points that are skipped leave no entry.
			Hashtable cylinders = new Hashtable(count);
			ArrayList labels = new ArrayList(count * 2);
			DrawContext context = new DrawContext();
			for (int i = 0; i < count; i++)
			{
				double value = seriesView.Series[i];
				if (!(value <= 0.0))
				{
					float explodeFactor = this.GetExplodeFactor(seriesView, i);
					float sweep = (float)(value * (double)anglePerUnit);
					if ((angle -= sweep) <= 6.2831853071795862)
					{
						angle += 6.28318548f;
					}
					float midAngle = angle + sweep / 2f;
					// Explode is passed as an offset relative to the center, since the drawing
					// plane is moved to the center below.
					PointF offset = new PointF((float)Math.Cos(midAngle) * radius * explodeFactor, (float)Math.Sin(midAngle) * radius * explodeFactor);
					Cylinder2 cylinder = new Cylinder2(seriesView.GetPointBorderStyle(i), seriesView.GetPointFillStyle(i, new RectangleF(0f, 0f, radius, radius), false), offset, radius, radius, thickness, angle, sweep);
					cylinder.InnerFactor = holeSize;
					if (seriesView.ControlMouseHandler != null)
					{
						cylinder.MouseHandler = seriesView.ControlMouseHandler;
						cylinder.PointIndex = i;
					}
					cylinders[i] = cylinder;
					if (seriesView.Marker != null && seriesView.Marker.Label != null && seriesView.Marker.Label.Format.Length > 0)
					{
						if (outsideLabels)
						{
							labels.AddRange(this.GetOutsideLabelMarkers(center, radius, midAngle, seriesView, pieStyle, i, context));
						}
						else
						{
							float labelRadius = radius * (holeSize + 1f + 2f * explodeFactor) / 2f;
							PointF pos = new PointF(center.X + (float)Math.Cos(midAngle) * labelRadius, center.Y + (float)Math.Sin(midAngle) * labelRadius);
							this.PutMarkerPosition(seriesIndex, i, pos);
						}
					}
				}
			}
			using (new Graphics3DBase.StateScope(device))
			{
				Vector3d origin = device.PlaneOrigin;
				Vector3d axisX = device.PlaneAxisX;
				Vector3d axisY = device.PlaneAxisY;
				Vector3d normal = device.PlaneNormal;
				// Moves the plane origin to the pie center and back by the thickness along the
				// normal, with the plane axes set to the unit X and Y vectors.
				origin += axisX * center.X + axisY * center.Y - normal * thickness;
				device.SetPlane(origin, Vector3d.OrtX, Vector3d.OrtY);
				device.Draw(cylinders.Values);
			}
			// Labels are drawn after the StateScope block, outside the moved plane, in the chart's
			// own coordinates.
			if (labels.Count > 0)
			{
				device.Draw(labels);
			}
		}
	}
}

/*
 * Chart layer renderers that turn series views into shapes drawn on a viewport, plus two drawables
 * for single candlestick and OHLC marks. SeriesLayerBase.Draw counts the filtered views and clips
 * the point range to the X axis. It then calls DrawSeries. PerPointLayerBase implements DrawSeries
 * by calling BeginDraw, then ComputePoint for each non-empty point in the clipped range, then
 * EndDraw, and hands the returned points to the layer's marker data. PieLayer measures outside
 * labels in Prepare so that Draw can shrink the radius to fit them, and Pie3DLayer reuses that
 * measurement but draws cylinder slices on a shifted plane.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using System.Drawing;
using System.Globalization;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	#region HighLowBarLayer

	/// <summary>
	/// Bubble-based layer whose X values come from a range series built from 0.5 and XAxis.Max +
	/// 0.5, with series 0 giving Y and series 1 giving the bubble size.
	/// </summary>
	internal sealed class HighLowBarLayer : BubbleRenderer
	{

		#region Methods

		protected override void GetBubbleSeries(SeriesView view, out WrappedSeries xSeries, out WrappedSeries ySeries, out WrappedSeries sizeSeries)
		{
			// The view needs at least SeriesIndex(Count) series, which is 2 here; with fewer it
			// throws before any out parameter is assigned.
			if (view.SeriesSet.Count < this.SeriesIndex(SeriesIndexes.Count)) {
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "You should specify at least {0} series in the series view for this chart type", this.SeriesIndex(SeriesIndexes.Count)));
			}
			xSeries = new WrappedSeries(new RangeSeries(0.5, XAxis.Max + 0.5));
			ySeries = view.SeriesSet[0];
			sizeSeries = view.SeriesSet[1];
		}

		protected override void GetItemRange(SeriesView view, out int first, out int last)
		{
			// Clamps the item range to the axis. For example, Min = -1.5, Max = 10.7 and 20 points
			// give first = max(-1, 0) = 0 and last = min(9, 20) = 9, because the casts truncate
			// toward zero.
			first = Math.Max((int)XAxis.Min, 0);
			last = Math.Min((int)XAxis.Max - 1, view.Series.Count);
		}
		#endregion
		#region Public methods
		/// <summary>
		/// Maps roles to series positions: Count is 2, Value (the size series) is 1 and YValue is
		/// 0; any other role gives -1.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes index)
		{
			int result = -1;
			switch (index) {
				case SeriesIndexes.Count:
					result = 2;
					break;
				case SeriesIndexes.Value:
					result = 1;
					break;
				case SeriesIndexes.YValue:
					result = 0;
					break;
			}
			return result;
		}

		#endregion

	}

	#endregion

	#region CandlestickLayer

	/// <summary>
	/// Draws one candlestick per point from four series, in the order high, low, open, close.
	/// </summary>
	internal class CandlestickLayer : PerPointLayerBase
	{

		#region Fields

		/// <summary>
		/// Holds the series set of the view being drawn; it is valid only between BeginDraw and
		/// EndDraw, which sets it back to null.
		/// </summary>
		private SeriesCollection2 seriesSet;

		/// <summary>
		/// A single bar is reused for every point: ComputePoint sets its values and renders it
		/// straight away.
		/// </summary>
		private CandlestickBar bar;

		private SeriesView seriesView;

		#endregion

		#region Methods

		protected override void BeginDraw(Viewport3D viewport, SeriesView view)
		{
			seriesSet = view.SeriesSet;
			bar = new CandlestickBar();
			bar.DrawStyle = view.Style as CandlestickStyle;
			// The body width is 0.8 of an X cell (0.4 * 2), so a cell width of 10 gives a body 8
			// wide. The value is written into the view's style object, which the bar shares.
			bar.DrawStyle.BodyWidth = base.Layer.AxisX.CellWidth * 0.4f * 2f;
			seriesView = view;
		}

		/// <summary>
		/// Releases the per-draw references taken in BeginDraw.
		/// </summary>
		protected override void EndDraw(Viewport3D viewport, SeriesView view)
		{
			seriesSet = null;
			bar = null;
			seriesView = null;
		}

		protected override void ComputePoint(Viewport3D viewport, float x, int index, out PointF point)
		{
			// A point missing any of its four values is not drawn and reports PointF.Empty as its
			// marker position.
			if (seriesSet[0].IsNull(index) || seriesSet[1].IsNull(index) || seriesSet[2].IsNull(index) || seriesSet[3].IsNull(index)) {
				point = PointF.Empty;
				return;
			}
			// Each raw value is converted to a world Y coordinate before it is passed to the bar.
			double high = base.Layer.AxisY.ToWorldFromValue(seriesSet[0][index]);
			double low = base.Layer.AxisY.ToWorldFromValue(seriesSet[1][index]);
			double open = base.Layer.AxisY.ToWorldFromValue(seriesSet[2][index]);
			double close = base.Layer.AxisY.ToWorldFromValue(seriesSet[3][index]);
			base.Layer.AxisY.ToWorldFromValue(high);
			bar.SetValues(x, high, low, open, close);
			bar.Render(viewport);
			// The marker anchor is the world Y of series 0 at the centre X of the point.
			point = new PointF(x, (float)high);
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Only Count is overridden, to 4; other roles fall back to SeriesLayerBase, where Value
		/// and YValue both map to 0.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes index)
		{
			if (index != SeriesIndexes.Count) { return base.SeriesIndex(index); }
			return 4;
		}

		/// <summary>
		/// Each view gets one open/close legend entry.
		/// </summary>
		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			LegendItemBase item = new OpenCloseLegendItem(view);
			return new LegendItemBase[] { item };
		}

		#endregion

	}

	#endregion

	#region SeriesLayerBase

	/// <summary>
	/// Base for renderers that draw one index range of points shared by all views; Draw sets
	/// startIndex and pointCount before it calls DrawSeries.
	/// </summary>
	internal abstract class SeriesLayerBase : SeriesRenderer2
	{

		#region Fields

		/// <summary>
		/// First point index to draw, set by Draw after clipping to the X axis.
		/// </summary>
		protected int startIndex;

		/// <summary>
		/// Number of points to draw from startIndex; it is at least 1 whenever DrawSeries runs.
		/// </summary>
		protected int pointCount;

		/// <summary>
		/// Number of filtered views counted in the latest Draw.
		/// </summary>
		protected int seriesCount;

		#endregion

		#region Methods

		protected abstract void DrawSeries(Viewport3D viewport, Series2 layer);

		public override void Draw(Viewport3D viewport)
		{
			// first starts at 0 and count grows to the length of the longest view, so the
			// unclipped range covers every point of every view.
			int first = 0, count = 0;

			IEnumerable views = GetFilteredSeriesColl();
			seriesCount = 0;
			foreach (SeriesView view in views) {
				seriesCount++;
				count = Math.Max(count, view.Series.Count);
			}
			// When there are no views, or nothing is left after clipping, DrawSeries is not called
			// and startIndex and pointCount keep their earlier values.
			if (seriesCount == 0) { return; }

			ClipRange(ref first, ref count, base.Layer.AxisX);
			if (count <= 0) { return; }
			startIndex = first;
			pointCount = count;

			DrawSeries(viewport, Layer);
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Intersects [first, first + count) with the axis range [axisFirst, axisFirst +
		/// axisCount). Example: first = 0, count = 20, axisFirst = 5, axisCount = 8. First becomes
		/// 5 and count becomes 15. The end, 20, is past 13, so count becomes 5 - 5 + 8 = 8. A range
		/// that does not overlap the axis ends with count 0.
		/// </summary>
		internal static void ClipRange(ref int first, ref int count, Axis2 axis)
		{
			int axisFirst, axisCount;
			axis.GetPointsRange(out axisFirst, out axisCount);
			if (axisFirst > first) {
				int skipped = axisFirst   - first;
				count = count - skipped;
				first = axisFirst;
			}
			if (axisFirst + axisCount < first + count) { count = axisFirst - first + axisCount; }
			if (count < 0)     { count = 0; }
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Default layout is a single series used for both Value and YValue; any other role gives
		/// -1.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes index)
		{
			int result = -1;
			switch (index) {
				case SeriesIndexes.Count:
					result = 1;
					break;
				case SeriesIndexes.Value:
				case SeriesIndexes.YValue:
					result = 0;
					break;
			}
			return result;
		}

		#endregion

	}

	#endregion

	#region ClippedPointLayer

	/// <summary>
	/// Bar renderer that produces positions but no marker shape, and always reports that clipping
	/// is required.
	/// </summary>
	internal class ClippedPointLayer : BarSeriesRenderer
	{

		#region Constructors

		public ClippedPointLayer()
		{

		}

		public ClippedPointLayer(float dropDistance)
			: base(dropDistance)
		{

		}

		#endregion

		#region Public methods

		public override bool ClippingRequired { get { return true; } }

		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			// Legend entry with no marker symbol, captioned with the view's legend text.
			LegendItem2 item = new LegendItem2(StdLegendMarkers.None, view, view.LegendText);
			return new LegendItemBase[] { item };
		}

		#endregion

		#region Methods

		/// <summary>
		/// marker is left null, so each point yields only its position.
		/// </summary>
		protected override void CreateBarShape(SeriesView view, int seriesIndex, int pointIndex, out Drawable marker, out PointF position)
		{
			position = GetPointPosition(view, pointIndex);
			marker = null;
		}

		/// <summary>
		/// The position is the horizontal centre of the point's X bounds. Its Y is raised to at
		/// least the axis hole value in world units, so a hole at world 3 and a value at world 1
		/// give Y = 3.
		/// </summary>
		private PointF GetPointPosition(SeriesView view, int index)
		{
			WrappedSeries series = view.Series;
			float hole = base.Layer.AxisY.ToWorldFromValue(base.Layer.AxisY.HoleValue);
			float value = base.Layer.AxisY.ToWorldFromValue(series[index]);
			if (hole > value) { value = hole; }

			float left, right;
			base.Layer.AxisX.GetPointBounds(index, out left, out right);

			return new PointF((right + left) / 2, value);
		}

		#endregion

	}

	#endregion

	#region PieLayer

	/// <summary>
	/// Pie renderer in which the slices of all filtered views share one circle; each sweep is
	/// scaled by the positive sum of every view, and the angle carries over from one view to the
	/// next.
	/// </summary>
	internal class PieLayer : SeriesRenderer2
	{

		#region Fields

		/// <summary>
		/// Length of the radial leader segment as a fraction of the radius; it is also added to
		/// both margins in MeasureLabels.
		/// </summary>
		private const float OUTSIDE_LABEL_OFFSET = 0.2f;

		/// <summary>
		/// Length of the horizontal leader segment as a fraction of the radius; it is added to the
		/// horizontal margin only.
		/// </summary>
		private const float OUTSIDE_LABEL_TICKLEN = 0.15f;

		/// <summary>
		/// Extra margin fraction that MeasureLabels always adds on both axes.
		/// </summary>
		private const float DOUGHNUT_MARGIN_RATIO = 0.03f;

		/// <summary>
		/// Size of the widest outside label and its largest half-height (borders included),
		/// measured in Prepare.
		/// </summary>
		private SizeF labelSize;
		/// <summary>
		/// Fractions of the radius reserved around the pie on each axis.
		/// </summary>
		private SizeF labelMargin;

		#endregion

		#region Properties

		public override bool IsAxisRanged { get { return false; } }

		#endregion

		#region Public methods

		/// <summary>
		/// Draw reads the sizes measured here, so this must run before Draw.
		/// </summary>
		public override void Prepare(IRenderContext2 context)
		{
			base.Prepare(context);
			MeasureLabels(context, Layer);
		}

		public override void Draw(Viewport3D viewport)
		{
			float width = Layer.AxisX.WorldWidth;
			float height = Layer.AxisY.WorldWidth;

			IEnumerable views = GetFilteredSeriesColl();

			double total = 0.0;
			foreach (SeriesView view in views) {
				total += view.Series.Aggregate(AggregateFunc.PosSum);
			}
			if (total <= 0.0) { return; }
			// scale converts a value to radians: with a total of 200, a value of 50 sweeps π/2.
			float scale = (float)((Math.PI * 2.0) / total);

			float angle = 0f;
			bool angleSet = false;

			PointF center = new PointF(width / 2, height / 2);
			// The radius is half the area minus the label size, divided by 1 plus the margin
			// fraction, taken on the tighter axis. For example, a width of 1000, a label width of
			// 100 and a margin of 0.25 give (500 - 100) / 1.25 = 320 on X.
			float radius = Math.Min((width / 2 - labelSize.Width) / (1 + labelMargin.Width),
								(height / 2 - labelSize.Height) / (1 + labelMargin.Height));

			// do draw
			if (radius > 200) {
				int seriesIndex = 0;
				foreach (SeriesView view in views) {
					// Only the first view sets the start angle, as its StartAngle negated; if that
					// view has no PieStyle, the angle stays 0.
					if (!angleSet) {
						PieStyle style = view.Style as PieStyle;
						if (style != null) { angle = -style.StartAngle; }
						angleSet = true;
					}
					if (view.Series.Count > 0) {
						// seriesIndex advances only for views that are drawn, so it numbers the
						// drawn views for marker positions.
						if (view.Style != null || view.Point.HasPerPointStyles) { DrawSlices(viewport, center, radius, scale, ref angle, view, seriesIndex++); }
					}
				}
			}

			// Draws the markers whose positions DrawSlices set, after all slices are drawn.
			Layer.MarkerData.DrawMarkers(viewport);
		}

		/// <summary>
		/// A pie needs one series, used as Value; YValue and any other role give -1.
		/// </summary>
		public override int SeriesIndex(SeriesIndexes index)
		{
			int result = -1;
			switch (index) {
				case SeriesIndexes.Count:
					result = 1;
					break;
				case SeriesIndexes.Value:
					result = 0;
					break;
			}
			return result;
		}

		public override LegendItemBase[] CreateLegendItems(SeriesView view)
		{
			return CreateLegendMarkers(view, StdLegendMarkers.Bar);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Walks every point of each PieStyle view. An outside label adds its measured width plus
		/// twice the border weight, and half its height plus the border weight. The largest explode
		/// factor, from the view or any per-point style, feeds the margins. Margins add up across
		/// views, so two views with explode 0.1 give a horizontal margin of 2 * (0.1 + 0.2 + 0.15)
		/// + 0.03 = 0.93.
		/// </summary>
		protected virtual void MeasureLabels(IRenderContext2 context, Series2 layer)
		{
			float maxWidth = 0f;
			float maxHalfHeight = 0f;
			float marginX = 0f;
			float marginY = 0f;
			foreach (SeriesView view in GetFilteredSeriesColl()) {
				PieStyle style = view.Style as PieStyle;
				if (style != null) {
					float explode = style.ExplodeFactor;
					for (int count = view.Series.Count, i = 0; i < count; i++) {
						ChartMarker marker = view.Point[i].Marker;
						if (style.OutsideLabels && marker != null && marker.Label != null) {
							MarkerLabel label = marker.Label;
							int border = 0;
							// The border weight counts only when a visible border line is set, and
							// it is truncated to an int.
							if (label.BorderLine != null && label.BorderLine.Style != LineStyle.None) { border = (int)label.BorderLine.Weight; }
							TextLabelShape shape = new TextLabelShape(new TextFont { Font = label.Font.Font }, PointF.Empty, layer.GetLabelText(view, i, label.Format));
							TextMeasurement2 metrics = context.MeasureText(shape);
							maxWidth = Math.Max(maxWidth, metrics.Bounds.Width + border * 2);
							maxHalfHeight = Math.Max(maxHalfHeight, metrics.Bounds.Height / 2 + border);
						}
						// Only points with their own style can raise the explode factor above the
						// view's own.
						if (view.Point.IsStyleSpecified(i)) {
							PieStyle pointStyle = view.Point[i].SeriesStyle as PieStyle;
							if (pointStyle != null) { explode = Math.Max(explode, pointStyle.ExplodeFactor); }
						}
					}
					marginX += explode + OUTSIDE_LABEL_OFFSET + OUTSIDE_LABEL_TICKLEN;
					marginY += explode + OUTSIDE_LABEL_OFFSET;
				}
			}

			marginX  += DOUGHNUT_MARGIN_RATIO;
			marginY += DOUGHNUT_MARGIN_RATIO;

			labelMargin = new SizeF(marginX, marginY);
			labelSize = new SizeF(maxWidth, maxHalfHeight);

		}

		/// <summary>
		/// Builds ring sectors for the positive, non-empty points and advances angle by each sweep,
		/// so the next view starts where this one stopped. The slices are drawn first and the
		/// labels after them.
		/// </summary>
		protected virtual void DrawSlices(Viewport3D viewport, PointF center, float radius, float scale, ref float angle, SeriesView view, int seriesIndex)
		{
			PieStyle style = view.Style as PieStyle;
			bool outsideLabels = style != null && style.OutsideLabels;
			float holeSize = 0f;
			if (style != null)
				holeSize = style.HoleSize;


			int count = view.Series.Count;
			ArrayList slices = new ArrayList(count);
			ArrayList labels = new ArrayList(count * 2);
			LabelOptions labelOptions = new LabelOptions();

			// first, prepare 'rings' draw array
			for (int i = 0; i < count; i++) {
				double value = view.Series[i];
				// Empty and non-positive values get no slice, no label and no angle advance.
				if (view.Series.IsEmpty(i) || value <= 0) { continue; }

				float sweep
					= (float)(value * scale);

				if ((angle -= sweep) <= 2 * Math.PI) { angle += (float)(2.0 * Math.PI); }

				// middle is the slice's bisector, used both for the explode offset and for label
				// placement.
				float middle = angle + sweep / 2;

				RingSectorShape slice = new RingSectorShape(
					view.GetPointFillStyle(i, new RectangleF(0, 0, radius, radius), false),
					view.GetPointBorderStyle(i),
					i, view.ControlMouseHandler);
				float explode = GetExplodeFactor(view, i);
				// The hole radius is holeSize times the radius; a holeSize of 0 gives a full pie.
				slice.InnerRY = slice.InnerRX = radius * holeSize;
				slice.OuterRY = slice.OuterRX = radius;
				slice.StartAngle = angle;
				slice.SweepAngle = sweep;
				// An exploded slice moves its centre along the bisector by radius * explode; a
				// radius of 300 with explode 0.1 shifts it by 30.
				slice.Center = explode > 0 ? new PointF(center.X + (float)Math.Cos(middle) * radius * explode,
					center.Y + (float)Math.Sin(middle) * radius * explode) : center;
				slices.Add(slice);

				// here the markers are composed
				if (view.Marker != null && view.Marker.Label != null && view.Marker.Label.Format.Length > 0) {
					if (outsideLabels) {
						labels.AddRange(GetOutsideLabelShapes(center, radius, middle, view, style, i, labelOptions));
					}
					else {
						// An inside label sits midway between the hole edge and the exploded outer
						// edge; with hole 0.5 and no explode that is 0.75 of the radius.
						float labelRadius = radius * (holeSize + 1 + 2 * explode) / 2f;
						PointF labelPoint = new PointF(center.X + (float)Math.Cos(middle) * labelRadius, center.Y + (float)Math.Sin(middle) * labelRadius);
						SetMarkerPosition(seriesIndex, i, labelPoint);
					}
				}
			}

			// second, draw 'rings'
			viewport.Draw(slices);

			// third, draw labels
			if (labels.Count > 0) {
				viewport.Draw(labels);
			}

		}

		/// <summary>
		/// Returns the per-point explode factor from the point's series style, or 0 when that style
		/// is not a PieStyle.
		/// </summary>
		protected float GetExplodeFactor(SeriesView view, int index)
		{
			PieStyle style = view.Point[index].SeriesStyle as PieStyle;
			if (style == null) { return 0.0f; }

			return style.ExplodeFactor;
		}

		/// <summary>
		/// Returns the per-point hole size from the point's series style, or 0 when that style is
		/// not a PieStyle.
		/// </summary>
		protected float GetHoleSize(SeriesView view, int index)
		{
			PieStyle style = view.Point[index].SeriesStyle as PieStyle;
			if (style == null) { return 0.0f; }

			return style.HoleSize;
		}

		/// <summary>
		/// Outside labels use the pie radius as the length scale for their leader lines.
		/// </summary>
		protected ICollection GetOutsideLabelShapes(PointF center, float radius, double angle, SeriesView view, PieStyle style, int index, LabelOptions options)
		{
			return BuildOutsideLabel(center, radius, angle, view, style, index, radius, options);
		}

		/// <summary>
		/// Builds a three-point leader. It starts at the exploded slice edge, runs outward by
		/// OUTSIDE_LABEL_OFFSET * tickRadius, then runs horizontally by OUTSIDE_LABEL_TICKLEN *
		/// tickRadius toward the slice's side. The text is placed at its end. The result is empty
		/// when the placed label misses the plot area.
		/// </summary>
		protected ICollection BuildOutsideLabel(PointF center, float radius, double angle, SeriesView view, PieStyle style, int index, float tickRadius, LabelOptions options)
		{
			ArrayList shapes = new ArrayList(2);

			float explode = GetExplodeFactor(view, index);
			ChartMarker marker = view.Point[index].Marker;
			// Falls back to the view's marker when the point has none.
			if (marker == null) { marker = view.Marker; }

			// Normalises the angle to [0, 2π) so the left/right test works; for example, -π/2
			// becomes 3π/2, which does not count as left.
			angle = Math.IEEERemainder(angle, 2 * Math.PI);
			if (angle < 0) { angle += 2 * Math.PI; }
			bool isLeft = angle > Math.PI / 2 && angle < 3 * Math.PI / 2;	// boolean : left part of 'pie'?

			PointF[] points = new PointF[3];
			float edge = radius * (1 + explode);
			points[0] = new PointF(center.X + (float)Math.Cos(angle) * edge, center.Y + (float)Math.Sin(angle) * edge);
			points[1] = new PointF(points[0].X + (float)Math.Cos(angle) * tickRadius * OUTSIDE_LABEL_OFFSET,
							   points[0].Y + (float)Math.Sin(angle) * tickRadius * OUTSIDE_LABEL_OFFSET);
			points[2] = new PointF(points[1].X + OUTSIDE_LABEL_TICKLEN * (isLeft ? -tickRadius : tickRadius), points[1].Y);

			TextFont font = new TextFont();
			// Labels on the left side anchor at their top-right corner, so the text extends away
			// from the pie.
			font.Anchor = isLeft ? TextAnchor.TopRight : TextAnchor.TopLeft;
			font.Color = marker.Label.Font.Color;
			font.Font = marker.Label.Font.Font;
			font.Angle = marker.Label.Font.Angle;
			// Every label box is as wide as the widest label and twice as tall as the largest
			// half-height measured in MeasureLabels.
			font.ExternalBounds = new SizeF(labelSize.Width, labelSize.Height * 2);

			string text = Layer.GetLabelText(view, index, marker.Label.Format);

			// The same LabelOptions instance is used for all labels in one DrawSlices call.
			RectangleF labelBounds = options.PlaceAlongAxis(new RectangleF(points[2], font.ExternalBounds), isLeft);

			PointF origin = new PointF(0, 0);
			RectangleF plotBounds = Layer.PlotArea.BoundRect;
			// The plot bounds are moved to the origin, so the intersection test runs in plot-local
			// coordinates.
			plotBounds = new RectangleF(origin, plotBounds.Size);

			if (plotBounds.IntersectsWith(labelBounds)) {
				// The leader's last point moves to the placed label's corner, so the line and the
				// text meet.
				points[2] = labelBounds.Location;
				TextLabelShape label = new TextLabelShape(font, points[2], text);
				label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
				label.BoundLineStyle = marker.Label.BorderLine;
				shapes.Add(new Polygon3D(new Pen2(marker.Label.Font.Color), points));
				shapes.Add(label);
			}
			return shapes;
		}

		#endregion

	}

	#endregion

	#region Pie3DLayer

	/// <summary>
	/// 3D variant in which each slice is a CylinderShape with a thickness of 2 * depth * radius.
	/// </summary>
	internal class Pie3DLayer : PieLayer
	{

		#region Fields

		private float depth;

		#endregion

		#region Constructors

		public Pie3DLayer()
			: this(0.2f) { }

		public Pie3DLayer(float depth) { Depth = depth; }

		#endregion

		#region Properties

		public float Depth
		{
			get { return depth; }
			// Depth is clamped to [0, 1]; for example, 1.5 becomes 1 and -0.2 becomes 0.
			set { depth = Math.Max(0f, Math.Min(1f, value)); }
		}

		#endregion

		#region Methods

		protected override void DrawSlices(Viewport3D viewport, PointF center, float radius, float scale, ref float angle, SeriesView view, int seriesIndex)
		{
			int count = view.Series.Count;
			PieStyle style = view.Style as PieStyle;
			bool outsideLabels = style != null && style.OutsideLabels;
			float holeSize = 0f;
			if (style != null)
				holeSize = style.HoleSize;

			float thickness = radius * 2 * depth;
			// Slices are kept in a Hashtable keyed by point index and drawn from its Values
			// collection.
			Hashtable slices = new Hashtable(count);
			ArrayList labels = new ArrayList(count * 2);
			LabelOptions labelOptions = new LabelOptions();

			for (int i = 0; i < count; i++) {
				double value = view.Series[i];
				// Non-positive values get no slice and no angle advance.
				if (value <= 0) { continue; }
				float explode = GetExplodeFactor(view, i);

				float sweep
					= (float)(value * scale);

				if ((angle -= sweep) <= 2 * Math.PI) { angle += (float)(2 * Math.PI); }
				float middle = angle + sweep / 2;
				// The explode offset is relative to the centre, because the drawing plane is moved
				// to the centre below.
				PointF offset = new PointF((float)Math.Cos(middle) * radius * explode, (float)Math.Sin(middle) * radius * explode);

				CylinderShape slice =
					new CylinderShape(
						view.GetPointBorderStyle(i),
						view.GetPointFillStyle(i, new RectangleF(0, 0, radius, radius), false),
						offset, radius, radius, thickness, angle, sweep);
				slice.InnerFactor = holeSize;

				// Owner and ZOrder are set only when the view has a mouse handler.
				if (view.ControlMouseHandler != null) { slice.Owner = view.ControlMouseHandler; slice.ZOrder = i; }
				slices[i] = slice;

				// here the markers are composed
				if (view.Marker != null && view.Marker.Label != null && view.Marker.Label.Format.Length > 0) {
					if (outsideLabels) {
						labels.AddRange(GetOutsideLabelShapes(center, radius, middle, view, style, i, labelOptions));
					}
					else {
						float labelRadius = radius * (holeSize + 1 + 2 * explode) / 2f;
						PointF labelPoint = new PointF(center.X + (float)Math.Cos(middle) * labelRadius, center.Y + (float)Math.Sin(middle) * labelRadius);

						SetMarkerPosition(seriesIndex, i, labelPoint);
					}
				}
			}

			// draw
			using (new Viewport3D.StateScope(viewport)) {
				Vector3d origin = viewport.PlaneOrigin; Vector3d axisX = viewport.PlaneAxisX; Vector3d axisY = viewport.PlaneAxisY; Vector3d normal = viewport.PlaneNormal;
				origin += axisX * center.X + axisY * center.Y - normal * thickness;
				viewport.SetPlane(origin, Vector3d.UnitX, Vector3d.UnitY);
				viewport.Draw(slices.Values);
			}
			// Labels are drawn after the scope ends, in the viewport's original plane.
			if (labels.Count > 0) {
				viewport.Draw(labels);
			}
		}

		#endregion

	}

	#endregion

	#region PerPointLayerBase

	/// <summary>
	/// Draws only the first visible view, one point at a time, through BeginDraw, ComputePoint and
	/// EndDraw.
	/// </summary>
	internal abstract class PerPointLayerBase : SeriesLayerBase
	{

		#region Methods

		protected abstract void BeginDraw(Viewport3D viewport, SeriesView view);

		protected abstract void EndDraw(Viewport3D viewport, SeriesView view);

		protected abstract void ComputePoint(Viewport3D viewport, float x, int index, out PointF point);

		#endregion
		#region Public methods

		/// <summary>
		/// Stops at the first visible view, so at most one view is returned.
		/// </summary>
		public override IEnumerable GetFilteredSeriesColl()
		{
			ArrayList result = new ArrayList();
			foreach (SeriesView view in Layer.SeriesViews) {
				if (view.Visible) {
					result.Add(view);
					break;
				}
			}
			return result;
		}

		#endregion

		#region Methods

		protected override void DrawSeries(Viewport3D viewport, Series2 layer)
		{
			SeriesView view = null;
			foreach (SeriesView item in GetFilteredSeriesColl()) { view = item; break; }
			if (null == view) { return; }
			// Throws when the view has fewer series than SeriesIndex(Count) requires, for example
			// fewer than 4 for candlesticks.
			if (view.SeriesSet.Count < this.SeriesIndex(SeriesIndexes.Count)) {
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "You should specify at least {0} series in the series view for this chart type", this.SeriesIndex(SeriesIndexes.Count)));
			}
			// points is sized by the series length, but entry i belongs to point startIndex + i;
			// empty points leave their entry as PointF.Empty.
			PointF[] points = new PointF[view.Series.Count];
			BeginDraw(viewport, view);
			WrappedSeries series = view.Series;
			int index = startIndex;
			int count = pointCount;
			for (int i = 0; i < count; i++) {
				if (!series.IsEmpty(index)) {
					// Each point is drawn inside a ControlMouseScope for its index.
					using (new ControlMouseScope(view.ControlMouseHandler, viewport, index)) {
						float left, right;
						Layer.AxisX.GetPointBounds(index, out left, out right);
						// The x passed to ComputePoint is the centre of the point's X bounds.
						ComputePoint(viewport, (left + right) / 2f, index, out points[i]);
					}
				}
				index++;
			}
			EndDraw(viewport, view);
			// All positions go to the marker data as series 0, and then the markers for this view
			// are drawn.
			Layer.MarkerData.PutPosition(0, points);
			Layer.MarkerData.DrawMarkers(viewport, view, 0, (LabelOptions)null);
		}
		/// <summary>
		/// For Value and YValue, returns the indices 0 to Count - 1, for example {0, 1, 2, 3} for
		/// candlesticks; other roles go to the base.
		/// </summary>
		public override int[] SeriesIndexA(SeriesIndexes index) 
		{
			int count = SeriesIndex(SeriesIndexes.Count);
			if (index == SeriesIndexes.Value || index == SeriesIndexes.YValue) {
				int[] result = new int[count];
				for (int i = 0; i < count; i++) {
					result[i] = i;
				}
				return result;
			}
			return base.SeriesIndexA(index);
		}

		#endregion

	}

	#endregion

	#region CandlestickBar

	/// <summary>
	/// Draws a wick between the high and low coordinates and a body between the open and close
	/// coordinates.
	/// </summary>
	internal class CandlestickBar : Drawable
	{

		#region Fields

		private CandlestickStyle m_style;

		/// <summary>
		/// -1 means no override; RenderContent then uses the style's BodyWidth.
		/// </summary>
		private float m_bar_width = -1f;

		private float x, upperY, lowerY, highY, bottomY;

		#endregion

		#region Properties

		public CandlestickStyle DrawStyle
		{
			get { return m_style; }
			set { m_style = value; }
		}

		public float OverriddenWidth
		{
			get { return m_bar_width; }
			set { m_bar_width = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// upperY and lowerY are ordered from high and low, whichever is larger; highY holds open
		/// and bottomY holds close.
		/// </summary>
		public void SetValues(double xValue, double high, double low, double open, double close) { x = (float)xValue; upperY = (float)Math.Max(high, low); lowerY = (float)Math.Min(high, low); highY = (float)open; bottomY = (float)close; }

		protected override void RenderContent(Viewport3D viewport)
		{
			if (m_style == null) { return; }

			// The wick is skipped when its line is invisible or its length is zero.
			if (!GeometryHelper.LineIsNullOrInvisible(m_style.WickLine) && lowerY != upperY) {
				PointF[] wick = new PointF[] {
					new PointF(x, lowerY),
					new PointF(x, upperY)
				};
				viewport.DrawPolygon(m_style.WickLine, wick, false);
			}

			float width = (OverriddenWidth < 0 ? m_style.BodyWidth : OverriddenWidth);
			if (width > 0) {
				float half = width / 2;
				PointF[] body = new PointF[] {
					new PointF(x - half, highY),
					new PointF(x - half, bottomY),
					new PointF(x + half, bottomY),
					new PointF(x + half, highY)
				};
				// Uses the upswing fill when the open coordinate is below the close coordinate,
				// and the downswing fill otherwise, including when they are equal.
				BackdropElement backdrop = highY < bottomY ? m_style.BodyUpswingBk : m_style.BodyDownswingBk;
				if (backdrop != null) {
					// The backdrop is fitted to the body rectangle before filling; the fill is
					// skipped when the body is 0.5 units tall or less, but the border is still
					// drawn.
					backdrop.GraphicsBackdrop.IsFitRequested = true;
					RectangleF bounds = new RectangleF(x - half, Math.Min(highY, bottomY), width, Math.Abs(bottomY - highY));
					backdrop.GraphicsBackdrop.FitToRectangle(bounds);
					if (backdrop.GraphicsBackdrop != null && Math.Abs(highY - bottomY) > 0.5f) {
						viewport.FillPolygonBackdrop(backdrop.GraphicsBackdrop, body);
					}
				}
				if (m_style.BodyBorder != null) {
					viewport.DrawPolygon(m_style.BodyBorder, body, true);
				}
			}
		}

		#endregion

	}

	#endregion

	#region OhlcBar

	/// <summary>
	/// Draws an OHLC mark: a vertical high-low line, an open tick to the left and a close tick to
	/// the right.
	/// </summary>
	internal class OhlcBar : Drawable
	{

		#region Fields

		private OhlcStyle m_style;

		/// <summary>
		/// -1 means the style's TickLen is used; otherwise each tick is half the overridden width,
		/// so 10 gives ticks 5 long.
		/// </summary>
		private float m_hi_low_width = -1f;

		private float x, upperY, lowerY, openY, closeY;

		#endregion

		#region Properties

		public OhlcStyle DrawStyle
		{
			get { return m_style; }
			set { m_style = value; }
		}

		public float OverriddenWidth
		{
			get { return m_hi_low_width; }
			set { m_hi_low_width = value; }
		}

		#endregion

		#region Methods

		public void SetValues(double xValue, double high, double low, double open, double close) { x = (float)xValue; upperY = (float)high; lowerY = (float)low; openY = (float)open; closeY = (float)close; }

		protected override void RenderContent(Viewport3D viewport)
		{
			// Nothing is drawn without a style and a HiloLine, even when open and close lines are
			// set.
			if (m_style == null || m_style.HiloLine == null) { return; }

			float tick = (OverriddenWidth < 0 ? m_style.TickLen : OverriddenWidth / 2);
			if (tick > 0) {
				if (m_style.OpenLine != null) {
					Draw(viewport, m_style.OpenLine, x - tick, openY, x, openY);
				}
				if (m_style.CloseLine != null) {
					Draw(viewport, m_style.CloseLine, x, closeY, x + tick, closeY);
				}
			}
			// The high-low line is skipped when high equals low.
			if (lowerY != upperY) {
				Draw(viewport, m_style.HiloLine, x, upperY, x, lowerY);
			}
		}

		/// <summary>
		/// Draws one segment unless the pen is null or invisible.
		/// </summary>
		private static void Draw(Viewport3D viewport, Pen2 pen, float x1, float y1, float x2, float y2)
		{
			if (!GeometryHelper.LineIsNullOrInvisible(pen)) {
				PointF[] line = new PointF[] {
					new PointF(x1, y1),
					new PointF(x2, y2)
				};
				viewport.DrawPolygon(pen, line, false);
			}
		}

		#endregion

	}

	#endregion

}

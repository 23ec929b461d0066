/*
 * Draws one funnel series as stacked slices, either as flat polygons (FunnelRenderer) or as 3D
 * solids (Funnel3DRenderer). DrawSeries picks one of two modes. In height mode each slice's height
 * follows its value and the outline narrows linearly to a neck; in width mode each point sets the
 * funnel width at a section edge. Both modes build one Drawable per slice through the virtual
 * CreateSegment, order the slices with the virtual SortSegments, render them and then draw all
 * labels and callouts in one batch. The neck size lives in two fields that the draw methods set
 * and the segments read back through their owner while rendering, so rendering has to follow the
 * draw call that set them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	// Shape="Triangles"
	internal class FunnelRenderer :
		FunnelRendererBase
	{
		// PRIVATE FIELDS
		private float neckWidth = 0f; private float neckHeight = 0f;

		// PROTECTED PROPERTIES
		protected float NeckWidthRatio {
			// Despite the name, once DrawFunnelByHeight has finished this holds the neck width in
			// pixels; DrawFunnelByWidth sets it to zero.
			get { return neckWidth; }
		}

		protected float NeckHeightRatio {
			// After height mode this holds the neck line as an absolute frame Y, which segments
			// compare with their own frame top and bottom.
			get { return neckHeight; }
		}

		// OVERRIDES
		protected override void DrawSeries(Viewport3D viewport, Series2 layer, System.Drawing.PointF origin, float width,
			float height, SeriesView series)
		{
			// FunnelStyle.YIsHeight selects height mode; any other funnel style, or a style that
			// is not a FunnelSeriesStyle, falls to width mode.
			if ((series.Style is FunnelSeriesStyle) && ((series.Style as FunnelSeriesStyle).FunnelStyle == FunnelStyle.YIsHeight))
			{
				this.DrawFunnelByHeight(viewport, layer, origin, width, height, series);
			}
			else
			{
				this.DrawFunnelByWidth(viewport, layer, origin, width, height, series);
			}
		}

		private const float GAP_TICKLEN = 3f;

		// PROTECTED METHODS
		protected void DrawFunnelByHeight(Viewport3D viewport, Series2 layer, System.Drawing.PointF origin, float width, float height, SeriesView series)
		{
			double total;
			// ci holds only the kept positive values, and total is their sum after the
			// MinPointHeight floor.
			System.Collections.Generic.IList<double> ci = this.GetSeriesValues(series, out total);
			int cnt = ci.Count;
			// With no values or a non-positive total there is nothing to draw, and this return
			// also keeps scaleY from dividing by zero.
			if (cnt <= 0 || (total <= 0)) return;
			if (series.Style == null && !series.Point.HasPerPointStyles) return;
			FunnelSeriesStyle kcl = series.Style as FunnelSeriesStyle;
			float fpGap = FunnelRendererBase.GetPointGap(cnt, kcl);
			float neckW = 0;
			float neckH = 0;
			if (kcl != null)
			{
				// Neck percentages are capped at 50 and turned into fractions, so a NeckWidth of
				// 80 becomes 0.5 of the funnel width.
				neckW = System.Math.Min(kcl.NeckWidth, 50) / 100f;
				neckH = System.Math.Min(kcl.NeckHeight, 50) / 100f;
			}

			System.Collections.ArrayList le = new System.Collections.ArrayList(cnt);
			System.Collections.ArrayList ln = new System.Collections.ArrayList();
			// World space is one unit wide and total units tall, so a slice's world height equals
			// its value, and scaleX and scaleY map world units to pixels.
			float worldWidth = 1;
			float worldHeight = (float)total;
			float scaleX = width / worldWidth;
			float scaleY = height / worldHeight;

			// Neck size in world units, read by the slice formulas below; a neck height of 0.2
			// with total 100 gives 20 units.
			this.neckWidth = neckW * worldWidth;
			this.neckHeight = neckH * worldHeight;

			float pos = 0f;
			for (int i = 0; i < cnt; i++)
			{
				// Points are walked from last to first, so the last point sits at pos 0 (origin.Y)
				// and the first point ends up farthest along Y.
				int pt = cnt - i - 1;
				double ptVal = ci[pt];
				if (series.Series.IsEmpty(pt)) continue;
				if (ptVal <= 0) continue;

				// Each slice shrinks so the cnt - 1 gaps fit; with fpGap 0.05 and 3 points, a
				// value of 40 gets height 40 * 0.9 = 36.
				float ptValWidth = (float)ptVal * (1f - (cnt - 1) * fpGap);
				// yOff is the slice width at its far edge (pos + height). It stays at the neck
				// width while that edge is inside the neck, then grows linearly to the full width
				// 1 at total. With total 100 and a neck 20 units high and 0.2 wide, a slice from 0
				// to 40 gets (40 - 20) * 0.8 / 80 + 0.2 = 0.4.
				float yOff = (pos + ptValWidth <= neckHeight) ? 0f : (pos + ptValWidth - neckHeight) * (worldWidth - neckWidth) /
(worldHeight - neckHeight);
				yOff = yOff + neckWidth;
				// ll is the width at the near edge pos divided by yOff, so it is at most 1; in the
				// example the near edge lies in the neck, giving 0.2 / 0.4 = 0.5.
				float ll = (((pos <= neckHeight) ? 0f : (pos - neckHeight) * (worldWidth - neckWidth) / (worldHeight - neckHeight)) + neckWidth) / yOff;

				// The frame is as wide as the slice's wider edge and centered on origin.X, leaving
				// (1 - yOff) / 2 of the world width on each side.
				System.Drawing.RectangleF ptFrame = new System.Drawing.RectangleF(origin.X - width / 2f + scaleX * (worldWidth -
yOff) / 2f, origin.Y + scaleY * pos, scaleX * yOff, scaleY * ptValWidth);
				// Ratio 1 belongs to the far edge and ll to the near one; FunnelSegment draws the
				// frame.Y edge at ll times the frame width.
				Drawable fs = this.CreateSegment(ptFrame, 1, ll, pt, series);
				if (fs != null)
					le.Add(fs);

				// Labels are built only when the series marker has a non-empty label format;
				// per-point markers are resolved inside CreateSlopeLabels.
				if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length > 0)
				{
					ln.AddRange(this.CreateSlopeLabels(origin, ptFrame, ll, width, series, kcl, pt, layer));
				}

				// increment position for the next slice, skipping a gap too
				pos += ptValWidth + (float)total * fpGap;
			}

			// After this the neck values are in pixels, the height as a frame Y. Segments read
			// them when they draw, which happens after this point, so they compare against pixel frames.
			neckWidth *= scaleX;
			neckHeight = origin.Y + neckHeight * scaleY;

			// Ordering happens before any Render call; the 2D renderer keeps creation order and
			// the 3D one sorts by depth.
			this.SortSegments(le, viewport);
			foreach (Drawable fs in le)
				fs.Render(viewport);

			// Labels are drawn after every segment, so no slice paints over them.
			if (ln.Count > 0)
				viewport.Draw(ln);
		}

		protected void DrawFunnelByWidth(Viewport3D viewport, Series2 layer, System.Drawing.PointF origin, float width, float height, SeriesView series)
		{
			double total;
			System.Collections.Generic.IList<double> ci = this.GetSeriesValues(series, out total);
			int cnt = ci.Count;
			// Width mode needs at least two points, because each section joins one point to the
			// next.
			if (cnt <= 1 || (total <= 0)) return;
			if (series.Style == null && !series.Point.HasPerPointStyles) return;
			// The largest kept value sets the full funnel width, and every edge width is value /
			// maxVal of it.
			double maxVal = Double.MinValue;
			for (int i = 0; i < cnt; i++)
			{ maxVal = System.Math.Max(maxVal, ci[i]); }

			FunnelSeriesStyle kcl = series.Style as FunnelSeriesStyle;
			float fpPointGap = 0f;
			if (kcl != null)
			{ fpPointGap = System.Math.Min(kcl.PointGapPct, (100 - cnt) / (cnt - 1)) / 100f; }

			System.Collections.ArrayList le = new System.Collections.ArrayList(cnt);
			System.Collections.ArrayList ln = new System.Collections.ArrayList();
			float maxWidth = (float)maxVal;
			// World height is one unit per section, with cnt - 1 sections in all.
			float worldHeight = cnt - 1;
			float scaleX = width / maxWidth;
			float scaleY = height / worldHeight;

			// Width mode has no neck; zeroing the fields keeps values from an earlier height-mode
			// draw out of these segments.
			this.neckWidth = 0;
			this.neckHeight = 0;
			float pos = 0f;
			for (int i = 0; i < cnt - 1; i++)
			{
				// Pairs are walked from last to first, so section 0 joins the last two points at
				// pos 0; j is the point at the frame.Y + height edge and jn the point at the
				// frame.Y edge.
				int j = cnt - i - 2; int jn = j + 1;
				double vl = ci[j]; double vn = ci[jn];
				// Each section shrinks to leave room for the gaps; with 4 points and a gap of 0.1
				// its height is 1 - 2 * 0.1 = 0.8.
				float sectionHeight = 1f - (cnt - 2) * fpPointGap;

				float sectionWidth = maxWidth;
				// Edge ratios are taken against the widest value, so values 100, 60 and 20 give 1,
				// 0.6 and 0.2.
				float topRatio = (float)(vl / maxWidth);
				float bottomRatio = (float)(vn / maxWidth);

				// Every section frame spans the full plot width, since maxWidth * scaleX equals
				// width; only the ratios narrow the outline.
				System.Drawing.RectangleF frame = new System.Drawing.RectangleF(origin.X - width / 2f, origin.Y + scaleY * pos,
scaleX * sectionWidth, scaleY * sectionHeight);
				// The ratios are passed opposite to the parameter names: topRatio (point j)
				// becomes the segment's frame.Y + height edge and bottomRatio (point jn) its
				// frame.Y edge.
				Drawable segment = this.CreateSegment(frame, topRatio, bottomRatio, j, series);
				if (segment != null)
					le.Add(segment);

				if (series.Marker != null && series.Marker.Label != null && series.Marker.Label.Format.Length >
0)
				{
					// Point j is labeled at the frame.Y + height edge. The last point has no
					// section of its own, so it is labeled once, at offset 0 of the first section
					// drawn.
					ln.AddRange(this.CreateBarLabels(origin, frame, topRatio, frame.Height, width, series, kcl, j, layer));
					if (jn == cnt - 1)
						ln.AddRange(this.CreateBarLabels(origin, frame, bottomRatio, 0, width, series, kcl, jn, layer));
				}

				// increment position for the next section, skipping a gap too
				pos += sectionHeight + (cnt - 1) * fpPointGap;
			}

			this.SortSegments(le, viewport);
			foreach (Drawable fs in le)
				fs.Render(viewport);

			if (ln.Count > 0)
				viewport.Draw(ln);
		}

		protected System.Collections.ArrayList CreateSlopeLabels(PointF center, RectangleF frame, float ratio, float width, SeriesView series, FunnelSeriesStyle
style, int pointIndex, Series2 layer)
		{
			System.Collections.ArrayList result = new System.Collections.ArrayList();

			// A point's own marker takes precedence over the series marker.
			ChartMarker marker = series.Point[pointIndex].Marker;
			if (marker == null) marker = series.Marker;

			TextLabelShape highBound;
			TextAnchor highAnchor;
			System.Drawing.PointF highPt;
			// style is dereferenced here, so callers must pass a FunnelSeriesStyle.
			if (style.OutsideLabels)
			{
				System.Drawing.PointF[] highPoints = new
System.Drawing.PointF[2];
				if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					// The callout starts 3 px outside the slanted right edge at mid-height, where
					// that edge lies at frame.X + frame.Width * (3 + ratio) / 4; with ratio 0.5
					// this is 0.875 of the width. It ends at the right edge of the plot area,
					// where the label is anchored.
					highPoints[0] = new System.Drawing.PointF(frame.X + frame.Width * (3 + ratio) / 4 + 3f, frame.Y + frame.Height / 2f);
					highPoints[1] = new System.Drawing.PointF(center.X + width / 2, highPoints[0].Y);
					highAnchor = TextAnchor.MiddleLeft;
					highPt = highPoints[1];
				}
				else
				{
					// This mirrors the right case: the left slanted edge at mid-height is frame.X
					// + frame.Width * (1 - ratio) / 4, and the label is anchored at the plot
					// area's left edge.
					highPoints[1] = new System.Drawing.PointF(frame.X + frame.Width * (1 - ratio) / 4f - 3f, frame.Y + frame.Height / 2f);
					highPoints[0] = new System.Drawing.PointF(center.X - width / 2, highPoints[1].Y);
					highAnchor = TextAnchor.MiddleRight;
					highPt = highPoints[0];
				}
				// for back compatibility set standard lineStyle:
				Polygon3D callout = new Polygon3D(highPoints);
				// Without a configured callout pen, a pen in the label's font color is used.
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
				// Inside labels are centered on the funnel axis at the slice's mid-height.
				highPt = new System.Drawing.PointF(center.X, frame.Y + frame.Height / 2f);
				highAnchor = TextAnchor.Center;
			}

			TextFont highFont = new TextFont();
			highFont.Anchor = highAnchor;
			highFont.Color = marker.Label.Font.Color;
			highFont.Font = marker.Label.Font.Font;
			highFont.Angle = marker.Label.Font.Angle;
			// Only slope labels receive the measured maximum label size as ExternalBounds.
			highFont.ExternalBounds = base.LabelSize;

			string highText = layer.GetLabelText(series, pointIndex, marker.Label.Format);
			highBound = new TextLabelShape(highFont, highPt, highText);
			highBound.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
			highBound.BoundLineStyle = marker.Label.BorderLine;
			result.Add(highBound);

			return result;
		}

		protected System.Collections.ArrayList CreateBarLabels(PointF center, RectangleF frame, float ratio, float offsetY, float width, SeriesView
series, FunnelSeriesStyle style, int pointIndex, Series2 layer)
		{
			System.Collections.ArrayList labels = new System.Collections.ArrayList();

			ChartMarker marker = series.Point[pointIndex].Marker;
			if (marker == null) marker = series.Marker;

			TextLabelShape label;
			TextAnchor anchor;
			System.Drawing.PointF labelPt;
			if (style.OutsideLabels)
			{
				System.Drawing.PointF[] points = new
System.Drawing.PointF[2];
				if (style.OutsideLabelsPlacement == LabelsPlacement.Right)
				{
					// Section frames are full width, so frame.Width * ratio / 2 is the funnel
					// half-width at this edge; the callout starts 3 px outside it, at frame.Y +
					// offsetY.
					points[0] = new System.Drawing.PointF(center.X + frame.Width * ratio / 2 + 3, frame.Y + offsetY);
					points[1] = new System.Drawing.PointF(center.X + width / 2, points[0].Y);
					anchor = TextAnchor.MiddleLeft;
					labelPt = points[1];
				}
				else
				{
					// This mirrors the right case, with the callout starting left of the funnel
					// edge and the label anchored at the plot area's left edge.
					points[1] = new System.Drawing.PointF(center.X - frame.Width * ratio / 2 - 3, frame.Y + offsetY);
					points[0] = new System.Drawing.PointF(center.X - width / 2, points[1].Y);
					anchor = TextAnchor.MiddleRight;
					labelPt = points[0];
				}
				// for back compatibility set standard lineStyle:
				Polygon3D callout = new Polygon3D(points);
				if (style.CalloutLine == null)
				{
					callout.LineStyle = new Pen2(marker.Label.Font.Color);
				}
				else
				{
					callout.LineStyle = style.CalloutLine;
				}
				labels.Add(callout);
			}
			else
			{
				labelPt = new System.Drawing.PointF(center.X, frame.Y + offsetY);
				anchor = TextAnchor.Center;
			}

			TextFont font = new TextFont();
			font.Anchor = anchor;
			font.Color = marker.Label.Font.Color;
			font.Font = marker.Label.Font.Font;
			font.Angle = marker.Label.Font.Angle;

			string text = layer.GetLabelText(series, pointIndex, marker.Label.Format);
			label = new TextLabelShape(font, labelPt, text);
			label.BoundFillStyle = marker.Label.Backdrop.GraphicsBackdrop;
			label.BoundLineStyle = marker.Label.BorderLine;
			labels.Add(label);

			return labels;
		}

		// PROTECTED METHODS
		protected virtual Drawable CreateSegment(System.Drawing.RectangleF frame, float bottomRatio, float topRatio,
			int pointIndex, SeriesView series)
		{
			// Fill and border are looked up per point from the series, and the fill lookup
			// receives the slice frame.
			FunnelSegment segment = new FunnelSegment(frame, bottomRatio, topRatio, this, pointIndex, series.ControlMouseHandler);
			segment.FillStyle = series.GetPointFillStyle(pointIndex, frame, false);
			segment.LineStyle = series.GetPointBorderStyle(pointIndex);
			return segment;
		}

		/// <summary>
		/// This is the hook for painter's order; the flat renderer draws slices in the order they
		/// were created.
		/// </summary>
		protected virtual void SortSegments(System.Collections.ArrayList segments, Viewport3D viewport)
		{
			// do nothing
		}

		/// <summary>
		/// A flat slice polygon whose edge widths are ratios of its frame width and whose outline
		/// depends on where the owner's neck line falls.
		/// </summary>
		private class FunnelSegment : Drawable
		{
			// DATA MEMBERS
			private System.Drawing.RectangleF frame;
			private float bottomRatio;
			private float topRatio;
			private FunnelRenderer owner;
			private Pen2 lineStyle;
			private BackdropFill fillStyle;

			// PUBLIC PROPERTIES
			public BackdropFill FillStyle
			{
				get { return fillStyle; }
				set { fillStyle = value; }
			}

			public Pen2 LineStyle
			{
				get { return lineStyle; }
				set { lineStyle = value; }
			}

			// CONSTRUCTOR
			public FunnelSegment(System.Drawing.RectangleF frame, float bottomRatio, float topRatio, FunnelRenderer owner, int pointIndex, IMouseHandler2 mouseHandler) : base(pointIndex, mouseHandler)
			{
				this.frame = frame;
				this.bottomRatio = bottomRatio;
				this.topRatio = topRatio;
				this.owner = owner;
			}

			// OVERRIDES
			protected override void RenderContent(Viewport3D viewport)
			{
				float left = frame.X; float top = frame.Y;
				float w = frame.Width; float h = frame.Height;

				// These are read at render time, after the draw method has turned them into a
				// pixel width and a frame Y.
				float neckY = owner.NeckHeightRatio;
				float neckX = owner.NeckWidthRatio;
				System.Drawing.PointF[] points;
				// When the neck line lies at or before the frame, the slice is a trapezoid with
				// width w * topRatio at top and w * bottomRatio at top + h.
				if (neckY <= top)
				{
					points = new PointF[] {
					new PointF(left + w * (1f - topRatio) / 2f, top),
					new PointF(left + w * (1f - bottomRatio) / 2f, top + h),
					new PointF(left + w * (1f + bottomRatio) / 2f, top + h),
					new PointF(left + w * (1f + topRatio) / 2f, top)
					};
				}
				else if (neckY >= top + h)
				{
					// When the slice lies wholly inside the neck, it is a rectangle neckX wide,
					// centered in the frame.
					points = new PointF[] {
					new PointF(left + (w - neckX) / 2f, top),
					new PointF(left + (w - neckX) / 2f, top + h),
					new PointF(left + (w + neckX) / 2f, top + h),
					new PointF(left + (w + neckX) / 2f, top)
					};
				}
				else
				{
					// When the neck line crosses the slice, the sides run straight at neck width
					// from top to neckY and then flare to the full frame width at top + h, giving
					// six vertices.
					points = new PointF[] {
					new PointF(left + (w - neckX) / 2f, top),
					new PointF(left + (w - neckX) / 2f, neckY),
					new PointF(left, top + h), new PointF(left + w, top + h),
					new PointF(left + (w + neckX) / 2f, neckY),
					new PointF(left + (w + neckX) / 2f, top)
					};
				}

				// A null or no-fill style skips filling, but the border can still be drawn.
				if (FillStyle != null && !FillStyle.IsNoFill)
					viewport.FillPolygonBackdrop(FillStyle, points);

				if (LineStyle != null)
					viewport.DrawPolygon(LineStyle, points, true);
			}
		}
	}

	// Shape="Cylinders"
	internal class Funnel3DRenderer : FunnelRenderer
	{
		// OVERRIDES
		protected override Drawable CreateSegment(System.Drawing.RectangleF frame, float bottomRatio, float topRatio,
			int pointIndex, SeriesView series)
		{
			// The slice reads the base style and rotation angle from the series style itself.
			Funnel3DSlice ff = new Funnel3DSlice(frame, bottomRatio, topRatio, this, pointIndex, series);
			if (ff != null)
			{
				ff.FillStyle = series.GetPointFillStyle(pointIndex, frame, false);
				ff.LineStyle = series.GetPointBorderStyle(pointIndex);
			}
			return ff;
		}

		/// <summary>
		/// DepthComparer casts every element to Funnel3DSlice, so the list may hold only this
		/// class's CreateSegment output.
		/// </summary>
		protected override void SortSegments(ArrayList segments, Viewport3D viewport)
		{
			// by default sort by distance
			segments.Sort(new Funnel3DRenderer.Funnel3DSlice.DepthComparer(viewport));
		}

		// Shape="Cylinders" (default)
		private sealed class Funnel3DSlice : Drawable
		{
			// CONSTANTS
			private const int VERTEX_COUNT = 4;
			private const float DEFAULT_DEPTH = 1f;

			// DATA
			private System.Drawing.PointF center;
			private System.Drawing.RectangleF frame;
			private float bottomRatio;
			private float topRatio;
			private Funnel3DRenderer owner;
			/// <summary>
			/// These defaults stay in place when the series style is not a FunnelSeriesStyle.
			/// </summary>
			private BaseStyle baseStyle = BaseStyle.SquareBase;
			private float rotationAngle = 0f;
			private Pen2 lineStyle;
			private BackdropFill fillStyle;

			// PUBLIC PROPERTIES
			public BackdropFill FillStyle
			{
				get { return fillStyle; }
				set { fillStyle = value; }
			}

			public Pen2 LineStyle
			{
				get { return lineStyle; }
				set { lineStyle = value; }
			}

			// CONSTRUCTOR
			public Funnel3DSlice(System.Drawing.RectangleF frame, float bottomRatio, float topRatio, Funnel3DRenderer owner, int pointIndex, SeriesView series) :
				base(pointIndex, series.ControlMouseHandler)
			{
				this.frame = frame;
				this.bottomRatio = bottomRatio;
				this.topRatio = topRatio;
				this.owner = owner;
				// The center is in frame coordinates; DepthComparer sorts on its Y.
				center = new PointF(frame.X + frame.Width / 2f, frame.Y + frame.Height / 2f);

				FunnelSeriesStyle style = series.Style as FunnelSeriesStyle;
				if (style != null)
				{
					baseStyle = style.BaseStyle;
					rotationAngle = style.RotationAngle;
				}
			}

			// OVERRIDES
			protected override void RenderContent(Viewport3D viewport)
			{
				// Edge widths are in pixels; the slice is skipped only when both edges are under
				// one pixel.
				float bottomWidth = bottomRatio * frame.Width; float topWidth = topRatio * frame.Width;
				if (bottomWidth < 1)
					if (topWidth < 1) return;
				float neckY = owner.NeckHeightRatio;
				float neckX = owner.NeckWidthRatio;
				// isWider means the frame.Y + height edge is at least as wide as the frame.Y edge;
				// a zero top width with a visible bottom gives an infinite quotient and so counts
				// as wider.
				bool isWider = !(bottomWidth / topWidth < 1);

				Vector3d origin = viewport.PlaneOrigin;
				Vector3d axisX = viewport.PlaneAxisX;
				Vector3d axisY = viewport.PlaneAxisY;
				System.Drawing.RectangleF bounds;
				float ratio;
				// Solids are built with their wide base at the plane origin, narrowing along the
				// plane Y axis, so bounds span the wider edge and ratio is narrower / wider.
				if (!isWider)
				{
					bounds = new System.Drawing.RectangleF(-topWidth / 2f, 0, topWidth, frame.Height);
					ratio = bottomWidth / topWidth;
					// Here the frame.Y edge is the wider one, so the base is placed there and the
					// plane axes are left unchanged.
					origin += axisX * (frame.X + frame.Width / 2f) + axisY * frame.Y;
				}
				else
				{
					bounds = new System.Drawing.RectangleF(-bottomWidth / 2f, 0, bottomWidth, frame.Height);
					ratio = topWidth / bottomWidth;
					// Otherwise the base goes at frame.Y + height, and the axes are negated below
					// so the shape grows back toward frame.Y.
					origin += axisX * (frame.X + frame.Width / 2f) + axisY * (frame.Y + frame.Height);
				}

				Drawable shape;

				// A neck line crossing the slice gives a neck shape, with the neck height measured
				// from frame.Y. A line at or before frame.Y gives a taper, and a line past the
				// slice gives a straight piece.
				if (frame.Y < neckY && neckY < frame.Y + frame.Height)
				{
					shape = this.CreateNeckShape(bounds, neckX, neckY - frame.Y);
				}
				else if (neckY <= frame.Y)
				{
					shape = this.CreateTaperedShape(bounds, ratio);
				}
				else
				{
					shape = this.CreateStraightShape(bounds, neckX);
				}

				// The plane is changed inside a Viewport3D.StateScope that wraps the single draw.
				using (var sg = new Viewport3D.StateScope(viewport))
				{
					if (!isWider)
						viewport.SetPlane(origin, axisX, axisY);
					else
						viewport.SetPlane(origin, -axisX, -axisY);
					viewport.Draw(shape);
				}
			}

			// INTERNAL TYPES
			internal sealed class DepthComparer : System.Collections.IComparer
			{
				// DATA
				private Vector3d observer;

				public DepthComparer(Viewport3D viewport)
				{
					// The observer point is captured once per comparer, so one sort uses a single
					// view position.
					observer = viewport.GetObserverPoint();
				}

				public int Compare(object x, object y)
				{
					if (x == y) return 0;
					Funnel3DSlice kx = (Funnel3DSlice)x;
					Funnel3DSlice ky = (Funnel3DSlice)y;
					// Slices are ordered by the vertical distance between the observer and each
					// slice center, farthest first. If x is farther, f1 is larger and the sign is
					// negative, so x is drawn earlier.
					double f1 = System.Math.Abs(observer.Y - kx.Center.Y);
					return System.Math.Sign(System.Math.Abs(observer.Y - ky.Center.Y) - f1);
				}
			}

			// =====================
			public System.Drawing.PointF Center
			{
				get { return center; }
			}

			// INTERNAL METHODS
			private Drawable CreateTaperedShape(System.Drawing.RectangleF bounds, float ratio)
			{
				Drawable shape;
				// A square base gives a four-sided pyramid frustum and any other base a cone
				// frustum, with TopRadiusFactor set to the narrow/wide ratio.
				if (baseStyle == BaseStyle.SquareBase)
				{
					shape = new
PyramidShape(LineStyle, FillStyle, bounds)
					{
						TopRadiusFactor = ratio,
						RotationAngle = rotationAngle,
						VertexCount = VERTEX_COUNT,
						Depth = DEFAULT_DEPTH
					};
				}
				else
				{
					shape = new Cone3D(LineStyle, FillStyle, bounds)
{ TopRadiusFactor = ratio, Depth = DEFAULT_DEPTH };
				}
				return shape;
			}

			private Drawable CreateStraightShape(System.Drawing.RectangleF bounds, float neckWidth)
			{
				Drawable shape;
				// TopRadiusFactor 1 makes a prism or cylinder as wide as the bounds.
				if (baseStyle == BaseStyle.SquareBase)
				{
					shape = new
PyramidShape(LineStyle, FillStyle, bounds)
					{
						TopRadiusFactor = 1f,
						RotationAngle = rotationAngle,
						VertexCount = VERTEX_COUNT,
						Depth = DEFAULT_DEPTH
					};
				}
				else
				{
					shape = new Cone3D(LineStyle, FillStyle, bounds)
{ TopRadiusFactor = 1f, Depth = DEFAULT_DEPTH };
				}
				return shape;
			}

			private Drawable CreateNeckShape(System.Drawing.RectangleF bounds, float neckWidth, float neckHeight)
			{
				Drawable shape;
				// A square base just tapers to the neck width across the whole slice, with no
				// separate neck piece. A round base uses FunnelNeck, or gets no shape when either
				// neck size is zero.
				if (baseStyle == BaseStyle.SquareBase)
				{
					shape = new PyramidShape(LineStyle, FillStyle, bounds)
					{
						TopRadiusFactor = neckWidth / bounds.Width,
						RotationAngle = rotationAngle,
						VertexCount = VERTEX_COUNT,
						Depth = DEFAULT_DEPTH
					};
				}
				else if (neckWidth > 0 && neckHeight > 0)
				{
					shape = new Funnel3DRenderer.FunnelNeck(LineStyle, FillStyle, bounds, neckWidth, neckHeight);
				}
				else
					shape = null;
				return shape;
			}
		}

		/// <summary>
		/// A round slice made of a frustum from the full width down to the neck width, a neck
		/// cylinder of neckHeight on top of it, and two end discs.
		/// </summary>
		private sealed class FunnelNeck : Drawable
		{
			// DATA
			private System.Drawing.RectangleF frame;
			private float neckWidth;
			private float neckHeight;
			private Pen2 lineStyle;
			private BackdropFill fillStyle;

			// CONSTRUCTOR
			public FunnelNeck(Pen2 lineStyle, BackdropFill fillStyle, System.Drawing.RectangleF frame, float neckWidth, float neckHeight)
			{
				// Neck sizes must be positive and no larger than the frame, within a tolerance of
				// 0.001, or an ArgumentException is thrown.
				if (neckWidth <= 0 || (neckWidth - frame.Width) > 1E-03)
					throw new System.ArgumentException("Neck.ctor: neckWidth must be in a valid range!");
				if (neckHeight <= 0 || (neckHeight - frame.Height) > 1E-03)
					throw new System.ArgumentException("Neck.ctor: neckHeight must be in a valid range!");
				this.lineStyle = lineStyle;
				this.fillStyle = fillStyle;
				this.frame = frame;
				this.neckWidth = neckWidth;
				this.neckHeight = neckHeight;
			}

			// OVERRIDES
			protected override void RenderContent(Viewport3D viewport)
			{
				using (new Viewport3D.StateScope(viewport))
				{
					Vector3d cx, cy, nz;
					cx = viewport.PlaneAxisX;
					cy = viewport.PlaneAxisY;
					nz = -viewport.PlaneNormal;
					RectangleF neckRect = new System.Drawing.RectangleF(-neckWidth / 2f, -neckWidth / 2f, neckWidth,
neckWidth);
					RectangleF bodyRect = new System.Drawing.RectangleF(-frame.Width / 2f, -frame.Width / 2f,
frame.Width, frame.Width);
					// This is the frustum's top radius factor; a 20 px neck on a 100 px body gives
					// 0.2.
					float ratio = neckWidth / frame.Width;
					float tall = frame.Height;

					Vector3d origin = viewport.PlaneOrigin;
					// The solid is centered horizontally on the frame and starts at frame.Y along
					// the plane Y axis.
					origin += cx * (frame.X + frame.Width / 2f);
					origin += cy * frame.Y;

					// Parts are drawn in order 0 to 3. A cap facing the observer is drawn last
					// (3), otherwise first (0). Of the body and neck, the part whose boundary
					// plane faces the observer goes later, so nearer surfaces paint over farther
					// ones.
					int bottomOrder = viewport.IsPlaneOrientedToObserver(origin, cx, -nz) ? 3 : 0;
					int topOrder = viewport.IsPlaneOrientedToObserver(origin + cy * tall, cx, nz) ? 3 : 0;
					bool neckFacing = viewport.IsPlaneOrientedToObserver(origin + cy * (tall - neckHeight), cx, nz);
					int bodyOrder = neckFacing ? 1 : 2;
					int neckOrder = neckFacing ? 2 : 1;

					// Each pass draws whichever parts were given that order, so both caps can
					// share a pass.
					for (int i = 0; i < 4; ++i)
					{
						if (i == bottomOrder)
						{
							// The bottom disc sits at the base with the full body radius.
							viewport.SetPlane(origin, cx, -nz);
							viewport.FillSectorBackdrop(lineStyle, fillStyle, new PointF(0, 0), 0, 0, bodyRect.Width / 2f,
bodyRect.Width / 2f, 0, (float)(2 * System.Math.PI), false);
						}
						if (i == topOrder)
						{
							viewport.SetPlane(origin + cy * tall, cx, nz);
							viewport.FillSectorBackdrop(lineStyle, fillStyle, new PointF(0, 0), 0, 0, neckWidth / 2f, neckWidth / 2f,
0, (float)(2 * System.Math.PI), false);
						}
						if (i == bodyOrder)
						{
							// The body frustum rises from the base to tall - neckHeight, narrowing
							// to ratio of its width, and is drawn without an outline pen.
							viewport.SetPlane(origin, cx, nz);
							viewport.DrawSectorBackdrop(null, fillStyle, new PointF(0, 0), bodyRect, tall - neckHeight, 0, (float)(2 * System.Math.PI),
ratio);
						}
						if (i == neckOrder)
						{
							// The neck cylinder spans the last neckHeight, drawn with the nearly
							// straight factor 0.99 and no outline pen.
							viewport.SetPlane(origin + cy * (tall - neckHeight), cx, nz);
							viewport.DrawSectorBackdrop(null, fillStyle, new PointF(0, 0), neckRect, neckHeight, 0, (float)(2 * System.Math.PI),
0.99f);
						}
					}
				}
			}
		}
	}
}

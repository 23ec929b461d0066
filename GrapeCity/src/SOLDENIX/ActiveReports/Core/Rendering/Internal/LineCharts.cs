using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Serves as the base class for layers of the area chart types.
	/// </summary>
	internal class AreaRenderer : LineRenderer2
	{
		#region Members

		/// <summary>
		/// The smallest Y coordinate of the filled points.
		/// </summary>
		protected float MinY = float.MaxValue;
		/// <summary>
		/// The largest Y coordinate of the filled points.
		/// </summary>
		protected float MaxY = float.MinValue;

		#endregion Members

		#region Methods

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="graphics">The <see cref="Viewport3D" /> object.</param>
		/// <param name="pts">Points.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		protected override void DrawFill(Viewport3D graphics, List<PointF> pts, SeriesView sview)
		{
			BorderedSeriesStyle sheet = sview.Style as BorderedSeriesStyle;
			if (sheet != null)
			{
				if (sheet.Backdrop != null)
				{
					// The contour is a copy of the points, so the backdrop and border share one
					// array; MinY and MaxY are fields and are never reset here, so the bounds keep
					// growing across calls on the same renderer.
					PointF[] contour = new PointF[pts.Count];
					for (int i = pts.Count; --i >= 0; )
					{
						contour[i] = pts[i];
						MinY = Math.Min(MinY, contour[i].Y);
						MaxY = Math.Max(MaxY, contour[i].Y);
					}
					// The fill rectangle runs from the first to the last point in X and over the
					// collected Y range; for points at X 10 and 90 with Y between 20 and 60 it is
					// (10, 20, 80, 40). This needs at least one point, since contour[0] is read.
					var rect = new RectangleF(contour[0].X, MinY, contour[pts.Count - 1].X - contour[0].X, MaxY - MinY);
					// The backdrop is stretched to the area's own bounds, so a gradient or image
					// spans the filled shape rather than the whole plot.
					sheet.Backdrop.GraphicsBackdrop.IsFitRequested = true;
					sheet.Backdrop.GraphicsBackdrop.FitToRectangle(rect);
					var fill = sheet.Backdrop.GraphicsBackdrop;
					if (fill != null)
						graphics.FillPolygonBackdrop(fill, contour);
					if (sheet.BorderLine != null)
						graphics.DrawPolygon(sheet.BorderLine, contour, true);
				}
			}
		}

		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Area);
		}

		#endregion Methods
	}

	/// <summary>
	/// Represents a rendering layer for the area chart drawn with depth.
	/// </summary>
	internal class AreaDropLineRenderer : AreaRenderer
	{
		#region  Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AreaDropLineRenderer" /> class.
		/// </summary>
		public AreaDropLineRenderer()
		{
			// Reverses the drawing order of this layer's series.
			ReverseOrder = true;
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="graphics">The <see cref="Viewport3D" /> object.</param>
		/// <param name="pts">Points.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		protected override void DrawFill(Viewport3D graphics, List<PointF> pts, SeriesView sview)
		{
			LineBackdropStyle sheet = (sview.Style as LineBackdropStyle);
			if (sheet == null)
				return;
			// Do not draw bad points
			if (pts.Count < 2)
				return;

			// Regular points
			int count = pts.Count;
			// A point sharing its X with its neighbour at either end is treated as a vertical
			// closing point and left out of the ribbon; offset skips it at the start.
			int offset = 0;
			if (pts[count - 1].X == pts[count - 2].X)
				--count;
			if (pts[0].X == pts[1].X)
			{
				--count;
				offset = 1;
			}
			// Dropping both end points can leave fewer than two, which is too few for a ribbon.
			if (count < 2)
				return;

			PointF[] points = new PointF[count];
			for (int j = 0; j < count; j++)
				points[j] = pts[j + offset];

			// The line backdrop takes precedence over the area backdrop for the ribbon's fill.
			BackdropFill lineFill = null;
			if (sheet.LineBackdrop != null)
			{
				lineFill = sheet.LineBackdrop.GraphicsBackdrop;
			}
			else if (sheet.Backdrop != null)
			{
				lineFill = sheet.Backdrop.GraphicsBackdrop;
			}


			var gpath = new Ribbon3D(sheet.Line, lineFill, WidthFactor * sheet.Width, sheet.Thickness, points);
			gpath.Thickness = sheet.Thickness;
			gpath.Width = WidthFactor * sheet.Width;

			// an invisible line is not drawn
			if (GeometryHelper.LineIsNullOrInvisible(gpath.LineStyle))
				gpath.LineStyle = null;

			// The five passes set the painting order: -1 and 3 draw the bottom face, 0 and 2 the
			// two side faces, and 1 the ribbon and front fill. Only one of each pair is drawn,
			// chosen by the view direction, so hidden faces are painted before visible ones.
			for (int i = -1; i < 4; i++)
				switch (i)
				{
					// draw Line
					case 1:
						if (gpath.LineStyle != null || gpath.FillStyle != null)
							graphics.Draw(gpath);

						// The front polygon is filled with the unfiltered points, so the vertical
						// closing points still bound it.
						base.DrawFill(graphics, pts, sview);	//Backdrop
						break;

					// draw fillings 
					case 0:
					case 2:
						{
							PointF closing1Pt = pts[0];
							// When the X axis does not face the viewer, passes 0 and 2 swap which
							// end gets the side face, so the far side is drawn first. With 5
							// points: unswapped, pass 0 uses index 0 and pass 2 uses index 4;
							// swapped, it is the reverse.
							bool method3dRound = !graphics.IsVectorOrientedToObserver(Vector3d.UnitX);
							PointF closing2Pt = points[(method3dRound ? (i == 0 ? (count - 1) : 0) : (i == 0 ? 0 : count - 1))];
							// A side face with no height would be degenerate, so it is skipped.
							if (closing2Pt.Y != closing1Pt.Y)
								DrawSideFill(graphics, sheet, closing1Pt, closing2Pt);
						}
						break;
					case 3:
					case -1:
						// Pass 3 draws the bottom when -Y faces the viewer and pass -1 draws it
						// when +Y does, so it is painted exactly once, either before or after the
						// front.
						if (i == 3 && graphics.IsVectorOrientedToObserver(-Vector3d.UnitY) ||
							(i == -1 && graphics.IsVectorOrientedToObserver(Vector3d.UnitY)))
						{
							PointF closing1Pt = pts[0];
							PointF closing2Pt = points[count - 1];
							if (closing1Pt.X != closing2Pt.X)
								DrawBottomFill(graphics, sheet, closing1Pt, closing2Pt);
						}
						break;
				}
		}

		/// <summary>
		/// Moves the drawing plane to the front of the series.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="layer">The <see cref="Series2" /> object.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		/// <param name="dataIndex">Index of a data element.</param>
		protected void SetDepthPlane(Viewport3D gr, Series2 layer, SeriesView sview, int dataIndex)
		{
			LineBackdropStyle sheet = (sview.Style as LineBackdropStyle);
			if (sheet != null)
			{
				Vector3d offset = gr.PlaneOrigin;
				// The plane is moved forward by the scaled series width, which is the ribbon's
				// depth.
				offset.Z += WidthFactor * sheet.Width;
				gr.SetPlane(offset, Vector3d.UnitX, Vector3d.UnitY);
			}
		}

		/// <summary>
		/// Draws the markers of a data element.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="layer">The <see cref="Series2" /> object.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		/// <param name="dataIndex">Index of a data element.</param>
		protected void DrawMarkers(Viewport3D gr, Series2 layer, SeriesView sview, int dataIndex)
		{
			Layer.MarkerData.DrawMarkers(gr, sview, dataIndex, (LabelOptions)null);
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		protected override float GetSeriesWidth(SeriesView sview)
		{
			var sheet = (sview.Style as LineBackdropStyle);
			if (sheet != null)
			{
				return sheet.Width;
			}

			return base.GetSeriesWidth(sview);
		}

		/// <summary>
		/// Draws a side face of the area.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="sheet">The <see cref="LineBackdropStyle" /> object.</param>
		/// <param name="p1">One of the abscissas to complete the polygon.</param>
		/// <param name="p2">One of the abscissas to complete the polygon.</param>
		private void DrawSideFill(Viewport3D gr, LineBackdropStyle sheet, PointF p1, PointF p2)
		{
			// The scope restores the viewport plane after drawing, so the face's plane change does
			// not affect later drawing.
			using (new Viewport3D.StateScope(gr))
			{
				// The face lies in the Z/Y plane at the end point's X and starts at the base Y, so
				// its width is the depth and its height is p2.Y - p1.Y.
				gr.SetPlane(gr.PlaneOrigin + new Vector3d(p2.X, p1.Y, 0), -Vector3d.UnitZ, Vector3d.UnitY);
				var bounds = new RectangleF(0, 0, WidthFactor * sheet.Width, p2.Y - p1.Y);
				// The backdrop is copied before fitting, so refitting it to the side face leaves
				// the series' shared backdrop unchanged. A null backdrop draws no fill.
				BackdropFill fill = null;
				if (sheet.Backdrop != null)
				{
					fill = new BackdropFill();
					fill.CopyFrom(sheet.Backdrop.GraphicsBackdrop);
				}
				// A left-right gradient on a face seen edge-on is replaced by a solid fill of its
				// second color.
				if (fill != null && fill.ResolvedStyle == BackdropStyle.Gradient && fill.Gradient == GradientType.LeftRight)
				{
					fill = new BackdropFill(fill.Color2);
				}
				else if (fill != null)
				{
					fill.FitToRectangle(bounds);
				}
				var polygon = new RectangleShape(sheet.Line, fill, bounds);
				gr.Draw(polygon);
			}
		}

		/// <summary>
		/// Draws the bottom or top face of the area.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="sheet">The <see cref="LineBackdropStyle" /> object.</param>
		/// <param name="p1">One of the abscissas to complete the polygon.</param>
		/// <param name="p2">One of the abscissas to complete the polygon.</param>
		private void DrawBottomFill(Viewport3D gr, LineBackdropStyle sheet, PointF p1, PointF p2)
		{
			using (new Viewport3D.StateScope(gr))
			{
				gr.SetPlane(gr.PlaneOrigin + new Vector3d(p1.X, 0, 0),
					Vector3d.UnitX, -Vector3d.UnitZ);
				// The bounds use the absolute length, but the shape below keeps the signed p2.X -
				// p1.X.
				var bounds = new RectangleF(0, 0, Math.Abs(p2.X - p1.X), WidthFactor * sheet.Width);
				var fill = sheet.Backdrop != null ? new BackdropFill() : null;
				// The backdrop is copied before fitting, so refitting it to the bottom face leaves
				// the series' shared backdrop unchanged.
				if (fill != null)
					fill.CopyFrom(sheet.Backdrop.GraphicsBackdrop);
				if (fill != null && fill.ResolvedStyle == BackdropStyle.Gradient && fill.Gradient == GradientType.LeftRight)
				{
					fill = new BackdropFill(fill.Color2);
				}
				else if (fill != null)
				{
					fill.FitToRectangle(bounds);
				}
				var polygon = new RectangleShape(sheet.Line, fill,
					0, 0, p2.X - p1.X, WidthFactor * sheet.Width);
				gr.Draw(polygon);
			}
		}
		#endregion Methods
		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Area);
		}
	}

	/// <summary>
	/// Represents a rendering layer for the smooth line chart drawn as a ribbon.
	/// </summary>
	internal sealed class LineRenderer : LineRendererBase
	{
		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Line);
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="graphics">The <see cref="Viewport3D" /> object.</param>
		/// <param name="pts">Points.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		protected override void DrawSegment(Viewport3D graphics, List<PointF> pts, SeriesView sview)
		{
			SmoothThickLineStyle sheet = sview.Style as SmoothThickLineStyle;
			if (sheet == null || pts.Count < 2)
				return;

			int count = pts.Count;
			int offset = 0;
			// Same end trimming as the area ribbon: points that repeat the neighbour's X at either
			// end are dropped.
			if (pts[count - 1].X == pts[count - 2].X)
				--count;
			if (pts[0].X == pts[1].X)
			{
				--count;
				offset = 1;
			}
			if (count < 2)
				return;

			PointF[] points = new PointF[count];
			for (int j = 0; j < count; j++)
				points[j] = pts[j + offset];

			BackdropFill lineFill = null;
			if (sheet.LineBackdrop != null)
				lineFill = sheet.LineBackdrop.GraphicsBackdrop;
			else if (sheet.Backdrop != null)
				lineFill = sheet.Backdrop.GraphicsBackdrop;

			// The ribbon width is the style width scaled by WidthFactor, and the curve bends
			// according to the style's tension.
			var ribbon = new SplineRibbon(sheet.Line, lineFill, WidthFactor * sheet.Width, sheet.Tension, points);
			if (GeometryHelper.LineIsNullOrInvisible(ribbon.LineStyle))
				ribbon.LineStyle = null;

			if (ribbon.LineStyle != null || ribbon.FillStyle != null)
				graphics.Draw(ribbon);
		}

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		protected override float GetSeriesWidth(SeriesView sview)
		{
			var sheet = sview.Style as LineBackdropStyle;
			if (sheet != null)
				return sheet.Width;

			return base.GetSeriesWidth(sview);
		}
	}

	/// <summary>
	/// Represents a rendering layer for the spline line chart.
	/// </summary>
	internal sealed class SplineRenderer : LineRendererBase
	{
		#region Overridden methods

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="pts">Points.</param>
		/// <param name="sview">A <see cref="SeriesView" /> object.</param>
		protected override void DrawSegment(Viewport3D gr, List<PointF> pts, SeriesView sview)
		{
			SmoothLineStyle sheet = sview.Style as SmoothLineStyle;
			// A spline needs a visible line and at least two points; this type has no fill.
			if (sheet == null || sheet.Line == null || pts.Count < 2)
				return;

			var spline = new SplineCurve(sheet.Line, pts.ToArray());
			spline.Tension = sheet.Tension;

			if (spline.LineStyle == null)
				return;

			gr.Draw(spline);
		}

		#endregion Overridden methods

		public override LegendItemBase[] CreateLegendItems(SeriesView sview)
		{
			return CreateLegendMarkers(sview, StdLegendMarkers.Line);
		}
		public override bool ClippingRequired
		{
			get
			{
				return true;
			}
		}
	}

	/// <summary>
	/// Represents a rendering layer for the curve chart.
	/// </summary>
	internal sealed class CurveShapeRenderer : ScatterRenderer
	{
		#region Overridable methods

		protected override Drawable CreateLineShape(SeriesStyle2 sheet)
		{
			SmoothLineStyle lstyle = sheet as SmoothLineStyle;
			var spline = new SplineCurve();
			// Tension and line are taken only when the style is a SmoothLineStyle.
			if (lstyle != null)
			{
				spline.Tension = lstyle.Tension;
				spline.LineStyle = lstyle.Line;
			}
			return spline;
		}

		protected override void AddSeriesViewGraphics(Viewport3D gr, Drawable graphics, PointF[] pts)
		{
			SplineCurve spline = graphics as SplineCurve;
			if (pts.Length > 1)
			{
				if (spline.LineStyle != null)
				{
					spline.Points = pts;
					gr.Draw(spline);
				}
			}
		}

		#endregion Overridable methods
	}

	/// <summary>
	/// Represents a rendering layer for the curve chart drawn as a ribbon.
	/// </summary>
	internal sealed class TensionLineShapeRenderer : ScatterRenderer
	{
		#region Overridable methods

		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="gr">The <see cref="Viewport3D" /> object.</param>
		/// <param name="graphics">The <see cref="Drawable" /> object.</param>
		/// <param name="pts">Points.</param>
		protected override void AddSeriesViewGraphics(Viewport3D gr, Drawable graphics, PointF[] pts)
		{
			SplineRibbon spline = graphics as SplineRibbon;
			if (spline != null && pts.Length > 1)
			{
				spline.PointData = pts;
				gr.Draw(spline);
			}
		}
		/// <summary>
		/// Overrides the base class method.
		/// </summary>
		/// <param name="sheet">The <see cref="SeriesStyle2" /> object.</param>
		protected override Drawable CreateLineShape(SeriesStyle2 sheet)
		{
			SmoothThickLineStyle sStyle = sheet as SmoothThickLineStyle;
			// Width is capped at Layer.drawWidth * Layer.drawHeight.
			var width = sStyle != null ? Math.Min(sStyle.Width, Layer.drawWidth * Layer.drawHeight) : 0f;
			Drawable gPrim = null;
			if (sStyle != null)
				gPrim = new SplineRibbon(sStyle.Line, sStyle.Backdrop.GraphicsBackdrop, width, sStyle.Tension, null);
			return gPrim;
		}
		#endregion Overridable methods

	}
}

/*
 * Draws the four edges of a report border, plus an optional drop shadow, onto a GDI+ Graphics. The
 * bounds arrive in inches and are first scaled into device units. Each edge then goes through one
 * shared routine that picks the pen, adjusts the rectangle for wide or double lines and draws a
 * single line between two points chosen by that edge's lambdas. The graphics smoothing mode is
 * saved and restored around each edge, so the caller's settings stay as they were.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering;

#nullable enable

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
	public static class BorderRenderer
	{
		/// <summary>
		/// Each edge's style, line style and color are looked up by the edge value cast to a byte,
		/// which serves as the index into the border's per-edge data.
		/// </summary>
		private static GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle PenStyle(this Border border, BorderEdges borderEdge) {
			return border.PenStyle((byte)borderEdge);
		}

		private static BorderLineStyle LineStyle(this Border border, BorderEdges borderEdge) {
			return border.LineStyleOfEdges[(int)(byte)borderEdge];
		}

		private static System.Drawing.Color EdgeColor(this Border border, BorderEdges borderEdge) {
			return border.ColorOfEdges((byte)borderEdge);
		}

		private static RectangleF Scale(this RectangleF bounds, System.Func<float, float> scaleX, System.Func<float, float> scaleY) {
			return new RectangleF(scaleX(bounds.X), scaleY(bounds.Y), scaleX(bounds.Width), scaleY(bounds.Height));
		}

		private static void RenderBorderEdge(
		  this Border border,
		  BorderEdges borderEdge,
		  Graphics graphics,
		  RectangleF rcDraw,
		  System.Func<RectangleF, PointF> getStartPoint,
		  System.Func<RectangleF, PointF> getEndPoint,
		  float penWidth = 0) {
			BorderLineStyle lineStyle = border.LineStyle(borderEdge);
			// A line style of zero means the edge has no line, so no pen is created and nothing is
			// drawn.
			if ((byte)lineStyle == 0)
				return;
			// An edge with no color set and a Solid style falls back to a plain black pen. The
			// object initializer binds only to the second branch, so that black pen keeps the
			// default solid dash.
			using (var pen = border.EdgeColor(borderEdge) == System.Drawing.Color.Empty && lineStyle == BorderLineStyle.Solid
			  ? new Pen(System.Drawing.Color.Black)
			  : new Pen(border.EdgeColor(borderEdge)) {
				DashStyle = PenStyleConverter.ToGdi(border.PenStyle(borderEdge))
			}) {
				var smoothingMode = graphics.SmoothingMode;
				var clip = graphics.Clip;
				// Dotted lines are drawn with antialiasing; the previous mode is put back at the
				// end of this method.
				if (pen.DashStyle == DashStyle.Dot)
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
				pen.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);
				float borderLineWidth = Border.GetBorderLineWidth(lineStyle, graphics.PageScale);
				// A positive penWidth overrides the style's width and is divided by PageScale to
				// get page units. Zero or a negative value uses the width that the line style
				// gives at the current scale.
				pen.Width = penWidth <= 0f ? borderLineWidth : penWidth / graphics.PageScale;
				RectangleF rectangleF = rcDraw;
				// A pen wider than the style's width grows inward: the rectangle shrinks by half
				// the excess. For example, a style width of 1 and a pen width of 3 shrink every
				// side by 1.
				if (pen.Width > borderLineWidth) {
					float num = (pen.Width - borderLineWidth) / 2f;
					rectangleF.Inflate(-num, -num);
				}

				graphics.DrawLine(pen, getStartPoint(rectangleF), getEndPoint(rectangleF));
				if (lineStyle == BorderLineStyle.Double || lineStyle == BorderLineStyle.ThickDouble) {
					rectangleF = rcDraw;
					float num = 2f * pen.Width;
					rectangleF.Inflate(num, num);
					graphics.DrawLine(pen, getStartPoint(rectangleF), getEndPoint(rectangleF));
				}

				graphics.SmoothingMode = smoothingMode;
				graphics.Clip = clip;
			}
		}

		private static void DrawShadow(this Border border, Graphics graphics, RectangleF borderRect) {
			float pageScale = graphics.PageScale;
			// The shadow pen is 3 device units wide whatever the page scale, because the width is
			// divided by PageScale. Only the right and bottom sides get a shadow line.
			using (var pen = new Pen(Brushes.Black, 3f / pageScale)) {
				pen.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);
				border.GetShadowLinePosition(BorderEdges.Right, borderRect, pageScale, out PointF startPoint, out PointF endPoint);
				graphics.DrawLine(pen, startPoint, endPoint);
				border.GetShadowLinePosition(BorderEdges.Bottom, borderRect, pageScale, out startPoint, out endPoint);
				graphics.DrawLine(pen, startPoint, endPoint);
			}
		}

		private static void RenderImpl(this Border border, Graphics graphics, RectangleF bounds, bool printing, float penWidthT = 0f, float penWidthL = 0f, float penWidthB = 0f, float penWidthR = 0f) {
			// Note: 
			// The unit of parameter bounds is inch.
			RectangleF rectangleF = printing ? Scale(bounds, x => x * 100F, y => y * 100F) : Scale(bounds, x => x * graphics.DpiX, y => y * graphics.DpiY);
			// Edges are drawn in the order top, left, bottom, right, and each lambda picks that
			// edge's endpoints from the possibly adjusted rectangle.
			border.RenderBorderEdge(BorderEdges.Top, graphics, rectangleF, rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.Right, rect.Y), penWidthT);
			border.RenderBorderEdge(BorderEdges.Left, graphics, rectangleF, rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.X, rect.Bottom), penWidthL);
			border.RenderBorderEdge(BorderEdges.Bottom, graphics, rectangleF, rect => new PointF(rect.X, rect.Bottom), rect => new PointF(rect.Right, rect.Bottom), penWidthB);
			border.RenderBorderEdge(BorderEdges.Right, graphics, rectangleF, rect => new PointF(rect.Right, rect.Y), rect => new PointF(rect.Right, rect.Bottom), penWidthR);
			if (!border.Shadow)
				return;
			border.DrawShadow(graphics, rectangleF);
		}

		public static void Render(
		  this Border border,
		  Graphics graphics,
		  RectangleF bounds,
		  bool printing = false) {
			// All pen widths default to 0, so every edge uses the width of its line style.
			border.RenderImpl(graphics, bounds, printing);
		}

		internal static void Render(
		  this Border border,
		  Graphics graphics,
		  RectangleF bounds,
		  float penWidthT,
		  float penWidthL,
		  float penWidthB,
		  float penWidthR,
		  bool printing) {
			// Explicit per-edge widths (top, left, bottom, right) are given in device units and
			// are divided by PageScale inside RenderBorderEdge.
			border.RenderImpl(graphics, bounds, printing, penWidthT, penWidthL, penWidthB, penWidthR);
		}
	}
}

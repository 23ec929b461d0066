/*
 * Draws the four edges of a report border, plus an optional drop shadow, onto a GDI+ Graphics.
 * Both Render overloads forward to RenderImpl. RenderImpl scales the bounds into drawing units,
 * then calls RenderBorderEdge once per edge in the order top, left, bottom, right. Each call
 * passes two lambdas that pick that edge's start and end points from a rectangle. RenderBorderEdge
 * reads the edge's style, color and dash from the Border by byte index, draws with a square-capped
 * pen, and puts back the Graphics smoothing mode and clip it saved.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Document.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi
{
	/// <summary>
	/// Represents a BorderRenderer class
	/// </summary>
	public static class BorderRenderer
	{
		/// <summary>
		/// Each helper turns the edge enum into a byte index into the Border's per-edge data.
		/// </summary>
		private static GrapeCity.ActiveReports.Document.Drawing.Drawing2D.DashStyle PenStyle(this Border border, BorderEdges borderEdge) => 
			border.PenStyle((byte)borderEdge);

		private static BorderLineStyle LineStyle(this Border border, BorderEdges borderEdge) => 
			border.LineStyleOfEdges[(byte)borderEdge];
		private static Color EdgeColor(this Border border, BorderEdges borderEdge) => border.ColorOfEdges((byte)borderEdge);
		/// <summary>
		/// X and Width go through scaleX, Y and Height through scaleY; at 96 DPI, (1, 2, 3, 4)
		/// becomes (96, 192, 288, 384).
		/// </summary>
		private static RectangleF Scale(this RectangleF bounds, Func<float, float> scaleX, Func<float, float> scaleY)
		{
			return new RectangleF(scaleX.Invoke(bounds.X), scaleY.Invoke(bounds.Y), scaleX.Invoke(bounds.Width), scaleY.Invoke(bounds.Height));
		}

		/// <summary>
		/// The two lambdas choose which side of the rectangle becomes the line, so one method
		/// serves all four edges; a penWidth of zero or less means the style's own width is used.
		/// </summary>
		private static void RenderBorderEdge(this Border border, BorderEdges borderEdge, Graphics graphics, RectangleF rcDraw,
            Func<RectangleF,PointF> getStartPoint, 
            Func<RectangleF, PointF> getEndPoint,
            float penWidth = 0)
		{
			var lineStyle = LineStyle(border, borderEdge);
			// An edge styled None draws nothing and leaves the Graphics untouched.
			if( lineStyle != BorderLineStyle.None )
			{
				SmoothingMode oldSmoothingMode = graphics.SmoothingMode;

				Region oldClip = graphics.Clip;

				Pen pen;
                // An empty color falls back to black only for solid lines; other styles keep
                // Color.Empty and take the dash style from the Border.
                if( EdgeColor( border, borderEdge) == Color.Empty && lineStyle == BorderLineStyle.Solid ) {
					pen = new Pen( Color.Black);
            } else {
					pen = new Pen(EdgeColor(border, borderEdge))
					{
						DashStyle = PenStyle(border, borderEdge).ToGdi(),
					};
                }

				// Only dotted pens switch to antialiasing; the old mode is put back after drawing.
				if( pen.DashStyle == System.Drawing.Drawing2D.DashStyle.Dot )
				{
					graphics.SmoothingMode = SmoothingMode.AntiAlias;
				}

				// Square caps stretch each line by half the pen width past its ends, which closes
				// the corners where edges meet.
				pen.SetLineCap( LineCap.Square, LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat );

				// An explicit width is divided by PageScale, so 4 at PageScale 2 gives a pen of 2
				// page units.
				float width = Border.GetBorderLineWidth(lineStyle, graphics.PageScale);
				pen.Width = penWidth <= 0f ? width : penWidth / graphics.PageScale;

				var borderRect = rcDraw;
				// A pen wider than the style width is pulled inward by half the difference; pen 3
				// against width 1 moves each side in by 1.
				if( pen.Width > width )
				{
					var whalf = (pen.Width - width) / 2f;
					borderRect.Inflate(-whalf, -whalf );
				}

				graphics.DrawLine(pen, getStartPoint.Invoke(borderRect), getEndPoint.Invoke(borderRect));
				// Double styles add a second line on the original rectangle grown outward by twice
				// the pen width, for example by 2 on every side for a pen of 1.
				if( lineStyle == BorderLineStyle.Double || lineStyle == BorderLineStyle.ThickDouble )
				{
					borderRect = rcDraw;
					var inflate = 2 * pen.Width;
					borderRect.Inflate(inflate, inflate );
					graphics.DrawLine(pen, getStartPoint.Invoke(borderRect), getEndPoint.Invoke(borderRect));
				}

				graphics.SmoothingMode = oldSmoothingMode;
				graphics.Clip = oldClip;

				pen.Dispose();
			}
		}

		/// <summary>
		/// The shadow pen is 3 divided by PageScale, and Border.GetShadowLinePosition supplies the
		/// right and bottom line positions.
		/// </summary>
		private static void DrawShadow(this Border border, Graphics graphics, RectangleF borderRect)
		{
			float pageScale = graphics.PageScale;
			using (Pen shadowPen = new Pen(Brushes.Black, (3f / pageScale)))
			{
				shadowPen.SetLineCap( LineCap.Square, LineCap.Square, System.Drawing.Drawing2D.DashCap.Flat );
				var shadowRightBegin = new PointF();
				var shadowRightEnd = new PointF();
				border.GetShadowLinePosition( BorderEdges.Right, borderRect, pageScale, out shadowRightBegin,
					out shadowRightEnd);
				graphics.DrawLine(shadowPen, shadowRightBegin, shadowRightEnd);

				var shadowBottomBegin = new PointF();
				var shadowBottomEnd = new PointF();
				border.GetShadowLinePosition( BorderEdges.Bottom, borderRect, pageScale, out shadowBottomBegin,
					out shadowBottomEnd);
				graphics.DrawLine(shadowPen, shadowBottomBegin, shadowBottomEnd);
			}
		}

		private static void RenderImpl(this Border border, Graphics graphics, RectangleF bounds, bool printing,
            float penWidthT = 0f, float penWidthL = 0f, float penWidthB = 0f, float penWidthR = 0f)
		{
			// Printing multiplies the bounds by 100; on screen they are multiplied by the device
			// DPI on each axis.
			var rcDraw = printing ? bounds.Scale(x => x * 100, y => y * 100) : bounds.Scale(x => x * graphics.DpiX, y => y * graphics.DpiY);

			// Edges drawn later paint over earlier ones where the square caps overlap at the
			// corners.
			border.RenderBorderEdge( BorderEdges.Top, graphics, rcDraw, rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.Right, rect.Y), penWidthT);
			border.RenderBorderEdge( BorderEdges.Left, graphics, rcDraw, rect => new PointF(rect.X, rect.Y), rect => new PointF(rect.X, rect.Bottom), penWidthL);
			border.RenderBorderEdge( BorderEdges.Bottom, graphics, rcDraw, rect => new PointF(rect.X, rect.Bottom), rect => new PointF(rect.Right, rect.Bottom), penWidthB);
			border.RenderBorderEdge( BorderEdges.Right, graphics, rcDraw, rect => new PointF(rect.Right, rect.Y), rect => new PointF(rect.Right, rect.Bottom), penWidthR);

			// The shadow is drawn after all edges, so it lies on top of the right and bottom
			// edges.
			if (border.Shadow)
			{
				border.DrawShadow(graphics, rcDraw);
			}
		}

		/// <summary>
		/// Render border
		/// </summary>
		/// <param name="border"></param>
		/// <param name="graphics"></param>
		/// <param name="bounds"></param>
		/// <param name="printing"></param>
		public static void Render( this Border border, Graphics graphics, RectangleF bounds, bool printing = false )
		{
			// No widths are passed, so every edge uses the width of its line style.
			RenderImpl(border, graphics, bounds, printing);
		}

		/// <summary>
		/// Render border
		/// </summary>
		/// <param name="border"></param>
		/// <param name="graphics"></param>
		/// <param name="bounds"></param>
		/// <param name="penWidthT"></param>
		/// <param name="penWidthL"></param>
		/// <param name="penWidthB"></param>
		/// <param name="penWidthR"></param>
		/// <param name="printing"></param>
		internal static void Render( this Border border, Graphics graphics, RectangleF bounds, float penWidthT, float penWidthL,
            float penWidthB, float penWidthR, bool printing)
		{
			// Each edge gets its own width, and any value of zero or less falls back to the style
			// width.
			RenderImpl(border, graphics, bounds, printing, penWidthT, penWidthL, penWidthB, penWidthR);
		}
	}
}

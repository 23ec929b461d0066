/*
 * Draws ellipse and rounded-rectangle outlines on a GcGraphics, emulating the double line style as
 * two solid strokes, the second inset by the outer stroke plus the gap. Rounded outlines go
 * through CreateRoundPath, which builds a closed path with one quadratic Bezier per corner, and
 * other styles take their dash pattern from PenStyleConverter.
 */
using GrapeCity.Documents.Drawing;
using System;
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class LineAndRoundRectExtensions
	{
		public static void DrawEllipseDoubleLine(this GcGraphics graphics, RectangleF rect, Color color, float thickness, LineStyle style)
		{
			if (style == LineStyle.Double)
			{
				// Splits the width into two strokes and a gap. Example: thickness 6 gives outer 2,
				// gap 2, and the second ellipse inset by 4 per side; thickness 1 draws a single
				// stroke of 1.
				var borderSize = (int)thickness;
				var outerSize = Math.Max((borderSize + 1) / 3, 1);
				var innerSize = Math.Max(borderSize - outerSize - outerSize, 0);
				thickness = outerSize;
				graphics.DrawEllipse(rect, color, thickness, DashStyle.Solid);
				if (borderSize > 1)
				{
					rect.Inflate(-outerSize - innerSize, -outerSize - innerSize);
					graphics.DrawEllipse(rect, color, thickness, DashStyle.Solid);
				}
				return;
			}
			graphics.DrawEllipse(rect, color, thickness, ((Document.Section.PenStyles)style).ToGcDoc());
		}

		public static void DrawRoundRectDoubleLine(this GcGraphics graphics, RectangleF rect, Color color, float thickness, LineStyle style, CornerRadii corners, float precision)
		{
			if (style == LineStyle.Double)
			{
				var borderSize = (int)thickness;
				var outerSize = Math.Max((borderSize + 1) / 3, 1);
				var innerSize = Math.Max(borderSize - outerSize - outerSize, 0);
				thickness = outerSize;
				graphics.DrawRoundRect(rect, color, thickness, DashStyle.Solid, corners, precision);
				if (borderSize > 1)
				{
					rect.Inflate(-outerSize - innerSize, -outerSize - innerSize);
					// Shrinks the radii so the inner outline follows the outer one; this writes
					// into the caller's CornerRadii object, which keeps the reduced values
					// afterwards.
					corners.TopLeft = InnerEdge(corners.TopLeft, outerSize);
					corners.TopRight = InnerEdge(corners.TopRight, outerSize);
					corners.BottomRight = InnerEdge(corners.BottomRight, outerSize);
					corners.BottomLeft = InnerEdge(corners.BottomLeft, outerSize);
					graphics.DrawRoundRect(rect, color, thickness, DashStyle.Solid, corners, precision);
				}
				return;
			}
			graphics.DrawRoundRect(rect, color, thickness, ((Document.Section.PenStyles)style).ToGcDoc(), corners, precision);
		}

		public static void DrawRoundRect(this GcGraphics graphics, RectangleF rectF, Color color, float thickness, DashStyle style, CornerRadii corners, float precision)
		{
			// All-zero radii draw a plain rectangle; otherwise the temporary path is disposed once
			// drawn.
			if (corners.TopLeft == 0 && corners.TopRight == 0 && corners.BottomRight == 0 && corners.BottomLeft == 0)
			{
				graphics.DrawRectangle(rectF, color, thickness, style);
				return;
			}
			using (var path = CreateRoundPath(graphics, rectF, corners, precision))
			{
				graphics.DrawPath(path, color, thickness, style);
			}
		}

		public static IPath CreateRoundPath(this GcGraphics graphics, RectangleF rect, CornerRadii corners, float precision)
		{
			var c1 = new SizeF(corners.TopLeft, corners.TopLeft);
			var c2 = new SizeF(corners.TopRight, corners.TopRight);
			var c3 = new SizeF(corners.BottomRight, corners.BottomRight);
			var c4 = new SizeF(corners.BottomLeft, corners.BottomLeft);
			var path = graphics.CreatePath();
			// The figure starts on the top edge just before the top-right corner and runs
			// clockwise on screen; each Bezier uses the true corner as its control point.
			path.BeginFigure(new PointF(rect.Right - c2.Width, rect.Top));
			// A radius at or below precision gets no curve, so the next line runs straight on from
			// the previous point.
			if (c2.Width > precision && c2.Height > precision)
			{
				path.AddQuadraticBezier(new PointF(rect.Right, rect.Top),
					new PointF(rect.Right, rect.Top + c2.Height));
			}
			path.AddLine(new PointF(rect.Right, rect.Bottom - c3.Height));
			if (c3.Width > precision && c3.Height > precision)
			{
				path.AddQuadraticBezier(new PointF(rect.Right, rect.Bottom),
					new PointF(rect.Right - c3.Width, rect.Bottom));
			}
			path.AddLine(new PointF(rect.Left + c4.Width, rect.Bottom));
			if (c4.Width > precision && c4.Height > precision)
			{
				path.AddQuadraticBezier(new PointF(rect.Left, rect.Bottom),
					new PointF(rect.Left, rect.Bottom - c4.Height));
			}
			path.AddLine(new PointF(rect.Left, rect.Top + c1.Height));
			if (c1.Width > precision && c1.Height > precision)
			{
				path.AddQuadraticBezier(new PointF(rect.Left, rect.Top),
					new PointF(rect.Left + c1.Width, rect.Top));
			}
			path.EndFigure(FigureEnd.Closed);
			return path;
		}

		/// <summary>
		/// Example: outer radius 10 with stroke 2 gives max(10 - 4, 1) = 6; a zero radius stays
		/// zero, so square corners stay square.
		/// </summary>
		private static int InnerEdge(int outEdge, int lineThink)
		{
			if (outEdge == 0)
				return 0;
			return Math.Max(outEdge - lineThink * 2, lineThink / 2);
		}

	}
}

/*
 * Draws and fills GDI+ shapes for the designer: rounded rectangles, capsules, double lines,
 * double-ruled borders, and gradient or pattern brushes. Float shapes are built as paths by
 * GenerateRoundedRectangle, which hands large radii to GenerateCapsule, and are drawn with
 * anti-aliasing switched on for that call only. The per-corner borders share CreateRoundPath and
 * the same ring arithmetic.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Rendering;
using BackgroundStyle = GrapeCity.ActiveReports.SectionReportModel.BackgroundStyle;
using GradientStyle = GrapeCity.ActiveReports.SectionReportModel.GradientStyle;

#nullable enable
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class GraphicsDrawingExtensions
	{
		/// <summary>
		/// Each edge is shortened by half the corner box at both ends, and each quarter arc sits in
		/// a size.Width by size.Height box in its corner. For rc (0,0,100,50) and size 20x20, the
		/// top line runs from x 10 to 90 and the top-right arc box starts at (80,0).
		/// </summary>
		public static void DrawRoundedRectangle(this Graphics g, Pen pen, Rectangle rc, Size size)
		{
			SmoothingMode mode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.AntiAlias;

			g.DrawLine(pen, rc.Left + size.Width / 2, rc.Top, rc.Right - size.Width / 2, rc.Top);
			g.DrawArc(pen, rc.Right - size.Width, rc.Top, size.Width, size.Height, 270, 90);

			g.DrawLine(pen, rc.Right, rc.Top + size.Height / 2, rc.Right, rc.Bottom - size.Height / 2);
			g.DrawArc(pen, rc.Right - size.Width, rc.Bottom - size.Height, size.Width, size.Height, 0, 90);

			g.DrawLine(pen, rc.Right - size.Width / 2, rc.Bottom, rc.Left + size.Width / 2, rc.Bottom);
			g.DrawArc(pen, rc.Left, rc.Bottom - size.Height, size.Width, size.Height, 90, 90);

			g.DrawLine(pen, rc.Left, rc.Bottom - size.Height / 2, rc.Left, rc.Top + size.Height / 2);
			g.DrawArc(pen, rc.Left, rc.Top, size.Width, size.Height, 180, 90);

			g.SmoothingMode = mode;
		}

		/// <summary>
		/// A radius of zero or less gives a plain rectangle. A radius of half the shorter side or
		/// more gives a capsule, since the corner arcs would overlap. For a 100x40 rectangle,
		/// radius 20 gives a capsule, while radius 10 gives four 20x20 arcs clockwise from the
		/// top-left that CloseFigure joins with edges.
		/// </summary>
		private static GraphicsPath GenerateRoundedRectangle(this Graphics graphics, RectangleF rectangle, float radius)
		{
			GraphicsPath path = new GraphicsPath();
			if(radius <= 0f)
			{
				path.AddRectangle(rectangle);
				path.CloseFigure();
				return path;
			}
			float xRadius = radius;
			if(xRadius >= (Math.Min(rectangle.Width, rectangle.Height) / 2.0))
			{
				return GenerateCapsule(graphics, rectangle);
			}
			float diameter = xRadius * 2;
			SizeF sizeF = new SizeF(diameter, diameter);
			RectangleF arc = new RectangleF(rectangle.Location, sizeF);
			// top left
			path.AddArc(arc, 180, 90);
			// top right
			arc.X = rectangle.Right - diameter;
			path.AddArc(arc, 270, 90);
			// bottom right
			arc.Y = rectangle.Bottom - diameter;
			path.AddArc(arc, 0, 90);
			// bottom left
			arc.X = rectangle.Left;
			path.AddArc(arc, 90, 90);
			path.CloseFigure();

			return path;
		}

		/// <summary>
		/// A wide rectangle gets half circles of diameter Height at its ends, and a tall one gets
		/// half circles of diameter Width at top and bottom. A square becomes a circle. An
		/// exception while adding arcs falls back to an ellipse.
		/// </summary>
		private static GraphicsPath GenerateCapsule(this Graphics graphics, RectangleF baseRect)
		{
			GraphicsPath path = new GraphicsPath();
			try
			{
				RectangleF arc;
				float diameter;
				if(baseRect.Width > baseRect.Height)
				{
					// Horizontal capsule 
					diameter = baseRect.Height;
					SizeF sizeF = new SizeF(diameter, diameter);
					arc = new RectangleF(baseRect.Location, sizeF);
					path.AddArc(arc, 90, 180);
					arc.X = baseRect.Right - diameter;
					path.AddArc(arc, 270, 180);
				}
				else if(baseRect.Width < baseRect.Height)
				{
					// Vertical capsule 
					diameter = baseRect.Width;
					SizeF sizeF = new SizeF(diameter, diameter);
					arc = new RectangleF(baseRect.Location, sizeF);
					path.AddArc(arc, 180, 180);
					arc.Y = baseRect.Bottom - diameter;
					path.AddArc(arc, 0, 180);
				}
				else
				{
					// Circle 
					path.AddEllipse(baseRect);
				}
			}
			catch(Exception) { path.AddEllipse(baseRect); }
			finally { path.CloseFigure(); }
			return path;
		}

		public static void DrawRoundedRectangle(this Graphics graphics, Pen pen, float x, float y, float width, float height, float radius)
		{
			var rectangle = new RectangleF(x, y, width, height);
			GraphicsPath path = GenerateRoundedRectangle(graphics, rectangle, radius);
			SmoothingMode mode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.DrawPath(pen, path);
			graphics.SmoothingMode = mode;
		}

		/// <summary>
		/// Zero or negative sizes draw nothing here; the float overload and the fill overloads have
		/// no such check.
		/// </summary>
		public static void DrawRoundedRectangle(this Graphics graphics, Pen pen, int x, int y, int width, int height, int radius)
		{
			if(width <= 0 || height <= 0)
				return;
			DrawRoundedRectangle(graphics, pen, Convert.ToSingle(x), Convert.ToSingle(y), Convert.ToSingle(width),
				Convert.ToSingle(height), Convert.ToSingle(radius));
		}

		public static void FillRoundedRectangle(this Graphics graphics, Brush brush, float x, float y, float width, float height, float radius)
		{
			var rectangle = new RectangleF(x, y, width, height);
			GraphicsPath path = GenerateRoundedRectangle(graphics, rectangle, radius);
			SmoothingMode mode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			graphics.FillPath(brush, path);
			graphics.SmoothingMode = mode;
		}

		public static void FillRoundedRectangle(this Graphics graphics, Brush brush, int x, int y, int width, int height, int radius)
		{
			FillRoundedRectangle(graphics, brush, Convert.ToSingle(x), Convert.ToSingle(y), Convert.ToSingle(width),
				Convert.ToSingle(height), Convert.ToSingle(radius));
		}


		/// <summary>
		/// Makes one page unit equal one twip, which is a point at scale 1/20. The factor is read
		/// before PageUnit changes. Only the translation elements 4 and 5 of the transform are
		/// multiplied by it, rescaling an existing offset while scale and rotation stay as they
		/// were. The same Graphics is changed and returned.
		/// </summary>
		public static Graphics TwipsUnit(this Graphics graphics)
		{
			float twipsInPixel = graphics.GetTwipsInUnit();
			graphics.PageUnit = GraphicsUnit.Point;
			graphics.PageScale = 1 / 20f; //Twip = 1/20 Point
			graphics.Transform = new Matrix(
				graphics.Transform.Elements[0],
				graphics.Transform.Elements[1],
				graphics.Transform.Elements[2],
				graphics.Transform.Elements[3],
				graphics.Transform.Elements[4] * twipsInPixel,
				graphics.Transform.Elements[5] * twipsInPixel);
			return graphics;
		}

		/// <summary>
		/// Draws two parallel lines, each a third of the pen width, shifted by that third to either
		/// side along the perpendicular (k1, -k2). For a horizontal line of width 6, each line is 2
		/// wide and shifted 2 up and 2 down, so together they span the original 6 with a 2-unit
		/// gap. A zero-length line draws nothing, and the finally block restores the width on every
		/// exit.
		/// </summary>
		public static void DrawDoubleLine(this Graphics g, Pen pen, float x1, float y1, float x2, float y2)
		{
			var tmpWidth = pen.Width;
			try
			{
				var linewidth = pen.Width = pen.Width / 3.0f;
				var len_z = x2 - x1;
				var len_m = y2 - y1;
				float k1 = 0;
				float k2 = 0;
				if(len_z == 0)
				{
					if(len_m == 0)
						return;
					k1 = linewidth;
				}
				else
					if(len_m == 0)
				{
					k2 = linewidth;
				}
				else
				{
					var len_rz = (float)System.Math.Sqrt(len_z * len_z + len_m * len_m);
					k1 = linewidth * len_m / len_rz;
					k2 = linewidth * len_z / len_rz;
				}

				g.DrawLine(pen, x1 + k1, y1 - k2, x2 + k1, y2 - k2);
				g.DrawLine(pen, x1 - k1, y1 + k2, x2 - k1, y2 + k2);
			}
			finally
			{
				pen.Width = tmpWidth;
			}
		}

		/// <summary>
		/// Style 6 draws a double border. For pen width 7, each ring is max((7+1)/3,1)=2 wide and
		/// the gap is 7-2-2=3, so the inner ring is inset 5 per side. Its corners shrink through
		/// InnerEdge: 10 becomes 6, and 3 becomes the floor of 1. A width of 1 draws only the outer
		/// ring. Any other style maps to DashStyle style-1, so 1 is Solid and 2 is Dash. The pen's
		/// DashStyle, and for style 6 its Width, stay changed after the call.
		/// </summary>
		public static void DrawRoundWithDoubleLine(this Graphics graphics, Rectangle rect, Pen pen, int style, int tl, int tr, int br,
			int bl)
		{
			if(style == 6)
			{
				int nw = (int)pen.Width;
				int out_line = Math.Max((nw + 1) / 3, 1);
				int gap = Math.Max(nw - out_line - out_line, 0);
				pen.DashStyle = DashStyle.Solid;
				pen.Width = out_line;
				DrawRound(graphics, rect, pen, tl, tr, br, bl);
				if(nw > 1)
				{
					rect.Inflate(-out_line - gap, -out_line - gap);
					DrawRound(graphics, rect, pen, InnerEdge(tl, out_line), InnerEdge(tr, out_line), InnerEdge(br, out_line),
						InnerEdge(bl, out_line));
				}
			}
			else
			{
				pen.DashStyle = (DashStyle)(style - 1);
				DrawRound(graphics, rect, pen, tl, tr, br, bl);
			}
		}

		/// <summary>
		/// All-zero corners take the plain FillRectangle path; otherwise the path from
		/// CreateRoundPath is filled and then disposed.
		/// </summary>
		public static void FillRound(this Graphics graphics, Rectangle rect, Brush brush, int tl, int tr, int br, int bl)
		{
			if(tl == 0 && tr == 0 && br == 0 && bl == 0)
			{
				graphics.FillRectangle(brush, rect);
				return;
			}

			using(var path = CreateRoundPath(rect, 0, tl, tr, br, bl))
				graphics.FillPath(brush, path);
		}

		/// <summary>
		/// Uses the same ring and gap arithmetic as DrawRoundWithDoubleLine, with ellipses, and
		/// likewise leaves the pen changed.
		/// </summary>
		public static void DrawEllipseDoubleLine(this Graphics graphics, Rectangle rect, Pen pen, int style)
		{
			if(style == 6)
			{
				int nw = (int)pen.Width;
				int out_line = Math.Max((nw + 1) / 3, 1);
				int gap = Math.Max(nw - out_line - out_line, 0);
				pen.DashStyle = DashStyle.Solid;
				pen.Width = out_line;
				graphics.DrawEllipse(pen, rect);
				if(nw > 1)
				{
					rect.Inflate(-out_line - gap, -out_line - gap);
					graphics.DrawEllipse(pen, rect);
				}
			}
			else
			{
				pen.DashStyle = (DashStyle)(style - 1);
				graphics.DrawEllipse(pen, rect);
			}
		}

		/// <summary>
		/// Both radial styles spread a path gradient over a circle whose diameter is the
		/// rectangle's diagonal, centred on the rectangle, so every corner lies on the circle.
		/// DiagonalUp passes the colours in reverse order. A style not listed leaves the brush
		/// null, and that null is returned.
		/// </summary>
		public static Brush CreateGradientBrush(this Graphics graphics, RectangleF rect, GradientStyle gradientStyle, Color firstColor,
			Color secondColor)
		{
			Brush? brush = null;
			switch(gradientStyle)
			{
				case GradientStyle.Horizontal:
					brush = new LinearGradientBrush(rect, firstColor, secondColor, LinearGradientMode.Horizontal);
					break;
				case GradientStyle.Vertical:
					brush = new LinearGradientBrush(rect, firstColor, secondColor, LinearGradientMode.Vertical);
					break;
				case GradientStyle.FromCorner:
				case GradientStyle.FromCenter:
					{
						var maxSize = (float)Math.Sqrt(rect.Width * rect.Width + rect.Height * rect.Height);
						var center = new PointF(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
						var path = new GraphicsPath();
						path.AddEllipse(center.X - maxSize / 2, center.Y - maxSize / 2, maxSize, maxSize);
						var b = new PathGradientBrush(path);
						b.CenterPoint = center;
						// FromCenter puts the first colour at the centre; FromCorner swaps the
						// colours but keeps the same centre.
						b.CenterColor = gradientStyle == GradientStyle.FromCenter ? firstColor : secondColor;
						b.SurroundColors = new[] { gradientStyle == GradientStyle.FromCenter ? secondColor : firstColor };
						brush = b;
					}
					break;
				case GradientStyle.DiagonalDown:
					brush = new LinearGradientBrush(rect, firstColor, secondColor, LinearGradientMode.ForwardDiagonal);
					break;
				case GradientStyle.DiagonalUp:
					brush = new LinearGradientBrush(rect, secondColor, firstColor, LinearGradientMode.BackwardDiagonal);
					break;
			}

			return brush;
		}

		/// <summary>
		/// The caller owns the returned brush. Pattern uses firstColor as the hatch foreground and
		/// secondColor as the background. Solid and any unlisted style give a solid firstColor
		/// brush.
		/// </summary>
		public static Brush CreateBrush(this Graphics graphics, BackgroundStyle backgroundStyle, HatchStyle hatchStyle,
			GradientStyle gradientStyle, RectangleF rect, Color firstColor, Color secondColor)
		{
			switch(backgroundStyle)
			{
				case BackgroundStyle.Gradient:
					return graphics.CreateGradientBrush(rect, gradientStyle, firstColor, secondColor);
				case BackgroundStyle.Pattern:
					return new HatchBrush(hatchStyle, firstColor, secondColor);
				case BackgroundStyle.Solid:
				default:
					return new SolidBrush(firstColor);
			}
		}

		private static void DrawRound(Graphics graphics, Rectangle rect, Pen pen, int tl, int tr, int br, int bl)
		{
			if(tl == 0 && tr == 0 && br == 0 && bl == 0)
			{
				graphics.DrawRectangle(pen, rect);
				return;
			}

			using(var path = CreateRoundPath(rect, (int)pen.Width, tl, tr, br, bl))
				graphics.DrawPath(pen, path);
		}

		/// <summary>
		/// Вычисляем размер внутренней грани, если внешняя. при этом минимальный радиус равен половине ширины линии.
		/// </summary>
		private static int InnerEdge(int outEdge, int lineThink) => outEdge == 0 ? 0 : Math.Max(outEdge - lineThink * 2, lineThink / 2);

		/// <summary>
		/// Corner values are radii: each is doubled into an arc box size and capped at the shorter
		/// side, so in a 100x40 rectangle tl 30 becomes 40. Corners are added clockwise from the
		/// top-right, and GraphicsPath joins the pieces with straight edges. A zero corner adds a
		/// zero-length line at the exact corner point.
		/// </summary>
		private static GraphicsPath CreateRoundPath(Rectangle rect, int width, int tl, int tr, int br, int bl)
		{
			var rectWidth = Math.Min(rect.Width, rect.Height);
			tl = Math.Min(2 * tl, rectWidth);
			tr = Math.Min(2 * tr, rectWidth);
			br = Math.Min(2 * br, rectWidth);
			bl = Math.Min(2 * bl, rectWidth);

			var path = new GraphicsPath();
			path.StartFigure();
			if(tr > 0)
				path.AddArc(rect.Right - tr, rect.Top, tr, tr, 270, 90);
			else
				path.AddLine(rect.Right, rect.Top, rect.Right, rect.Top);
			if(br > 0)
				path.AddArc(rect.Right - br, rect.Bottom - br, br, br, 360, 90);
			else
				path.AddLine(rect.Right, rect.Bottom, rect.Right, rect.Bottom);
			if(bl > 0)
				path.AddArc(rect.Left, rect.Bottom - bl, bl, bl, 90, 90);
			else
				path.AddLine(rect.Left, rect.Bottom, rect.Left, rect.Bottom);
			if(tl > 0)
				path.AddArc(rect.Left, rect.Top, tl, tl, 180, 90);
			else
				path.AddLine(rect.Left, rect.Top, rect.Left, rect.Top);
			path.CloseFigure();
			return path;
		}
	}
}

/*
 * Draws a report Shape (a rectangle, rounded rectangle or ellipse) onto a DrawCanvas by one of
 * three routes that Render picks: an SVG string, a PNG bitmap, or the canvas's own drawing calls.
 * The SVG and PNG routes size a pixel surface from the shape's inch bounds and DeviceInfo DPI,
 * then call RenderToGc. RenderToGc insets the rectangle by half the pen, fills it with a brush
 * from CreateFillBrush and draws the outline through LineDrawingExtensions. GraphicsCache supplies
 * the SVG graphics objects and the bitmaps. Hatch and gradient styles are translated from the
 * report model's enums to the graphics library's enums.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using Rectangle = GrapeCity.ActiveReports.SectionReportModel.Rectangle;
using Brush = GrapeCity.Documents.Drawing.Brush;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ShapeRenderer
	{
		#region Constants and Fields

		/// <summary>
		/// Tolerance passed to the round-rectangle and double-line helpers, both on the canvas and
		/// in LineDrawingExtensions.
		/// </summary>
		private const float Precision = 0.01f;
		/// <summary>
		/// Turns LineWeight, which is in points, into inches, or into pixels when combined with a
		/// resolution.
		/// </summary>
		private const float PointsPerInch = 72f;

		#endregion
		
		#region Methods

		public static void Render(Shape shape, DrawCanvas drawCanvas, PointF offset, float parentWidth, float parentHeight, GraphicsCache svgGraphicsProvider)
		{
			// The shape's local rectangle is moved by offset into the caller's coordinate space
			// before any route is chosen.
			var bounds = new RectangleF(shape.m_location, shape.m_size);
			bounds.Offset(offset);
			// In CrossPlatform mode, pattern fills go to PNG and every other background goes to
			// SVG. Otherwise only Solid fills use native canvas calls, and every other background
			// style, including gradients and patterns, is rasterized to PNG.
			if (shape.CompatibilityMode == Document.CompatibilityModes.CrossPlatform)
				if (shape.BackgroundStyle == BackgroundStyle.Pattern)
					RenderAsPng(shape, drawCanvas, bounds, svgGraphicsProvider);
				else
					RenderAsSvg(shape, drawCanvas, bounds, svgGraphicsProvider);
			else
				if (shape.BackgroundStyle == BackgroundStyle.Solid)
				RenderAsNativeCanvasItems(shape, drawCanvas, bounds);
			else
				RenderAsPng(shape, drawCanvas, bounds, svgGraphicsProvider);
		}

		private static void RenderAsSvg(Shape shape, DrawCanvas drawCanvas, RectangleF bounds, GraphicsCache svgGraphicsProvider)
		{
			// The rectangle starts at the origin and is in pixels. For example, 2 × 1 inches at 96
			// DPI gives 192 × 96.
			var size = new RectangleF(0, 0, bounds.Width * shape.DeviceInfo.DpiX, bounds.Height * shape.DeviceInfo.DpiY);
			var graphics = svgGraphicsProvider.GetSvgGraphics(size.Width, size.Height);
			// Resolution drives the point-to-pixel and inch-to-pixel conversions in RenderToGc.
			// Only DpiX is used, so line widths and corner radii follow the horizontal DPI.
			graphics.Resolution = shape.DeviceInfo.DpiX;
			RenderToGc(shape, graphics, size);

			using var doc = graphics.ToSvgDocument();
			var res = new StringBuilder();
			doc.Save(res);
			// The SVG text is placed at the original inch bounds, not at the pixel size it was
			// drawn at.
			drawCanvas.DrawSvg(bounds.Left, bounds.Top, bounds.Width, bounds.Height, res.ToString());
		}
		
		private static void RenderAsPng(Shape shape, DrawCanvas drawCanvas, RectangleF bounds, GraphicsCache svgGraphicsProvider)
		{
			// The size matches the SVG route but is rounded up to whole pixels. For example, 1.01
			// in at 96 DPI gives 96.96, so the bitmap is 97 pixels wide, and RenderToGc draws over
			// the whole bitmap.
			var size = new RectangleF(0, 0, (int)Math.Ceiling(bounds.Width * shape.DeviceInfo.DpiX), 
				(int)Math.Ceiling(bounds.Height * shape.DeviceInfo.DpiY));
			var bmp = svgGraphicsProvider.GetGcBitmap((int)size.Width, (int)size.Height);
			// The bitmap is cleared to transparent, so areas outside the shape, such as the
			// corners around an ellipse, stay see-through in the PNG. The graphics object is
			// disposed before the bitmap is encoded.
			using (var g = bmp.CreateGraphics(Color.Transparent))
			{
				g.InterpolationMode = InterpolationMode.Cubic;
				RenderToGc(shape, g, size);
			}

			using (var stream = new MemoryStream())
			{
				bmp.SaveAsPng(stream);
				// Rewinds the stream so Image.FromStream reads the PNG from the start, not from
				// the end where SaveAsPng left the position.
				stream.Position = 0;
				drawCanvas.DrawImage(Image.FromStream(stream), bounds);
			}
		}
		/// <summary>
		/// Copies the shape's colors and pen settings onto the canvas, then makes one canvas call
		/// for the shape's style. The fill is only BackColor, which matches the Solid backgrounds
		/// that Render sends here.
		/// </summary>
		private static void RenderAsNativeCanvasItems(Shape shape, DrawCanvas drawCanvas, RectangleF bounds)
		{
			drawCanvas.BackColor = shape.BackColor;
			drawCanvas.ForeColor = shape.LineColor;
			// LineStyle is cast to PenStyles through byte, so the two enums must share numeric
			// values.
			drawCanvas.PenStyle = (PenStyles)(byte)shape.LineStyle;
			// Converting to short drops any fractional part of LineWeight.
			drawCanvas.PenWidth = (short)shape.LineWeight;
			switch (shape.Style)
			{
				case ShapeType.Rectangle:
					if (shape.LineStyle == LineStyle.Double)
					{
						// Double lines on a plain rectangle use the rounded helper with all four
						// radii at zero, which gives square corners.
						drawCanvas.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height,
							0f, 0f, 0f, 0f, Precision);
					}
					else
					{
						// Shrinks the rectangle so the stroke stays inside the bounds. For a
						// 2-point line, 2 / 72 / 2 ≈ 0.0139 in, and Inflate with half of that
						// moves each side in by about 0.0069 in.
						float subtrahend = shape.LineWeight / PointsPerInch / 2;
						bounds.Inflate(-subtrahend / 2, -subtrahend / 2);
						drawCanvas.DrawRect(bounds);
					}
					break;
				case ShapeType.RoundRect:
					if (shape.LineStyle == LineStyle.Double)
					{
						// Both the double-line and single-line calls receive twice each corner
						// radius.
						drawCanvas.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2,
							shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
					}
					else
						drawCanvas.DrawRoundRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2,
							shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
					break;
				case ShapeType.Ellipse:
					if (shape.LineStyle == LineStyle.Double)
						drawCanvas.DrawEllipseDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					else
						drawCanvas.DrawEllipse(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					break;
			}
		}
		private static void RenderToGc(Shape shape, GcGraphics graphics, RectangleF rect)
		{
			// The pen width is half of LineWeight converted at the graphics resolution. For
			// example, LineWeight 4 at 96 DPI gives 2 / 72 × 96 ≈ 2.67 px. The rectangle is then
			// shrunk by about 1.33 px on each side, so the outline stays inside the surface.
			float penWidth = ConvertPointsToPixelsWithoutRounding(shape.LineWeight / 2f, graphics.Resolution);
			float halfWidth = -Convert.ToSingle(penWidth / 2);
			rect.Inflate(halfWidth, halfWidth);
			var brush = CreateFillBrush(shape);
			switch (shape.Style)
			{
				case ShapeType.Rectangle:
					// The fill is drawn first, so the outline drawn afterwards lies over the
					// fill's edge.
					graphics.FillRectangle(rect, brush);
					// A Transparent line style skips the outline. Any other LineStyle goes through
					// DrawRoundRectDoubleLine, here with default (empty) corner radii.
					if (shape.LineStyle != LineStyle.Transparent)
						LineDrawingExtensions.DrawRoundRectDoubleLine(graphics, rect, shape.LineColor, penWidth, shape.LineStyle, new CornerRadii(), Precision);
					break;
				case ShapeType.RoundRect:
					// Radii are converted from inches to whole pixels by truncation, and a null
					// radius counts as 0.
					var cornerRadius = new CornerRadii()
					{
						TopLeft =  InchesToPixels(shape.RectRadiusTL, graphics.Resolution), 
						TopRight = InchesToPixels(shape.RectRadiusTR, graphics.Resolution), 
						BottomRight = InchesToPixels(shape.RectRadiusBR, graphics.Resolution),
						BottomLeft = InchesToPixels(shape.RectRadiusBL, graphics.Resolution)
					};
					// The path built from rect and the radii is used only for the fill. The
					// outline is drawn separately from the same rect and radii, and the path is
					// disposed after both steps.
					using (var path = LineDrawingExtensions.CreateRoundPath(graphics, rect, cornerRadius, Precision))
					{
						graphics.FillPath(path, brush);
						if (shape.LineStyle != LineStyle.Transparent)
							LineDrawingExtensions.DrawRoundRectDoubleLine(graphics, rect, shape.LineColor, penWidth, shape.LineStyle, cornerRadius, Precision);
					}
					break;
				case ShapeType.Ellipse:
					graphics.FillEllipse(rect, brush);
					// As with the other shapes, a Transparent line style leaves only the fill.
					if (shape.LineStyle != LineStyle.Transparent)
						LineDrawingExtensions.DrawEllipseDoubleLine(graphics, rect, shape.LineColor, penWidth, shape.LineStyle);
					break;
			}
		}

		/// <summary>
		/// Gradient fills are delegated to CreateGradientBrush. Pattern fills build a hatch with
		/// BackColor as its foreground and BackColor2 as its background. Solid and any other style
		/// use a plain BackColor brush.
		/// </summary>
		private static Brush CreateFillBrush(Shape shape)
		{
			return shape.BackgroundStyle switch
			{
				BackgroundStyle.Gradient => CreateGradientBrush(shape),
				BackgroundStyle.Pattern => new HatchBrush(GetHatchStyle(shape.BackgroundPattern))
				{
					BackColor = shape.BackColor2,
					ForeColor = shape.BackColor
				},
				_ => new SolidBrush(shape.BackColor)
			};
		}

		/// <summary>
		/// Horizontal relies on the brush's default start and end points, while the other linear
		/// styles set theirs explicitly. FromCenter and FromCorner use the same centered circles
		/// and differ only in swapped colors, so FromCorner begins with BackColor2. Unlisted styles
		/// fall back to a solid BackColor brush.
		/// </summary>
		private static Brush CreateGradientBrush(Shape shape)
		{
			return shape.GradientStyle switch
			{
				GradientStyle.Horizontal => new LinearGradientBrush(shape.BackColor, shape.BackColor2),
				GradientStyle.Vertical => new LinearGradientBrush(shape.BackColor, shape.BackColor2)
				{
					StartPoint = new PointF(0.5f, 0),
					EndPoint = new PointF(0.5f, 1)
				},
				GradientStyle.DiagonalUp => new LinearGradientBrush(shape.BackColor, shape.BackColor2)
				{
					StartPoint = new PointF(0, 1),
					EndPoint = new PointF(1, 0)
				},
				GradientStyle.DiagonalDown => new LinearGradientBrush(shape.BackColor, shape.BackColor2)
				{
					StartPoint = new PointF(0, 0),
					EndPoint = new PointF(1, 1)
				},
				GradientStyle.FromCenter => new RadialGradientBrush(shape.BackColor, shape.BackColor2)
				{
					CenterOfStartCircle = new PointF(0.5f, 0.5f),
					CenterOfEndCircle = new PointF(0.5f, 0.5f)
				},
				GradientStyle.FromCorner => new RadialGradientBrush(shape.BackColor2, shape.BackColor)
				{
					CenterOfStartCircle = new PointF(0.5f, 0.5f),
					CenterOfEndCircle = new PointF(0.5f, 0.5f)
				},
				_ => new SolidBrush(shape.BackColor),
			};
		}

		/// <summary>
		/// Values map by matching names, except OutlinedDiamond, which becomes DiagonalCross.
		/// Unlisted values fall back to DarkUpwardDiagonal.
		/// </summary>
		private static Documents.Drawing.HatchStyle GetHatchStyle(GrapeCity.ActiveReports.SectionReportModel.HatchStyle hatch) =>
			hatch switch
			{
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Horizontal => Documents.Drawing.HatchStyle
					.Horizontal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Vertical => Documents.Drawing.HatchStyle.Vertical,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ForwardDiagonal => Documents.Drawing.HatchStyle
					.ForwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.BackwardDiagonal => Documents.Drawing.HatchStyle
					.BackwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Cross => Documents.Drawing.HatchStyle.Cross,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalCross => Documents.Drawing.HatchStyle
					.DiagonalCross,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent05 => Documents.Drawing.HatchStyle
					.Percent05,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent10 => Documents.Drawing.HatchStyle
					.Percent10,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent20 => Documents.Drawing.HatchStyle
					.Percent20,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent25 => Documents.Drawing.HatchStyle
					.Percent25,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent30 => Documents.Drawing.HatchStyle
					.Percent30,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent40 => Documents.Drawing.HatchStyle
					.Percent40,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent50 => Documents.Drawing.HatchStyle
					.Percent50,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent60 => Documents.Drawing.HatchStyle
					.Percent60,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent70 => Documents.Drawing.HatchStyle
					.Percent70,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent75 => Documents.Drawing.HatchStyle
					.Percent75,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent80 => Documents.Drawing.HatchStyle
					.Percent80,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent90 => Documents.Drawing.HatchStyle
					.Percent90,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightDownwardDiagonal => Documents.Drawing
					.HatchStyle.LightDownwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightUpwardDiagonal => Documents.Drawing
					.HatchStyle.LightUpwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkDownwardDiagonal => Documents.Drawing
					.HatchStyle.DarkDownwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkUpwardDiagonal =>
					Documents.Drawing.HatchStyle.DarkUpwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideDownwardDiagonal => Documents.Drawing
					.HatchStyle.WideDownwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideUpwardDiagonal => Documents.Drawing.HatchStyle
					.WideUpwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightVertical => Documents.Drawing.HatchStyle
					.LightVertical,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightHorizontal => Documents.Drawing.HatchStyle
					.LightHorizontal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowVertical =>
					Documents.Drawing.HatchStyle.NarrowVertical,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowHorizontal => Documents.Drawing.HatchStyle
					.NarrowHorizontal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkVertical =>
					Documents.Drawing.HatchStyle.DarkVertical,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkHorizontal => Documents.Drawing.HatchStyle
					.DarkHorizontal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedDownwardDiagonal => Documents.Drawing
					.HatchStyle.DashedDownwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedUpwardDiagonal => Documents.Drawing
					.HatchStyle.DashedUpwardDiagonal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedHorizontal => Documents.Drawing.HatchStyle
					.DashedHorizontal,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedVertical =>
					Documents.Drawing.HatchStyle.DashedVertical,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallConfetti =>
					Documents.Drawing.HatchStyle.SmallConfetti,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeConfetti => Documents.Drawing.HatchStyle
					.LargeConfetti,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ZigZag => Documents.Drawing.HatchStyle.ZigZag,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Wave => Documents.Drawing.HatchStyle.Wave,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalBrick => Documents.Drawing.HatchStyle
					.DiagonalBrick,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.HorizontalBrick => Documents.Drawing.HatchStyle
					.HorizontalBrick,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Weave => Documents.Drawing.HatchStyle.Weave,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Plaid => Documents.Drawing.HatchStyle.Plaid,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Divot => Documents.Drawing.HatchStyle.Divot,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedGrid =>
					Documents.Drawing.HatchStyle.DottedGrid,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedDiamond =>
					Documents.Drawing.HatchStyle.DottedDiamond,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Shingle => Documents.Drawing.HatchStyle.Shingle,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Trellis => Documents.Drawing.HatchStyle.Trellis,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Sphere => Documents.Drawing.HatchStyle.Sphere,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallGrid => Documents.Drawing.HatchStyle
					.SmallGrid,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallCheckerBoard => Documents.Drawing.HatchStyle
					.SmallCheckerBoard,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeCheckerBoard => Documents.Drawing.HatchStyle
					.LargeCheckerBoard,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.OutlinedDiamond => Documents.Drawing.HatchStyle
					.DiagonalCross,
				GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SolidDiamond => Documents.Drawing.HatchStyle
					.SolidDiamond,
				_ => Documents.Drawing.HatchStyle.DarkUpwardDiagonal
			};

		/// <summary>
		/// Multiplies inches by the resolution and truncates toward zero, with null treated as 0.
		/// For example, 0.25 in at 96 DPI gives 24, and 0.3 in gives 28.8, which truncates to 28.
		/// </summary>
		private static int InchesToPixels(float? a, float b)
		{
			return (int)(a.GetValueOrDefault() * b);
		}

		/// <summary>
		/// Divides points by 72 and multiplies by the resolution, keeping the fraction. For
		/// example, 9 pt at 96 DPI gives 12 px.
		/// </summary>
		private static float ConvertPointsToPixelsWithoutRounding(float value, float resolution)
		{
			return value / PointsPerInch * resolution;
		}
		#endregion
	}
}

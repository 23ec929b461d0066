/*
 * Draws a report shape (rectangle, rounded rectangle or ellipse) onto a page canvas in one of
 * three ways. Render picks the way. In cross-platform mode it renders through GcGraphics to SVG
 * markup, or to a PNG bitmap when the background is a hatch pattern. Otherwise a solid background
 * uses native canvas primitives and any other background uses the PNG path. The SVG and PNG paths
 * share RenderToGc, which insets the rectangle, fills it with a brush from CreateFillBrush and
 * then strokes the outline. Drawing surfaces come from the caller's GraphicsCache, and bounds are
 * multiplied by the device DPI to get pixel sizes.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using Color = System.Drawing.Color;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;

namespace GrapeCity.ActiveReports.Internal
{
	internal static class ShapeRenderer
	{
		/// <summary>
		/// Tolerance passed as the last argument to every rounded-rectangle, double-line and
		/// round-path call in this class.
		/// </summary>
		private const float Precision = 0.01f;
		/// <summary>
		/// Divisor in ConvertPointsToPixelsWithoutRounding that turns point measures such as
		/// LineWeight into inches before scaling by DPI.
		/// </summary>
		private const float PointsPerInch = 72f;
		
		/// <summary>
		/// Entry point; it picks the output form from the compatibility mode and the background
		/// style.
		/// </summary>
		public static void Render(Shape shape, DrawCanvas page, PointF pageOffset, float startPos, float endPos, GraphicsCache gcGraphicsCache)
		{
			// The shape's stored location is shifted by pageOffset, so every later drawing call
			// gets page-absolute coordinates.
			var bounds = new RectangleF(shape.m_location, shape.m_size);
			bounds.Offset(pageOffset);

			// Cross-platform mode returns here, so it never reaches the native canvas primitives,
			// even for solid backgrounds.
			if (shape.CompatibilityMode == GrapeCity.ActiveReports.Document.CompatibilityModes.CrossPlatform)
			{
				// Hatch patterns are rasterized to PNG, while solid and gradient fills stay vector
				// SVG.
				if (shape.BackgroundStyle == BackgroundStyle.Pattern)
					RenderAsPng(shape, page, bounds, gcGraphicsCache);
				else
					RenderAsSvg(shape, page, bounds, gcGraphicsCache);
				return;
			}

			// The native path only sets a single BackColor, so gradients and patterns must go
			// through the PNG rasterizer instead.
			if (shape.BackgroundStyle == BackgroundStyle.Solid)
				RenderAsNativeCanvasItems(shape, page, bounds);
			else
				RenderAsPng(shape, page, bounds, gcGraphicsCache);
		}

		private static void RenderAsSvg(Shape shape, DrawCanvas page, RectangleF bounds, GraphicsCache gcGraphicsCache)
		{
			// Pixel size is bounds times DPI and is not rounded. For example, 2 x 1 inches at 96
			// DPI gives a 192 x 96 surface.
			var renderingRect = new RectangleF(0f, 0f, bounds.Width * shape.DeviceInfo.DpiX, bounds.Height * shape.DeviceInfo.DpiY);

			GcSvgGraphics g = gcGraphicsCache.GetSvgGraphics(renderingRect.Width, renderingRect.Height);

			// RenderToGc converts line weight and corner radii using g.Resolution, so only DpiX
			// drives those conversions; DpiY affects only the surface height.
			g.Resolution = shape.DeviceInfo.DpiX;

			RenderToGc(shape, g, renderingRect);

			// The finished drawing is serialized to SVG text and placed at the inch-based bounds,
			// so the viewer scales the pixel-sized markup back to the shape's area.
			using (GcSvgDocument svgDocument = g.ToSvgDocument())
			{
				StringBuilder builder = new StringBuilder();
				svgDocument.Save(builder, (XmlWriterSettings)null);
				page.DrawSvg(bounds.Left, bounds.Top, bounds.Width, bounds.Height, builder.ToString());
			}
		}

		private static void RenderAsPng(Shape shape, DrawCanvas page, RectangleF bounds, GraphicsCache gcGraphicsCache)
		{
			// Each dimension is rounded up to whole pixels because a bitmap needs integer sizes.
			// For example, 0.3 inch at 96 DPI is 28.8 and becomes 29, so nothing is cropped.
			var renderingRect = new RectangleF(0f, 0f, (float)(int)Math.Ceiling(bounds.Width * shape.DeviceInfo.DpiX), (int)Math.Ceiling(bounds.Height * shape.DeviceInfo.DpiY));

			GcBitmap bitmap = gcGraphicsCache.GetGcBitmap((int)renderingRect.Width, (int)renderingRect.Height);

			// The bitmap is cleared to transparent, so areas the shape does not cover, such as the
			// corners around an ellipse, stay see-through on the page.
			using (GcBitmapGraphics g = bitmap.CreateGraphics(Color.Transparent))
			{
				g.InterpolationMode = InterpolationMode.Cubic;
				// Setting Resolution to the device DPI makes RenderToGc's point-to-pixel and
				// inch-to-pixel conversions match the bitmap's pixel grid.
				g.Resolution = shape.DeviceInfo.DpiX;
				RenderToGc(shape, g, renderingRect);
			}

			using (MemoryStream stream = new MemoryStream())
			{
				// Encoding happens after the graphics block has closed, so all drawing is finished
				// before the PNG is written.
				bitmap.SaveAsPng(stream);
				// The stream is rewound after writing; otherwise Image.FromStream would start
				// reading at the end and find no data.
				stream.Position = 0;
				// The bitmap is stretched into the inch-based bounds. The three string arguments
				// are passed empty.
				page.DrawImage(Image.FromStream(stream), bounds, "", "", "");
			}
		}

		/// <summary>
		/// Sets the page's current colors and pen, then issues one primitive, so these property
		/// assignments must come before the draw call that reads them.
		/// </summary>
		private static void RenderAsNativeCanvasItems(Shape shape, DrawCanvas page, RectangleF bounds)
		{
			page.BackColor = shape.BackColor;
			page.ForeColor = shape.LineColor;
			// Converts through int and byte, which relies on the numeric values of LineStyle
			// lining up with PenStyles.
			page.PenStyle = (PenStyles)(byte)(int)shape.LineStyle;
			// Truncates to a whole number, so a line weight of 1.5 becomes a pen width of 1.
			page.PenWidth = (short)shape.LineWeight;
			switch (shape.Style)
			{
				case ShapeType.Rectangle:
					// A double-line rectangle is drawn as a rounded rectangle with all four radii
					// zero.
					if (shape.LineStyle == LineStyle.Double)
						page.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height,0,0,0,0,Precision);
					else
					{
						// Divides LineWeight by 144, which is half the weight converted from
						// points to inches. For a 2-point line, w is about 0.0139 inch, and
						// Inflate moves each edge in by about 0.0069 inch.
						float w = shape.LineWeight / 144;
						bounds.Inflate(-w / 2, -w / 2);
						page.DrawRect(bounds);
					}
					break;
				// Both branches pass each stored corner radius multiplied by two. RenderToGc uses
				// the same radii without doubling.
				case ShapeType.RoundRect:
					if (shape.LineStyle == LineStyle.Double)
						page.DrawRoundRectDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2, shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
					else
						page.DrawRoundRect(bounds.Left, bounds.Top, bounds.Width, bounds.Height, shape.RectRadiusTL * 2, shape.RectRadiusTR * 2, shape.RectRadiusBL * 2, shape.RectRadiusBR * 2, Precision);
					break;
				// Any Style other than these three cases draws nothing, because the switch has no
				// default.
				case ShapeType.Ellipse:
					if (shape.LineStyle == LineStyle.Double)
						page.DrawEllipseDoubleLine(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					else 
						page.DrawEllipse(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
					break;
			}
		}

		private static void RenderToGc(Shape shape, GcGraphics g, RectangleF rect)
		{
			// Half of LineWeight is converted to pixels and used as the stroke width. For example,
			// 4 points at 96 DPI gives 2 / 72 * 96, about 2.67 pixels.
			float lineWeight = ConvertPointsToPixelsWithoutRounding(shape.LineWeight / 2, g.Resolution);
			// The rectangle is shrunk by half the stroke width on every side. In the example above
			// each edge moves in by about 1.33 pixels, which keeps the stroke inside the surface.
			float inflateCoef = -Convert.ToSingle(lineWeight / 2);
			rect.Inflate(inflateCoef, inflateCoef);
			Brush fillBrush = CreateFillBrush(shape);
			switch (shape.Style)
			{
				case ShapeType.Rectangle:
				{
					// The fill is drawn first so the outline lies on top of it. A Transparent line
					// style skips only the outline; the fill is still drawn.
					g.FillRectangle(rect, fillBrush);
					if (shape.LineStyle != LineStyle.Transparent)
						g.DrawRoundRectDoubleLine(rect, shape.LineColor, lineWeight, shape.LineStyle, new CornerRadii(),Precision);
				}
					break;
				case ShapeType.RoundRect:
				{
					// The corner radii are converted from inches to whole pixels. A missing radius
					// counts as zero, and InchesToPixels truncates rather than rounds.
					var radius = new CornerRadii
					{
						TopLeft = InchesToPixels(shape.RectRadiusTL, g.Resolution),
						TopRight = InchesToPixels(shape.RectRadiusTR, g.Resolution),
						BottomRight = InchesToPixels(shape.RectRadiusBR, g.Resolution),
						BottomLeft = InchesToPixels(shape.RectRadiusBL, g.Resolution),
					};
					// The path is used only for the fill and is disposed after use. The outline is
					// drawn again from rect and radius instead of from the path.
					using (var p = g.CreateRoundPath(rect, radius,Precision))
					{
						g.FillPath(p, fillBrush);
						if (shape.LineStyle != LineStyle.Transparent)
							g.DrawRoundRectDoubleLine(rect, shape.LineColor, lineWeight, shape.LineStyle, radius,Precision);
					}
				}
					break;
				// Any Style other than these three cases leaves the surface blank.
				case ShapeType.Ellipse:
				{
					g.FillEllipse(rect, fillBrush);
					if (shape.LineStyle != LineStyle.Transparent)
						g.DrawEllipseDoubleLine(rect, shape.LineColor, lineWeight, shape.LineStyle);
				}
					break;
			}
		}

		/// <summary>
		/// Builds the fill brush from BackgroundStyle. Gradients go from BackColor to BackColor2,
		/// patterns become hatch brushes, and every other style gives a solid BackColor brush.
		/// </summary>
		private static Brush CreateFillBrush(Shape shape)
		{
			Brush brush;
			switch (shape.BackgroundStyle)
			{
				case BackgroundStyle.Gradient:
					switch (shape.GradientStyle)
					{
						case GradientStyle.Horizontal:
							// Horizontal sets no start or end point and keeps the brush defaults;
							// the other linear cases give points in a 0 to 1 range across the
							// filled area.
							brush = new LinearGradientBrush(shape.BackColor, shape.BackColor2);
							break;
						case GradientStyle.Vertical:
							brush = new LinearGradientBrush(shape.BackColor, shape.BackColor2)
							{
								StartPoint = new PointF(0.5f, 0),
								EndPoint = new PointF(0.5f, 1)
							};
							break;
						case GradientStyle.DiagonalUp:
							// DiagonalUp runs from bottom-left (0, 1) to top-right (1, 0);
							// DiagonalDown runs from top-left to bottom-right.
							brush = new LinearGradientBrush(shape.BackColor, shape.BackColor2)
							{
								StartPoint = new PointF(0, 1),
								EndPoint = new PointF(1, 0)
							};
							break;
						case GradientStyle.DiagonalDown:
							brush = new LinearGradientBrush(shape.BackColor, shape.BackColor2)
							{
								StartPoint = new PointF(0, 0),
								EndPoint = new PointF(1, 1)
							};
							break;
						case GradientStyle.FromCenter:
							// Both circles share the center point, so the color spreads outward
							// from the middle, with BackColor at the center.
							brush = new RadialGradientBrush(shape.BackColor, shape.BackColor2)
							{
								CenterOfStartCircle = new PointF(0.5f, 0.5f),
								CenterOfEndCircle = new PointF(0.5f, 0.5f),
							};
							break;
						case GradientStyle.FromCorner:
							// Same geometry as FromCenter but with the colors swapped, so
							// BackColor2 is at the center and BackColor is toward the edges.
							brush = new RadialGradientBrush(shape.BackColor2, shape.BackColor)
							{
								CenterOfStartCircle = new PointF(0.5f, 0.5f),
								CenterOfEndCircle = new PointF(0.5f, 0.5f),
							};
							break;
						default:
							// A gradient style not listed above falls back to a solid BackColor
							// fill.
							brush = new SolidBrush(shape.BackColor);
							break;
					}
					break;
				case BackgroundStyle.Pattern:
					// The pattern lines use BackColor and the gaps between them use BackColor2,
					// which is the reverse of the property order.
					brush = new GrapeCity.Documents.Drawing.HatchBrush(GetHatchStyle(shape.BackgroundPattern))
					{
						BackColor = shape.BackColor2,
						ForeColor = shape.BackColor,
					};
					break;
				default:
					// Solid and any unlisted background style give a plain BackColor fill.
					brush = new SolidBrush(shape.BackColor);
					break;
			}

			return brush;
		}

		/// <summary>
		/// Converts a section report hatch style to the GC hatch style.
		/// </summary>
		/// <param name="style">Instance of the <see cref="GrapeCity.ActiveReports.SectionReportModel.HatchStyle"/> enumeration.</param>
		/// <returns>Instance of GC <see cref="GrapeCity.Documents.Drawing.HatchStyle"/> enumeration.</returns>
		private static GrapeCity.Documents.Drawing.HatchStyle GetHatchStyle(GrapeCity.ActiveReports.SectionReportModel.HatchStyle style)
		{
			GrapeCity.Documents.Drawing.HatchStyle hatchStyle;
			switch (style)
			{
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Horizontal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Horizontal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Vertical:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Vertical;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ForwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.ForwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.BackwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.BackwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Cross:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Cross;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalCross:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DiagonalCross;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent05:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent05;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent10:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent10;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent20:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent20;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent25:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent25;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent30:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent30;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent40:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent40;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent50:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent50;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent60:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent60;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent70:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent70;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent75:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent75;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent80:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent80;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Percent90:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Percent90;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightDownwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LightDownwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightUpwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LightUpwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkDownwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DarkDownwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkUpwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DarkUpwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideDownwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.WideDownwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.WideUpwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.WideUpwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightVertical:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LightVertical;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LightHorizontal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LightHorizontal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowVertical:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.NarrowVertical;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.NarrowHorizontal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.NarrowHorizontal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkVertical:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DarkVertical;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DarkHorizontal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DarkHorizontal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedDownwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DashedDownwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedUpwardDiagonal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DashedUpwardDiagonal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedHorizontal:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DashedHorizontal;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DashedVertical:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DashedVertical;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallConfetti:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.SmallConfetti;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeConfetti:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LargeConfetti;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.ZigZag:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.ZigZag;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Wave:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Wave;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DiagonalBrick:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DiagonalBrick;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.HorizontalBrick:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.HorizontalBrick;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Weave:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Weave;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Plaid:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Plaid;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Divot:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Divot;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedGrid:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DottedGrid;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.DottedDiamond:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DottedDiamond;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Shingle:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Shingle;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Trellis:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Trellis;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.Sphere:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.Sphere;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallGrid:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.SmallGrid;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SmallCheckerBoard:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.SmallCheckerBoard;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.LargeCheckerBoard:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.LargeCheckerBoard;
					break;
				// OutlinedDiamond is the one case that does not map to the value with the same
				// name; it becomes DiagonalCross.
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.OutlinedDiamond:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DiagonalCross;
					break;
				case GrapeCity.ActiveReports.SectionReportModel.HatchStyle.SolidDiamond:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.SolidDiamond;
					break;
				// Any value not listed above falls back to DarkUpwardDiagonal instead of throwing.
				default:
					hatchStyle = GrapeCity.Documents.Drawing.HatchStyle.DarkUpwardDiagonal;
					break;
			}

			return hatchStyle;
		}

		/// <summary>
		/// A null value counts as zero, and the product is truncated toward zero. For example, 0.13
		/// inch at 96 DPI is 12.48, which becomes 12 pixels.
		/// </summary>
		private static int InchesToPixels(float? inchs, float dpi)
		{
			return (int)(inchs.GetValueOrDefault() * dpi);
		}

		/// <summary>
		/// Keeps the fractional result, so 1 point at 96 DPI stays 1.333 pixels. This matters for
		/// thin lines, where rounding would change the stroke noticeably.
		/// </summary>
		private static float ConvertPointsToPixelsWithoutRounding(float points, float dpi)
		{
			return points / PointsPerInch * dpi;
		}
	}
}

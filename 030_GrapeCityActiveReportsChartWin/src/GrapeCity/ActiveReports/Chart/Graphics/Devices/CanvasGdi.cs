using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using GrapeCity.ActiveReports.Chart.Graphics.Devices;
using GraphicsPath = GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath;
using Region = GrapeCity.ActiveReports.Chart.Drawing.Region;
using Image = System.Drawing.Image;

namespace GrapeCity.ActiveReports.Chart.Graphics.Devices
{
	/// <summary>
	/// The drawing canvas
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class CanvasGdi : Canvas
	{
		private readonly System.Drawing.Graphics _g;
		
		private AntiAliasMode _aaMode;
		private Stack<AntiAliasMode> _antiAliasModesStack = new Stack<AntiAliasMode>();

		private Region _drawingRegion;

		/// <summary>
		/// Initializes a new instance of the <see cref="CanvasGdi"/> class.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CanvasGdi(System.Drawing.Graphics g)
		{
			_g = g;
			AAMode = AntiAliasMode.Performance;
		}
		
		/// <summary>
		/// Sets the clip rectangle.
		/// </summary>
		/// <param name="rect">The clip rectangle to set.</param>
		public override void SetClip(RectangleF rect)
		{
			_g.SetClip(rect, System.Drawing.Drawing2D.CombineMode.Replace);
		}

		/// <summary>
		/// Resets the clip rectangle to infinity.
		/// </summary>
		public override void ResetClip()
		{
			_g.ResetClip();
		}

		/// <summary>
		/// Draw a polyline
		/// </summary>
		/// <param name="polyline"></param>
		/// <param name="color"></param>
		/// <param name="width"></param>
		/// <param name="style"></param> 
		/// <param name="isClosed"></param>
		/// <param name="isCentered"></param>
		/// <param name="lineJoin"></param>
		public override void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, Core.Objects.LineJoin lineJoin)
		{
			// A null pen means nothing visible would be drawn, so the call returns without
			// touching the drawing region.
			using (var pen = PreparePen(color, width, style, isCentered, GetLineJoin(lineJoin)))
			{
				if (pen == null) return;

				if (isClosed)
				{
					// The pen is disposed here and again by the outer using; Dispose tolerates
					// repeated calls.
					using (pen)
					{
						_g.DrawPolygon(pen, polyline);
					}
					if (_drawingRegion != null)
					{
						using (GraphicsPath gp = new GraphicsPath())
						{
							gp.AddPolygon(polyline);
							// Closed outlines add the full polygon area to the tracked region, not
							// just the stroke.
							_drawingRegion.Union(gp);
						}
					}
				}
				else
				{
					// Fewer than two distinct points make no visible line, so nothing is drawn or
					// tracked.
					if (polyline.Distinct().ToArray().Length < 2)
					{
						return;
					}

					using (pen)
					{
						// Long point lists are drawn through a path instead of DrawLines.
						if (polyline.Length <= 8125)
						{
							// DrawLines issue with polyline.Length > 8192, fallback to DrawPath
							_g.DrawLines(pen, polyline);
						}
						else
						{
							using (var gp = new System.Drawing.Drawing2D.GraphicsPath())
							{
								gp.AddLines(polyline);
								_g.DrawPath(pen, gp);
							}
						}

						if (_drawingRegion != null)
						{
							using (var gp = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
							{
								gp.AddLines(polyline);
								// The open line is widened before union so the tracked region has
								// area around the stroke.
								gp.Widen(2);
								_drawingRegion.Union(gp);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Draw a line
		/// </summary>
		/// <param name="p1"></param>
		/// <param name="p2"></param>
		/// <param name="color"></param>
		public override void DrawLine(PointF p1, PointF p2, Color color)
		{
			using (Pen pen = new Pen(color))
			{
				_g.DrawLine(pen, p1, p2);
			}
		}

		private static LineJoin GetLineJoin(Core.Objects.LineJoin lineJoin)
		{
			switch (lineJoin)
			{
				case Core.Objects.LineJoin.Bevel:
					return LineJoin.Bevel;
				case Core.Objects.LineJoin.Miter:
					return LineJoin.Miter;
				case Core.Objects.LineJoin.Round:
					return LineJoin.Round;
				case Core.Objects.LineJoin.MiterClipped:
					return LineJoin.MiterClipped;
				default:
					// Unknown join values fall back to Round, the same join DrawPath uses.
					return LineJoin.Round;
			}
		}

		/// <summary>
		/// Draw a path
		/// </summary>
		/// <param name="path"></param>
		/// <param name="color"></param>
		/// <param name="width"></param>
		/// <param name="style"></param>
		public override void DrawPath(GraphicsPath path, Color color, int width, LineStyle style)
		{
			using (var pen = PreparePen(color, width, style, true, LineJoin.Round))
			{
				if (pen == null)
					return;

				using (pen)
				using (var gpgpGdi = path.ToGdi())
				{
					_g.DrawPath(pen, gpgpGdi);
				}

				_drawingRegion?.Union(path);
			}
		}

		/// <summary>
		/// Converts to a dash array.
		/// </summary>
		/// <param name="style">The line style.</param>
		/// <returns>A dash array.</returns>
		private static float[] GetDashArray(LineStyle style)
		{
			// Dash lengths are multiples of the pen width; e.g. Dash at width 2 gives 10-unit
			// dashes and 2-unit gaps.
			switch (style)
			{
				case LineStyle.Dash:
					return new float[] { 5, 1 };
				case LineStyle.DashDot:
					return new float[] { 5, 1, 1, 1 };
				case LineStyle.DashDotDot:
					return new float[] { 5, 1, 1, 1, 1, 1 };
				case LineStyle.Dot:
					return new float[] { 1, 1 };
				case LineStyle.None:
				case LineStyle.Solid:
					return null;
				default:
					// Throws for any style not listed, so new LineStyle members must be added
					// here.
					throw new Exception("invalid line style");
			}
		}

		/// <summary>
		/// Fill a Drawing2D.Path
		/// </summary>
		/// <param name="path"></param>
		/// <param name="surroundPath"></param>
		/// <param name="centerPoint"></param>
		/// <param name="centerColor"></param>
		/// <param name="colors"></param>
		/// <param name="brushTransform"></param>
		public override void FillPath(GraphicsPath path, GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, Matrix3x2 brushTransform)
		{
			// Gradient failures are swallowed so one unsupported fill does not stop the chart; the
			// path is still added to the region.
			try
			{
				using (var surroundPathGdi = surroundPath.ToGdi())
				using (var brush = new PathGradientBrush(surroundPathGdi))
				{
					if (centerPoint != null) brush.CenterPoint = (PointF)centerPoint;
					brush.CenterColor = centerColor;
					brush.SurroundColors = colors;
					brush.WrapMode = WrapMode.TileFlipXY;
					// A singular transform (determinant zero) is skipped because the brush cannot
					// use it.
					if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
					{
						brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);
					}
					using (var pathGdi = path.ToGdi())
					{
						_g.FillPath(brush, pathGdi);
					}
				}
			}
			catch (Exception)
			{
				// some feature is not supported?: https://github.com/dotnet/runtime/issues/25301 https://github.com/dotnet/runtime/issues/25245 https://github.com/mono/mono/issues/17092
			}
			_drawingRegion?.Union(path);
		}

		/// <summary>
		/// Fill a Drawing2D.Path
		/// </summary>
		/// <param name="path"></param>
		/// <param name="bounds"></param>
		/// <param name="colors"></param>
		/// <param name="positions"></param>
		/// <param name="angle"></param>
		/// <param name="brushTransform"></param>
		public override void FillPath(GraphicsPath path, RectangleF bounds, Color[] colors, float[] positions, float angle, Matrix3x2 brushTransform)
		{
			try
			{
				// Reads the first and last colors before the null check below, so colors must be
				// non-null and non-empty.
				using (var brush = new LinearGradientBrush(bounds, colors[0], colors[colors.Length - 1], angle))
				{
					if (colors != null && positions != null)
						brush.InterpolationColors = new ColorBlend { Colors = colors, Positions = positions };

					brush.WrapMode = WrapMode.TileFlipXY;
					if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
					{
						brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);
					}
					using (var pathGdi = path.ToGdi())
					{
						_g.FillPath(brush, pathGdi);
					}
				}
			}
			catch (Exception)
			{
				// some feature is not supported?: https://github.com/dotnet/runtime/issues/25301 https://github.com/dotnet/runtime/issues/25245 https://github.com/mono/mono/issues/17092
			}
			_drawingRegion?.Union(path);
		}

		/// <summary>
		/// Fill a Drawing2D.GraphicsPath using color
		/// </summary>
		/// <param name="path"></param>
		/// <param name="color"></param>
		public override void FillPath(GraphicsPath path, Color color)
		{
			// Paths with fewer than two distinct points are skipped and not tracked.
			if (path.PathPoints.Distinct().ToArray().Length < 2)
			{
				return;
			}

			using (var brush = new SolidBrush(color))
			using (var pathGdi = path.ToGdi())
			{
				_g.FillPath(brush, pathGdi);
			}
			_drawingRegion?.Union(path);
		}

		/// <summary>
		/// Fill a GraphicsPath using hatch pattern
		/// </summary>
		/// <param name="path"></param>
		/// <param name="hatchStyle">The Drawing2D.HatchStyle enumeration that represents the hatch pattern</param>
		/// <param name="foreColor">The Color structure that represents the foreground color to use with hatch style.</param>
		/// <param name="backColor">The Color structure that represents the background color to use with hatch style.</param>
		public override void FillPath(GraphicsPath path, Drawing.Drawing2D.HatchStyle hatchStyle, Color foreColor, Color backColor)
		{
			using (var brush = new HatchBrush((System.Drawing.Drawing2D.HatchStyle)hatchStyle, foreColor, backColor))
			using (var pathGdi = path.ToGdi())
			{
				_g.FillPath(brush, pathGdi);
			}

			_drawingRegion?.Union(path);
		}

		/// <summary>
		/// Fill a GraphicsPath using image
		/// </summary>
		/// <param name="path"></param>
		/// <param name="image"></param>
		public override void FillPath(GraphicsPath path, ActiveReports.Chart.Drawing.Image image, bool repeat, float opacity, Matrix3x2 brushTransform)
		{
			var imageGdi = image.ToGdi();
			// Opacity is not applied to WMF images; others are redrawn into a new bitmap when
			// opacity is below 1.
			if (image.RawFormat.Guid != ImageFormat.Wmf.Guid && opacity < 1)
			{
				var newImage = SetImageOpacity(imageGdi, opacity);
				// SetImageOpacity returns the input on failure, so the original is disposed only
				// when a new bitmap replaced it.
				if (imageGdi != newImage) 
				{
					imageGdi.Dispose();
				}
				imageGdi = newImage;
			}

			using (var brush = new TextureBrush(imageGdi))
			{
				brush.WrapMode = repeat ? WrapMode.Tile : WrapMode.Clamp;

				if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
				{
					brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);
				}

				using (var pathGdi = path.ToGdi())
				{
					_g.FillPath(brush, pathGdi);
				}
			}

			// Disposes the decoded or opacity-adjusted image, which this method created in either
			// case.
			imageGdi.Dispose();
			_drawingRegion?.Union(path);
		}

		/// <summary>
		/// Set the opacity of the brush filling image.
		/// </summary>
		/// <param name="image">image.</param>
		/// <param name="opacity">Percent of opacity.</param>
		/// <returns>Image with opacity.</returns>
		private Image SetImageOpacity(Image image, float opacity)
		{
			try
			{
				Bitmap bmp = new Bitmap(image.Width, image.Height);
				using (System.Drawing.Graphics gfx = System.Drawing.Graphics.FromImage(bmp))
				{
					ColorMatrix matrix = new ColorMatrix();
					// Matrix33 scales alpha; an opacity of 0.5 halves every pixel's alpha.
					matrix.Matrix33 = opacity;
					ImageAttributes attributes = new ImageAttributes();
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height),
									0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
				}
				return bmp;
			}
			catch
			{
				return image;
			}
		}

		/// <summary>
		/// Push anti-aliasing mode.
		/// </summary>
		/// <param name="mode">Anti-aliasing mode.</param>
		public override void PushAAMode(AntiAliasMode mode)
		{
			// Each push must be matched by a pop; popping an empty stack throws.
			_antiAliasModesStack.Push(AAMode);
			AAMode = mode;
		}

		/// <summary>
		/// Pop anti-aliasing mode.
		/// </summary>
		public override void PopAAMode()
		{
			AAMode = _antiAliasModesStack.Pop();
		}

		/// <summary>
		/// Setting the mode also applies the smoothing and text hints to the graphics; values not
		/// listed leave them unchanged.
		/// </summary>
		private AntiAliasMode AAMode
		{
			get { return _aaMode; }
			set
			{
				_aaMode = value;
				switch (value)
				{
					case AntiAliasMode.Performance:
						_g.SmoothingMode = SmoothingMode.None;
						_g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						break;
					case AntiAliasMode.Quality:
						_g.SmoothingMode = SmoothingMode.AntiAlias;
						_g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						break;
					case AntiAliasMode.WinText:
						_g.SmoothingMode = SmoothingMode.None;
						_g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
						break;
					case AntiAliasMode.HighQualityText:
						_g.SmoothingMode = SmoothingMode.AntiAlias;
						_g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
						break;
				}
			}
		}

		/// <summary>
		/// The text can be drawn as a vertical text or horizontal one,
		/// different alignment for clip and non-clip text, use the text clip of canvas
		/// to determine the orientation of the text, 
		///  ---------------------
		/// |     ----------      |
		/// |     | top    |      |
		/// |     |center  |      |
		/// |     |bottom  |      |
		/// |     ----------      |
		///  ---------------------
		///  @param text         Text to be drawn
		///  @param textStyle    Text Style
		///  @param bounds       clip rectangle
		///  @param rotationAnchor point to rotate around
		/// </summary>
		/// <param name="text">Text to be drawn</param>
		/// <param name="textStyle">Text Style</param>
		/// <param name="bounds">Bounds.</param>
		/// <param name="rotationAnchor">Point around which to rotate.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor)
		{
			var oldTransform = _g.Transform;
			Matrix tm = null;
			// Rotation is composed with the existing transform so callers' offsets and scaling
			// still apply.
			if ( textStyle.Angle != 0.0f )
			{
				tm = new System.Drawing.Drawing2D.Matrix();
				tm.RotateAt(textStyle.Angle, rotationAnchor);
				var transform = oldTransform.Clone();
				transform.Multiply(tm);
				_g.Transform = transform;
			}

			DrawTextInternal( text, textStyle, bounds );
			if (_drawingRegion != null)
			{
				using (var gp = new GraphicsPath())
				{
					gp.AddRectangle(bounds);
					if (tm != null)
					{
						// The tracked rectangle gets the same rotation, keeping the region aligned
						// with the drawn text.
						gp.Transform(tm.ToMatrix3x2());
					}
					_drawingRegion.Union(gp);
				}
			}

			// The transform is restored only when it was replaced, i.e. for non-zero angles.
			if (tm != null) 
			{
				_g.Transform = oldTransform;
			}
		}

		/// <summary>
		/// draw text
		/// </summary>
		/// <param name="text">The text to render on canvas</param>
		/// <param name="textStyle">The text style used for rendering</param>
		/// <param name="bounds">The region used to determine the location of the text</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void DrawTextInternal(string text, TextStyle textStyle, RectangleF bounds)
		{
			using (Brush brush = new SolidBrush(textStyle.Color))
			using (StringFormat format = GetStringFormat(textStyle))
			using (var font = textStyle.Font.ToGdi())
			{
				_g.DrawString(text, font, brush, bounds, format);
			}
		}

		private static StringFormat GetStringFormat(TextStyle textStyle)
		{
			var stringFormat = new StringFormat();

			// align
			switch (textStyle.Align)
			{
				case TextAlign.Center:
					stringFormat.Alignment = StringAlignment.Center;
					break;
				case TextAlign.Left:
					stringFormat.Alignment = StringAlignment.Near;
					break;
				case TextAlign.Right:
					stringFormat.Alignment = StringAlignment.Far;
					break;
			}

			var formatFlags = (StringFormatFlags)0;
			if (textStyle.IsVertical)
			{
				formatFlags |= StringFormatFlags.DirectionVertical;
			}
			// With no width or height limit the text is drawn unclipped.
			if (textStyle.MaxWidth == 0 && textStyle.MaxHeight == 0)
			{
				formatFlags |= StringFormatFlags.NoClip;
			}

			stringFormat.FormatFlags = formatFlags;
			return stringFormat;
		}

		/// <summary>
		/// measure a text size on canvas using given textStyle
		/// </summary>
		/// <param name="text"></param>
		/// <param name="textStyle"></param>
		/// <returns></returns>
		public override SizeF MeasureText(string text, TextStyle textStyle)
		{
			return MeasureTextInternal(text, textStyle);
		}

		/// <summary>
		/// measure a text size on canvas using given textStyle
		/// </summary>
		/// <param name="text"></param>
		/// <param name="textStyle"></param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private SizeF MeasureTextInternal(string text, TextStyle textStyle)
		{
			using (var stringFormat = GetStringFormat(textStyle))
			using (var font = textStyle.Font.ToGdi())
			{
				// MaxWidth 0 means no wrapping width; the height is capped afterward only when
				// MaxHeight is non-zero.
				var textSize = _g.MeasureString(text, font, textStyle.MaxWidth, stringFormat);
				if (textStyle.MaxHeight != 0)
				{
					textSize.Height = Math.Min(textSize.Height, textStyle.MaxHeight);
				}
				return textSize;
			}
		}

		/// <summary>
		/// Start of drawing to the region.
		/// </summary>
		public override void RegisteredDrawStart()
		{
			// Starts an empty region that drawing calls grow until RegisteredDrawEnd.
			_drawingRegion = new Region();
		}

		/// <summary>
		/// End of drawing to the region.
		/// </summary>
		/// <param name="region">Output region.</param>
		/// <param name="bounds">Output bounds.</param>
		public override void RegisteredDrawEnd(out Region region, out RectangleF bounds)
		{
			// Without a prior RegisteredDrawStart this returns a null region and empty bounds.
			region = null;
			bounds = RectangleF.Empty;
			if (_drawingRegion == null)
			{
				return;
			}
			// The caller owns the clone; the internal region is disposed and tracking stops.
			region = _drawingRegion.Clone();
			bounds = _drawingRegion.GetBounds();
			_drawingRegion.Dispose();
			_drawingRegion = null;
		}

		/// <summary>
		/// Prepares the pen.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <param name="width">The width.</param>
		/// <param name="style">The line style.</param>
		/// <param name="isCentered">If set to true, center the pen the path being stroked.</param>
		/// <param name="lineJoin">Line join</param>
		/// <returns>The GDI pen.</returns>
		private static Pen PreparePen(Color color, int width, LineStyle style, bool isCentered, LineJoin lineJoin)
		{
			// No pen for None style, zero width, or a color whose alpha equals that of Transparent
			// (zero).
			if (style == LineStyle.None || width == 0 || color.A == Color.Transparent.A)
			{
				return null;
			}
			var pen = new Pen(color, width);
			pen.LineJoin = lineJoin;
			if (style == LineStyle.Solid)
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			}
			else
			{
				pen.DashPattern = GetDashArray(style);
			}
			if (!isCentered)
			{
				// Inset pens stroke inside closed shapes instead of straddling the edge.
				pen.Alignment = PenAlignment.Inset;
			}
			return pen;
		}
	}
}

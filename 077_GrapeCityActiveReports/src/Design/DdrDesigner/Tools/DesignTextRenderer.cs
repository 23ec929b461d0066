/*
 * Draws the design-time look of text and check-box items onto a GDI+ Graphics. RenderCheck draws
 * the box and tick inside the padded bounds. It then widens the ref paddings by the space the
 * check takes, so the caller can pass them on to RenderText. RenderText turns display-unit bounds
 * into twips and builds a string format from TextSettings. For a non-zero angle it measures the
 * text and rotates the Graphics transform before drawing through a canvas from GcDrawingFactory.
 * Each transform change is undone by restoring the saved Graphics state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
// The rounded-shape and twips helpers are Win.Internal's GraphicsDrawingExtensions.
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using FontHinting = GrapeCity.ActiveReports.Core.Document.Drawing.GcGdi.FontHinting;
using WrapMode = GrapeCity.ActiveReports.Drawing.WrapMode;
using TextJustify = GrapeCity.ActiveReports.Drawing.TextJustify;

/// <summary>
/// Appearance and layout input for RenderText. Paddings, Width and Height are in display units, and
/// Angle is in degrees, where 0 means unrotated.
/// </summary>
internal class TextSettings
{
	public float PaddingLeft { get; set; }
	public float PaddingRight { get; set; }
	public float PaddingBottom { get; set; }
	public float PaddingTop { get; set; }
	public float CharacterSpacing { get; set; }
	public float LineSpacing { get; set; }
	public FontInfo FontInfo { get; set; }
	public Color ForeColor { get; set; }
	public WrapMode WrapMode { get; set; }
	public float Angle { get; set; }
	public ComponentAlignment HorizontalAlignment { get; set; }
	public ComponentVerticalAlignment VerticalAlignment { get; set; }
	public TextJustify Justify { get; set; }
	public bool IsVertical { get; set; }
	public bool IsRightToLeft { get; set; }
	public float Width { get; set; }
	public float Height { get; set; }
	public Color Background { get; set; }
	public UprightTextMode UprightInVerticalText { get; set; }
}

internal class CheckSettings
{
	public CheckAlignment CheckAlignment { get; set; }
	public Color Color { get; set; }
	public bool IsChecked { get; set; }
	/// <summary>
	/// The four border widths are added straight to display-unit coordinates when placing the
	/// check, and to the paddings afterwards.
	/// </summary>
	public int LeftWidthBorder { get; set; }
	public int RightWidthBorder { get; set; }
	public int TopWidthBorder { get; set; }
	public int BottomWidthBorder { get; set; }
	/// <summary>
	/// Null means DefaultCheckSizeTwips is used.
	/// </summary>
	public int? CheckSizeTwips { get; set; }
	public bool NeedBorder { get; set; }
}

internal static class DesignTextRenderer
{
	/// <summary>
	/// The default value for the <see cref="CheckSettings.CheckSizeTwips"/> property; used if the property value is <see langword="null"/>.
	/// </summary>
	private const int DefaultCheckSizeTwips = 180;

	/// <summary>
	/// The check box spacing, in twips.
	/// </summary>
	private const int CheckSpacingTwips = 36;

	/// <summary>
	/// The paddings are read to shrink the drawing area and are then increased by
	/// ApplyExtraPaddings. A caller that wants text beside the check should pass the same variables
	/// to RenderText afterwards.
	/// </summary>
	public static void RenderCheck(Graphics graphics, Rectangle r, CheckSettings checkSettings,
			ConversionService cs, ref float paddingLeft, ref float paddingTop, ref float paddingRight,
			ref float paddingBottom)
	{
		// Twips are converted with the horizontal factor only, so the check is square in display
		// units.
		var sizeInDisplayUnits = cs.HorizontalTwipsToDisplayUnits(checkSettings.CheckSizeTwips ?? DefaultCheckSizeTwips);

		// accoun, for paddings
		r.X += (int)Math.Round(paddingLeft);
		r.Y += (int)Math.Round(paddingTop);
		r.Width -= (int)Math.Round(paddingLeft + paddingRight);
		r.Height -= (int)Math.Round(paddingTop + paddingBottom);

		// When the padded area cannot hold the box, nothing is drawn and the paddings stay
		// unchanged.
		if (r.Width < sizeInDisplayUnits || r.Height < sizeInDisplayUnits)
			return;

		var checkLocation = CalculateCheckLocation(checkSettings, r, sizeInDisplayUnits);

		using (var pen = new Pen(checkSettings.Color))
		{
			if (checkSettings.NeedBorder)
				graphics.DrawRectangle(pen, checkLocation.X, checkLocation.Y, sizeInDisplayUnits, sizeInDisplayUnits);

			if (checkSettings.IsChecked)
			{
				// The tick is a two-segment polyline scaled from the box size. For a size of 12 it
				// runs from (2.4, 6) to (4, 9.6) to (9.6, 2.4), relative to the box corner.
				pen.Width = 2;
				var bottom = sizeInDisplayUnits / 2f;
				var middle = sizeInDisplayUnits / 3f;
				var top = sizeInDisplayUnits / 5f;
				var p1 = new PointF(checkLocation.X + top, checkLocation.Y + sizeInDisplayUnits - bottom);
				var p2 = new PointF(checkLocation.X + middle, checkLocation.Y + sizeInDisplayUnits - top);
				var p3 = new PointF(checkLocation.X + sizeInDisplayUnits - top, checkLocation.Y + top);

				// The smoothing mode is changed only for the tick, and the saved state is restored
				// even if drawing throws.
				var state = graphics.Save();
				try
				{
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					graphics.DrawLine(pen, p1, p2);
					graphics.DrawLine(pen, p2, p3);
				}
				finally
				{
					graphics.Restore(state);
				}
			}
		}

		ApplyExtraPaddings(checkSettings, cs, ref paddingLeft, ref paddingTop, ref paddingRight, ref paddingBottom);
	}

	/// <summary>
	/// Places the box corner inside a rect that already excludes the paddings. Centre cases use
	/// integer halves, so a 100-wide rect and a 12 box give Left + 50 - 6. Alignment values not
	/// listed leave the coordinate at 0.
	/// </summary>
	private static Point CalculateCheckLocation(CheckSettings checkSettings, Rectangle rect, int checkSizeInDisplayUnits)
	{
		Point checkLocation = new();
		switch (checkSettings.CheckAlignment)
		{
			case CheckAlignment.BottomLeft:
			case CheckAlignment.MiddleLeft:
			case CheckAlignment.TopLeft:
				checkLocation.X = rect.Left + checkSettings.LeftWidthBorder;
				break;
			case CheckAlignment.BottomCenter:
			case CheckAlignment.MiddleCenter:
			case CheckAlignment.TopCenter:
				checkLocation.X = rect.Left + (rect.Width / 2) - (checkSizeInDisplayUnits / 2);
				break;
			case CheckAlignment.BottomRight:
			case CheckAlignment.MiddleRight:
			case CheckAlignment.TopRight:
				checkLocation.X = rect.Right - checkSettings.RightWidthBorder - checkSizeInDisplayUnits;
				break;
		}

		switch (checkSettings.CheckAlignment)
		{
			case CheckAlignment.TopCenter:
			case CheckAlignment.TopLeft:
			case CheckAlignment.TopRight:
				checkLocation.Y = rect.Top + checkSettings.TopWidthBorder;
				break;
			case CheckAlignment.MiddleCenter:
			case CheckAlignment.MiddleLeft:
			case CheckAlignment.MiddleRight:
				checkLocation.Y = rect.Top + (rect.Height / 2) - (checkSizeInDisplayUnits / 2);
				break;
			case CheckAlignment.BottomCenter:
			case CheckAlignment.BottomLeft:
			case CheckAlignment.BottomRight:
				checkLocation.Y = rect.Bottom - checkSettings.BottomWidthBorder - checkSizeInDisplayUnits;
				break;
		}

		return checkLocation;
	}

	/// <summary>
	/// Reserves room for the box plus CheckSpacingTwips on the side where the check sits. With the
	/// default size, 180 + 36 twips are converted. Centre alignments add no horizontal padding and
	/// Middle alignments add no vertical padding, so MiddleCenter changes nothing.
	/// </summary>
	private static void ApplyExtraPaddings(
		CheckSettings checkSettings,
		ConversionService cs,
		ref float paddingLeft,
		ref float paddingTop,
		ref float paddingRight,
		ref float paddingBottom)
	{
		var sizeInDisplayUnits = cs.HorizontalTwipsToDisplayUnits((checkSettings.CheckSizeTwips ?? DefaultCheckSizeTwips) + CheckSpacingTwips);
		switch (checkSettings.CheckAlignment)
		{
			case CheckAlignment.BottomLeft:
			case CheckAlignment.MiddleLeft:
			case CheckAlignment.TopLeft:
				paddingLeft += sizeInDisplayUnits + checkSettings.LeftWidthBorder;
				break;
			case CheckAlignment.BottomRight:
			case CheckAlignment.MiddleRight:
			case CheckAlignment.TopRight:
				paddingRight += sizeInDisplayUnits + checkSettings.RightWidthBorder;
				break;
		}

		switch (checkSettings.CheckAlignment)
		{
			case CheckAlignment.TopCenter:
			case CheckAlignment.TopLeft:
			case CheckAlignment.TopRight:
				paddingTop += sizeInDisplayUnits + checkSettings.TopWidthBorder;
				break;
			case CheckAlignment.BottomCenter:
			case CheckAlignment.BottomLeft:
			case CheckAlignment.BottomRight:
				paddingBottom += sizeInDisplayUnits + checkSettings.BottomWidthBorder;
				break;
		}
	}

	/// <summary>
	/// Top and any unlisted value map to Near.
	/// </summary>
	private static StringLineAlignmentEx VertAlignToStringAlign(ComponentVerticalAlignment align)
	{
		return align switch
		{
			ComponentVerticalAlignment.Middle => StringLineAlignmentEx.Center,
			ComponentVerticalAlignment.Bottom => StringLineAlignmentEx.Far,
			_ => StringLineAlignmentEx.Near,
		};
	}

	private static StringAlignmentEx HorizAlignToStringAlign(ComponentAlignment align)
	{
		return align switch
		{
			ComponentAlignment.Center => StringAlignmentEx.Center,
			ComponentAlignment.Right => StringAlignmentEx.Far,
			ComponentAlignment.Justify => StringAlignmentEx.Justify,
			_ => StringAlignmentEx.Near,
		};
	}

	/// <summary>
	/// Renders the text. The whole rendering process consists of 2 steps:
	/// <list type="bullet">
	/// <item>creating the rendering surface from the Graphics instance (see <see cref="GraphicsCanvasFactory.Create"/>);</item>
	/// <item>rendering the text itself on that surface.</item>
	/// </list>
	/// </summary>
	/// <param name="graphics">Represents the drawing surface.</param>
	/// <param name="r">The bounds of the component being painted in display units.</param>
	/// <param name="textSettings">Defines the appearance of the text being painted.</param>
	/// <param name="text">The text being painted.</param>
	/// <param name="gcDrawingFactory">Provides access to text measuring and drawing services.</param>
	public static void RenderText(Graphics graphics, Rectangle r, TextSettings textSettings, string text, GcDrawingFactory gcDrawingFactory)
	{
		// text bounding box without angle
		System.Drawing.RectangleF textRect = new(
			r.Left + textSettings.PaddingLeft + 1,
			r.Top + textSettings.PaddingTop,
			r.Width - textSettings.PaddingLeft - textSettings.PaddingRight,
			r.Height - textSettings.PaddingBottom - textSettings.PaddingTop);

		// A gap under one unit between the integer bounds and the float Width means r was rounded.
		// The exact float size is used instead, so wrapping matches the real item width.
		if (Math.Abs(r.Width - textSettings.Width) > 0 && Math.Abs(r.Width - textSettings.Width) < 1)
			textRect.Width = textSettings.Width - textSettings.PaddingLeft - textSettings.PaddingRight;

		if (Math.Abs(r.Height - textSettings.Height) > 0 && Math.Abs(r.Height - textSettings.Height) < 1)
			textRect.Height = textSettings.Height - textSettings.PaddingTop - textSettings.PaddingBottom;

		StringFormatEx stringFormat = new()
		{
			Trimming = StringTrimmingEx.Character,
			LineAlignment = VertAlignToStringAlign(textSettings.VerticalAlignment),
			Alignment = HorizAlignToStringAlign(textSettings.HorizontalAlignment),
			LineSpacing = textSettings.LineSpacing,
			CharacterSpacing = textSettings.CharacterSpacing,
			TextJustify = textSettings.Justify,
			UprightInVerticalText = textSettings.UprightInVerticalText
		};
		stringFormat.LineLimit = false;
		stringFormat.NoClip = false;
		stringFormat.IsRightToLeft = textSettings.IsRightToLeft;
		stringFormat.IsVertical = textSettings.IsVertical;
		stringFormat.WrapMode = textSettings.WrapMode;

		// Display units become twips at 1440 per inch, so 96 pixels at 96 DPI give 1440 twips. The
		// canvas is created for twips, so rectf is in its units.
		var rectf = new System.Drawing.RectangleF(
			  textRect.Left * 1440f / graphics.DpiX,
			  textRect.Top * 1440f / graphics.DpiY,
			  textRect.Width * 1440f / graphics.DpiX,
			  textRect.Height * 1440f / graphics.DpiY
		);

		var state = graphics.Save();
		try
		{
			var canvas = gcDrawingFactory.CreateDrawingCanvas(GraphicsUnitConverter.TwipsUnit(graphics));
			var brush = canvas.CreateSolidBrush(textSettings.ForeColor);
			// Unrotated text is drawn straight into the rectangle. The return still runs the
			// finally block that restores the state.
			if (textSettings.Angle == 0)
			{
				canvas.DrawString(text, textSettings.FontInfo, brush, rectf, stringFormat);
				return;
			}

			// At 90 or 270 degrees the text runs across the item's height, so width and height are
			// swapped for measuring.
			var sizeRect = textSettings.Angle is 90 or 270 ? new System.Drawing.SizeF(rectf.Height, rectf.Width) : rectf.Size;

			var textMeasure = gcDrawingFactory.CreateMetricsProvider().MeasureString(textSettings.FontInfo, text, stringFormat,
				sizeRect.Width, sizeRect.Height);
			var textSize = new System.Drawing.SizeF(textMeasure.Width, textMeasure.Height);
			// Justified text that is distributed, or that wraps onto more than one line, spans the
			// whole available width. The measured width is widened to match, so alignment offsets
			// are not computed from a narrower size.
			if (stringFormat.Alignment == StringAlignmentEx.Justify && text.Length > 1)
			{
				if (stringFormat.TextJustify == TextJustify.DistributeAllLines || textMeasure.LinesFilled != 1)
					textSize.Width = sizeRect.Width;
			}

			// The angle is negated before the transform is built. The rectangle is then shrunk to
			// the text size and moved by the returned offsets in the rotated space.
			AdjustGraphicsForAngledText(graphics, -textSettings.Angle, textSettings.HorizontalAlignment,
				textSettings.VerticalAlignment, rectf, textSize, out float offsetX, out float offsetY);


			rectf.Width = textSize.Width;
			rectf.Height = textSize.Height;

			rectf.Offset(offsetX, offsetY);

			canvas.DrawString(text, textSettings.FontInfo, brush, rectf, stringFormat);

		}
		finally
		{
			graphics.Restore(state);
		}
	}

#nullable enable
	/// <summary>
	/// Changes the Graphics world transform so that text drawn into rect, at its measured size,
	/// appears rotated by angle. Horizontal alignment is applied through the transform. Vertical
	/// alignment is returned as offsetX and offsetY for the caller to add to the rectangle.
	/// </summary>
	private static void AdjustGraphicsForAngledText(Graphics graphics, float angle, ComponentAlignment horzAlignment,
		ComponentVerticalAlignment vertAlignment, System.Drawing.RectangleF rect, System.Drawing.SizeF textSize, out float offsetX, out float offsetY)
	{
		var p = rect;

		float w0, h0;
		// Normalises to [0, 360), so -90 becomes 270.
		var dscAngle = angle % 360f;
		if (dscAngle < 0)
			dscAngle += 360;

		float widthRect;
		float heightRect;
		// The text size is clamped to the box, with the box sides swapped for quarter turns. An
		// overlong text therefore cannot push the alignment offsets negative.
		if (dscAngle is 90 or 270)
		{
			widthRect = Math.Min(textSize.Width, p.Height);
			heightRect = Math.Min(textSize.Height, p.Width);
		}
		else
		{
			widthRect = Math.Min(textSize.Width, p.Width);
			heightRect = Math.Min(textSize.Height, p.Height);
		}


		// locX and locY are the rotated box's top-left relative to its unrotated origin. w0 and h0
		// are its bounding width and height.
		CalcRectRotation(widthRect, heightRect, dscAngle, out var locX, out var locY, out w0, out h0);

		var loc = new PointF(locX, locY);

		PointF[] pts =
		{
			p.Location,
			p.Location - new SizeF(loc)
		};

		// Both points go from world to page space. Their difference gives the loc shift under the
		// current transform.
		graphics.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, pts);

		var lo = pts[0];
		loc = lo - new SizeF(pts[1]);

		offsetY = 0;
		offsetX = 0;
		if (vertAlignment != ComponentVerticalAlignment.Top)
		{
			// The vertical alignment gap is rotated by the opposite angle, so the shift follows
			// the rotated text's own vertical axis. For Middle at 270 degrees, a 1440 box and h0
			// of 200 give a gap of 620, which becomes offsetX -620 and offsetY about 0.
			var cos = Math.Cos(-dscAngle * Math.PI / 180.0);
			var sin = Math.Sin(-dscAngle * Math.PI / 180.0);

			var rect2 = rect;
			if (vertAlignment == ComponentVerticalAlignment.Bottom)
				offsetY = (rect2.Height - h0);
			else if (vertAlignment == ComponentVerticalAlignment.Middle)
				offsetY = (rect2.Height - h0) / 2;

			offsetX = -(float)(offsetY * sin);
			offsetY = (float)(offsetY * cos);
		}

		float offsetX2 = 0;
		if (horzAlignment == ComponentAlignment.Right)
			offsetX2 = rect.Width - w0;
		else if (horzAlignment == ComponentAlignment.Center)
			offsetX2 = (rect.Width - w0) / 2;

		// Transforming the offset vector and the origin, then subtracting, keeps only the linear
		// part of the transform and drops any translation.
		PointF[] pt1 = { new(offsetX2, 0), PointF.Empty };
		graphics.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, pt1);
		pt1[0] -= new SizeF(pt1[1]);

		// All three steps are appended, so they run after the existing transform. The drawing is
		// moved so the box corner is the origin, rotated there, then moved back with the
		// bounding-box shift and horizontal offset.
		graphics.TranslateTransform(-lo.X, -lo.Y, MatrixOrder.Append);
		graphics.RotateTransform(dscAngle, MatrixOrder.Append);
		graphics.TranslateTransform(lo.X - loc.X + pt1[0].X, lo.Y - loc.Y, MatrixOrder.Append);
	}
	/// <summary>
	/// Rotates the corners of a w by h rectangle about the origin and returns its axis-aligned
	/// bounding box. x and y are never positive. For w 100, h 20 at 90 degrees, the corners become
	/// (0,100), (-20,0) and (-20,100), giving x -20, y 0, width 20 and height 100.
	/// </summary>
	private static void CalcRectRotation(float w, float h, float angle, out float x, out float y, out float width, out float height)
	{
		PointF pt = new(w, 0);
		PointF pt1 = new(0, h);
		PointF pt2 = new(w, h);

		var pt0 = new PointF();
		var pt1_ = new PointF();
		var pt2_ = new PointF();

		// calculate coordinates of rotated rectangle
		var cosAngle = Math.Cos(angle * Math.PI / 180.0);
		var sinAngle = Math.Sin(angle * Math.PI / 180.0);

		pt0.X = (float)(pt.X * cosAngle - pt.Y * sinAngle);
		pt0.Y = (float)(pt.X * sinAngle + pt.Y * cosAngle);
		pt1_.X = (float)(pt1.X * cosAngle - pt1.Y * sinAngle);
		pt1_.Y = (float)(pt1.X * sinAngle + pt1.Y * cosAngle);
		pt2_.X = (float)(pt2.X * cosAngle - pt2.Y * sinAngle);
		pt2_.Y = (float)(pt2.X * sinAngle + pt2.Y * cosAngle);

		// calculate the location of rotated rectangle
		x = Math.Min(0, Math.Min(pt0.X, Math.Min(pt1_.X, pt2_.X)));
		width = Math.Max(0, Math.Max(pt0.X, Math.Max(pt1_.X, pt2_.X))) - x;
		y = Math.Min(0, Math.Min(pt0.Y, Math.Min(pt1_.Y, pt2_.Y)));
		height = Math.Max(0, Math.Max(pt0.Y, Math.Max(pt1_.Y, pt2_.Y))) - y;
	}

	/// <summary>
	/// Holds the font and text services for design-time text. CreateMetricsProvider returns the
	/// same provider instance on each call.
	/// </summary>
	internal sealed class GcDrawingFactory
	{
		private readonly IFontsFactory _fontsFactory;
		private readonly ITextMetricsProvider _metricsProvider;
		private readonly LineBreakingAlgorithm? _lineBreaking;
		private readonly FontHinting? _fontHinting;

		public GcDrawingFactory(IFontsFactory fontsFactory, ITextMetricsProvider metricsProvider, LineBreakingAlgorithm? lineBreaking, FontHinting? fontHinting)
		{
			_fontsFactory = fontsFactory;
			_metricsProvider = metricsProvider;
			_lineBreaking = lineBreaking;
			_fontHinting = fontHinting;
		}

		public ITextMetricsProvider CreateMetricsProvider() => _metricsProvider;

		public IDrawingCanvas CreateDrawingCanvas(Graphics graphics, GraphicsUnit? graphicsUnit = default)
			=> GraphicsCanvasFactory.Create(graphics, _fontsFactory, new GraphicsCanvasFactory.CanvasSettings
			{
				GraphicsUnit = graphicsUnit,
				// The built canvas settings take no font hinting; an unset line breaking is the default Unicode one.
				LineBreaking = _lineBreaking ?? GraphicsCanvasFactory.DefaultSettings.LineBreaking,
			});
	}
}

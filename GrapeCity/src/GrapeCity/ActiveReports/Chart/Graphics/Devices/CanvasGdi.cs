using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Graphics.Devices
{
  /// <summary>
  /// Represents a GDI-supported canvas.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class CanvasGdi : Canvas
  {
    /// <summary>
    /// Each entry is the mode that was active before a PushAAMode call, so a PopAAMode without a
    /// matching push throws on the empty stack.
    /// </summary>
    private readonly Stack<AntiAliasMode> _antiAliasModeStack = new Stack<AntiAliasMode>();
    private readonly System.Drawing.Graphics _graphics;
    /// <summary>
    /// Non-null only between RegisteredDrawStart and RegisteredDrawEnd; while set, every drawing
    /// call adds the area it painted to it.
    /// </summary>
    private GrapeCity.ActiveReports.Chart.Drawing.Region _region;
    private AntiAliasMode _antiAliasMode;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" /> class.
    /// </summary>
    /// <param name="g">The graphics context.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public CanvasGdi(System.Drawing.Graphics g)
    {
      this._graphics = g;
      // Going through the property rather than the field applies the smoothing and text hints to
      // the graphics, so the canvas starts in a known state whatever the caller set on it.
      this.AntiAliasModeInternal = AntiAliasMode.None;
    }

    /// <summary>
    /// Sets the clipping region of this <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" /> to a rectangular area. 
    /// All further painting is constrained to within this region.
    /// </summary>
    /// <param name="rect">The new clipping bounds.</param>
    public override void SetClip(RectangleF rect) => this._graphics.SetClip(rect, CombineMode.Replace);

    /// <summary>Resets the clipping region to infinite unbounded.</summary>
    public override void ResetClip() => this._graphics.ResetClip();

    /// <summary>Draws a polyline into this <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" />.</summary>
    /// <param name="polyline">An array of <see cref="T:System.Drawing.PointF" /> structures that represent the points to connect.</param>
    /// <param name="color">The color for the drawn polyline.</param>
    /// <param name="width">The width of the polyline.</param>
    /// <param name="style">The style that defines polyline.</param>
    /// <param name="isClosed"><see langword="true" /> to close this polyline.</param>
    /// <param name="isCentered"><see langword="true" /> to align border with a polyline; otherwise, the polyline is drawn inside of the specified area.</param>
    /// <param name="lineJoin">LineJoin to apply.</param>
    public override void DrawPolyline(
      PointF[] polyline,
      System.Drawing.Color color,
      int width,
      LineStyle style,
      bool isClosed,
      bool isCentered,
      GrapeCity.ActiveReports.Drawing.LineJoin lineJoin)
    {
      // CreatePen returns null for no style, zero width or fully transparent color, so nothing is
      // drawn and nothing is added to the region.
      using (Pen pen = CanvasGdi.CreatePen(color, width, style, isCentered, CanvasGdi.ToGdiLineJoin(lineJoin)))
      {
        if (pen == null)
          return;
        if (isClosed)
        {
          // A closed polyline records its filled polygon area in the region, not just the stroke.
          this._graphics.DrawPolygon(pen, polyline);
          if (this._region != null)
          {
            using (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath lines = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
            {
              lines.AddPolygon(polyline);
              this._region.Union(lines);
            }
          }
        }
        else
        {
          // Fewer than two distinct points cannot form a segment, for example three copies of the
          // same point, so the call returns before drawing.
          if (((IEnumerable<PointF>) polyline).Distinct<PointF>().ToArray<PointF>().Length < 2)
            return;
          // Very long point arrays are drawn through a path instead of DrawLines; the cut-off at
          // 8125 points is kept as it stands.
          if (polyline.Length > 8125)
          {
            using (System.Drawing.Drawing2D.GraphicsPath lines = new System.Drawing.Drawing2D.GraphicsPath())
            {
              lines.AddLines(polyline);
              this._graphics.DrawPath(pen, lines);
            }
          }
          else
            this._graphics.DrawLines(pen, polyline);
          if (this._region != null)
          {
            using (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath lines = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
            {
              lines.AddLines(polyline);
              // The open line has no area of its own, so it is widened by 2 to give the region a
              // thin band around the stroke, whatever the pen width.
              lines.Widen(2f);
              this._region.Union(lines);
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws a line into this <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" />.
    /// </summary>
    /// <param name="p1">The first p1.</param>
    /// <param name="p2">The second p1.</param>
    /// <param name="color">The color.</param>
    public override void DrawLine(PointF p1, PointF p2, System.Drawing.Color color)
    {
      using (Pen pen = new Pen(color))
        this._graphics.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// Any value not listed, including an unknown one, maps to Round.
    /// </summary>
    private static System.Drawing.Drawing2D.LineJoin ToGdiLineJoin(
      GrapeCity.ActiveReports.Drawing.LineJoin lineJoin)
    {
      switch (lineJoin)
      {
        case GrapeCity.ActiveReports.Drawing.LineJoin.Bevel:
          return System.Drawing.Drawing2D.LineJoin.Bevel;
        case GrapeCity.ActiveReports.Drawing.LineJoin.Miter:
          return System.Drawing.Drawing2D.LineJoin.Miter;
        case GrapeCity.ActiveReports.Drawing.LineJoin.MiterClipped:
          return System.Drawing.Drawing2D.LineJoin.MiterClipped;
        case GrapeCity.ActiveReports.Drawing.LineJoin.Round:
          return System.Drawing.Drawing2D.LineJoin.Round;
        default:
          return System.Drawing.Drawing2D.LineJoin.Round;
      }
    }

    /// <summary>
    /// Draws a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> into this <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" />.
    /// </summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> to draw with.</param>
    /// <param name="color">The color.</param>
    /// <param name="width">The width of the pen.</param>
    /// <param name="style">The style that defines pen.</param>
    public override void DrawPath(
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path,
      System.Drawing.Color color,
      int width,
      LineStyle style)
    {
      using (Pen pen = CanvasGdi.CreatePen(color, width, style, true, System.Drawing.Drawing2D.LineJoin.Round))
      {
        if (pen == null)
          return;
        // The pen is already disposed by the outer using; disposing it a second time here has no
        // effect.
        using (pen)
        {
          using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
            this._graphics.DrawPath(pen, sysPath);
        }
        // The untransformed chart path is recorded, not the pen outline, so the stroke width is
        // not part of the region.
        this._region?.Union(path);
      }
    }

    /// <summary>
    /// Fills the interior of a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> with a <see cref="T:System.Drawing.Drawing2D.PathGradientBrush" />, using the specified <see cref="T:System.Drawing.Color" /> for the center point
    /// of the path gradient, and an array of <see cref="T:System.Drawing.Color" /> structures for the surrounding points.
    /// </summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> that path represents the area to be filled.</param>
    /// <param name="surroundPath">Specifies the area which should define the gradient function.</param>
    /// <param name="centerPoint">The float that represents the center point for the gradient. If the center point is not specified, the center of the path is used.</param>
    /// <param name="centerColor">The <see cref="T:System.Drawing.Color" /> value that represents the color to use at the center of the path gradient brush.</param>
    /// <param name="colors">An array of <see cref="T:System.Drawing.Color" /> structures that represent the colors to use on the path gradient.</param>
    /// <param name="brushTransform">Transformation matrix for brush fill.</param>
    public override void FillPath(
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path,
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath surroundPath,
      PointF? centerPoint,
      System.Drawing.Color centerColor,
      System.Drawing.Color[] colors,
      Matrix3x2 brushTransform)
    {
      // Any GDI+ failure, such as a path the gradient brush cannot be built from, is written to
      // the console and the fill is skipped, but the path is still added to the region.
      try
      {
        using (System.Drawing.Drawing2D.GraphicsPath gradientPath = surroundPath.ToGdiPath())
        {
          using (System.Drawing.Drawing2D.PathGradientBrush gradientBrush = new System.Drawing.Drawing2D.PathGradientBrush(gradientPath))
          {
            // Without a center point the brush keeps the center GDI+ computes from the surround
            // path.
            if (centerPoint.HasValue)
              gradientBrush.CenterPoint = centerPoint.Value;
            gradientBrush.CenterColor = centerColor;
            gradientBrush.SurroundColors = colors;
            gradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
            // A singular matrix (determinant 0) cannot be applied to a brush transform, so it and
            // the identity are both skipped.
            if (!brushTransform.IsIdentity && (double) brushTransform.GetDeterminant() != 0.0)
              gradientBrush.MultiplyTransform(brushTransform.ToGdiMatrix(), MatrixOrder.Append);
            using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
              this._graphics.FillPath((Brush) gradientBrush, sysPath);
          }
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      this._region?.Union(path);
    }

    /// <summary>Fills a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> with a <see cref="T:System.Drawing.Drawing2D.LinearGradientBrush" />.</summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> to fill.</param>
    /// <param name="bounds">A <see cref="T:System.Drawing.RectangleF" /> that specifies the boundaries of the linear gradient.</param>
    /// <param name="colors">An array of <see cref="T:System.Drawing.Color" /> structures that represent the colors to use for the gradient.</param>
    /// <param name="positions">An array of float values that represent the positions of the colors used in gradient.</param>
    /// <param name="angle">The angle.</param>
    /// <param name="brushTransform">Transformation matrix for brush fill.</param>
    public override void FillPath(
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path,
      RectangleF bounds,
      System.Drawing.Color[] colors,
      float[] positions,
      float angle,
      Matrix3x2 brushTransform)
    {
      try
      {
        // colors is indexed before the null check below, so a null or empty array throws here and
        // is caught; its first and last entries give the two end colors.
        using (System.Drawing.Drawing2D.LinearGradientBrush gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(bounds, colors[0], colors[colors.Length - 1], angle))
        {
          // InterpolationColors replaces the two end colors; GDI+ expects positions to match
          // colors in length and run from 0 to 1.
          if (colors != null && positions != null)
          {
            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Colors = colors;
            colorBlend.Positions = positions;
            gradientBrush.InterpolationColors = colorBlend;
          }
          gradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
          if (!brushTransform.IsIdentity && (double) brushTransform.GetDeterminant() != 0.0)
            gradientBrush.MultiplyTransform(brushTransform.ToGdiMatrix(), MatrixOrder.Append);
          using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
            this._graphics.FillPath((Brush) gradientBrush, sysPath);
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine((object) ex);
      }
      this._region?.Union(path);
    }

    /// <summary>
    /// Fills the interior of a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> using a brush.
    /// </summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> that path represents the area to be filled.</param>
    /// <param name="color">A <see cref="T:System.Drawing.Color" />.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, System.Drawing.Color color)
    {
      // A path with fewer than two distinct points has no area to fill, so nothing is drawn or
      // recorded.
      if (((IEnumerable<PointF>) path.PathPoints).Distinct<PointF>().ToArray<PointF>().Length < 2)
        return;
      using (SolidBrush solidBrush = new SolidBrush(color))
      {
        using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
          this._graphics.FillPath((Brush) solidBrush, sysPath);
      }
      this._region?.Union(path);
    }

    /// <summary>
    /// Fills the interior of a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> using the specified <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle" />, foreground color, and background color.
    /// </summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> that path represents the area to be filled.</param>
    /// <param name="hatchStyle">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle" /> enumeration that represents the pattern of hatch lines drawn to the screen. The default is <see cref="F:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle.Solid" />.</param>
    /// <param name="foreColor">The <see cref="T:System.Drawing.Color" /> structure that represents the color of hatch lines drawn.</param>
    /// <param name="backColor">The <see cref="T:System.Drawing.Color" /> structure that represents the background color for hatch lines.</param>
    public override void FillPath(
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path,
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle hatchStyle,
      System.Drawing.Color foreColor,
      System.Drawing.Color backColor)
    {
      // The chart hatch style is cast straight to the GDI+ enum, so the two must keep the same
      // numeric values.
      using (System.Drawing.Drawing2D.HatchBrush hatchBrush = new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle) hatchStyle, foreColor, backColor))
      {
        using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
          this._graphics.FillPath((Brush) hatchBrush, sysPath);
      }
      this._region?.Union(path);
    }

    /// <summary>
    /// Fills the interior of a <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> using
    /// a <see cref="T:System.Drawing.TextureBrush" /> issued from the specified image.
    /// </summary>
    /// <param name="path">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath" /> that path represents the area to be filled.</param>
    /// <param name="image">The <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Image" /> to fill with.</param>
    /// <param name="repeat">The value indicates whether the image should be repeated in x and y dimensions.</param>
    /// <param name="opacity">The image opacity.</param>
    /// <param name="brushTransform">Transformation matrix for brush fill.</param>
    public override void FillPath(
      GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path,
      Drawing.Image image,
      bool repeat,
      float opacity,
      Matrix3x2 brushTransform)
    {
      // A fresh GDI image is decoded from the chart image bytes on every call and disposed at the
      // end.
      System.Drawing.Image gdiImage = image.ToGdiImage();
      // Metafiles are left at full opacity because they are not redrawn through a color matrix
      // here.
      bool supportsOpacity = image.RawFormat.Guid != ImageFormat.Wmf.Guid;
      if (supportsOpacity && (double) opacity < 1.0)
      {
        System.Drawing.Image transparentImage = this.SetOpacity(gdiImage, opacity);
        // SetOpacity returns its input unchanged on failure; only a new bitmap means the decoded
        // original can be disposed.
        if (!object.ReferenceEquals((object) gdiImage, (object) transparentImage))
          gdiImage.Dispose();
        gdiImage = transparentImage;
      }
      using (TextureBrush texture = new TextureBrush(gdiImage))
      {
        texture.WrapMode = repeat ? System.Drawing.Drawing2D.WrapMode.Tile : System.Drawing.Drawing2D.WrapMode.Clamp;
        if (!brushTransform.IsIdentity && (double) brushTransform.GetDeterminant() != 0.0)
          texture.MultiplyTransform(brushTransform.ToGdiMatrix(), MatrixOrder.Append);
        using (System.Drawing.Drawing2D.GraphicsPath sysPath = path.ToGdiPath())
          this._graphics.FillPath((Brush) texture, sysPath);
      }
      gdiImage.Dispose();
      this._region?.Union(path);
    }

    /// <summary>
    /// Draws the image onto a new bitmap of the same pixel size with its alpha scaled by opacity,
    /// for example 0.5 halves every pixel's alpha.
    /// </summary>
    private System.Drawing.Image SetOpacity(System.Drawing.Image image, float opacity)
    {
      try
      {
        Bitmap bitmap = new Bitmap(image.Width, image.Height);
        using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage((System.Drawing.Image) bitmap))
        {
          ColorMatrix newColorMatrix = new ColorMatrix();
          newColorMatrix.Matrix33 = opacity;
          ImageAttributes imageAttrs = new ImageAttributes();
          imageAttrs.SetColorMatrix(newColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttrs);
        }
        return (System.Drawing.Image) bitmap;
      }
      catch
      {
        // On failure the caller gets the same instance back, which is what the reference check in
        // FillPath relies on.
        return image;
      }
    }

    /// <summary>Pushes a <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.AntiAliasMode" /> into a stack.</summary>
    /// <param name="mode">The <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.AntiAliasMode" /> to push.</param>
    public override void PushAAMode(AntiAliasMode mode)
    {
      this._antiAliasModeStack.Push(this.AntiAliasModeInternal);
      this.AntiAliasModeInternal = mode;
    }

    /// <summary>Pops a <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.AntiAliasMode" /> from a stack.</summary>
    public override void PopAAMode() => this.AntiAliasModeInternal = this._antiAliasModeStack.Pop();

    /// <summary>
    /// Setting this writes both the smoothing mode and the text rendering hint to the graphics; a
    /// value outside the four cases is stored but changes neither.
    /// </summary>
    private AntiAliasMode AntiAliasModeInternal
    {
      get => this._antiAliasMode;
      set
      {
        switch (this._antiAliasMode = value)
        {
          case AntiAliasMode.None:
            this._graphics.SmoothingMode = SmoothingMode.None;
            this._graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            break;
          case AntiAliasMode.Graphics:
            this._graphics.SmoothingMode = SmoothingMode.AntiAlias;
            this._graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            break;
          case AntiAliasMode.Text:
            this._graphics.SmoothingMode = SmoothingMode.None;
            this._graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            break;
          case AntiAliasMode.Both:
            this._graphics.SmoothingMode = SmoothingMode.AntiAlias;
            this._graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            break;
        }
      }
    }

    /// <summary>
    /// Returns the size of the rectangle for the formatted string.
    /// </summary>
    /// <param name="text">The string to measure.</param>
    /// <param name="textStyle">The Text style.</param>
    /// <returns>The size.</returns>
    public override SizeF MeasureText(string text, TextStyle textStyle) => this.GdiMeasureString(text, textStyle);

    [EditorBrowsable(EditorBrowsableState.Never)]
    private SizeF GdiMeasureString(string text, TextStyle textStyle)
    {
      using (StringFormat stringFormat = CanvasGdi.ToGdiStringFormat(textStyle))
      {
        using (System.Drawing.Font font = textStyle.Font.ToGdiFont())
        {
          SizeF layoutArea = this._graphics.MeasureString(text, font, textStyle.MaxWidth, stringFormat);
          // A MaxHeight of 0 means no height limit; otherwise the measured height is capped at it.
          if (textStyle.MaxHeight != 0)
            layoutArea.Height = Math.Min(layoutArea.Height, (float) textStyle.MaxHeight);
          return layoutArea;
        }
      }
    }

    /// <summary>Draws the specified text string into this <see cref="T:GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi" />.</summary>
    /// <param name="text">The string to draw.</param>
    /// <param name="textStyle">The style to use.</param>
    /// <param name="bounds">The bounds to draw into.</param>
    /// <param name="rotationAnchor">Rotation anchor point.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void DrawText(
      string text,
      TextStyle textStyle,
      RectangleF bounds,
      PointF rotationAnchor)
    {
      // The current transform is saved so the rotation can be undone once the text has been drawn.
      Matrix transform = this._graphics.Transform;
      Matrix matrix = (Matrix) null;
      if ((double) textStyle.Angle != 0.0)
      {
        matrix = new Matrix();
        // The rotation is combined with the existing transform, so text is turned about the anchor
        // in the caller's current coordinates.
        matrix.RotateAt(textStyle.Angle, rotationAnchor);
        Matrix rotatedTransform = transform.Clone();
        rotatedTransform.Multiply(matrix);
        this._graphics.Transform = rotatedTransform;
      }
      this.DrawTextInternal(text, textStyle, bounds);
      if (this._region != null)
      {
        using (GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
        {
          // The recorded area is the whole layout rectangle, turned by the same rotation, not the
          // exact glyph outlines.
          path.AddRectangle(bounds);
          if (matrix != null)
            path.Transform(matrix.ToMatrix3x2());
          this._region.Union(path);
        }
      }
      // The transform is restored only when it was replaced, that is when the angle is non-zero.
      if (matrix == null)
        return;
      this._graphics.Transform = transform;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    protected virtual void DrawTextInternal(
      string text,
      TextStyle textStyle,
      RectangleF bounds)
    {
      using (Brush brush = (Brush) new SolidBrush(textStyle.Color))
      {
        using (StringFormat format = CanvasGdi.ToGdiStringFormat(textStyle))
        {
          using (System.Drawing.Font font = textStyle.Font.ToGdiFont())
            this._graphics.DrawString(text, font, brush, bounds, format);
        }
      }
    }

    private static StringFormat ToGdiStringFormat(TextStyle textStyle)
    {
      StringFormat stringFormat = new StringFormat();
      // All flags are set at once below, so the defaults of a new StringFormat are replaced rather
      // than added to.
      StringFormatFlags stringFormatFlags = 0;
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
      if (textStyle.IsVertical)
        stringFormatFlags |= StringFormatFlags.DirectionVertical;
      // With no size limit in either direction, text may run past the layout bounds instead of
      // being clipped.
      if (textStyle.MaxWidth == 0 && textStyle.MaxHeight == 0)
        stringFormatFlags |= StringFormatFlags.NoClip;
      stringFormat.FormatFlags = stringFormatFlags;
      return stringFormat;
    }

    /// <summary>Begins region drawing.</summary>
    public override void RegisteredDrawStart() => this._region = new GrapeCity.ActiveReports.Chart.Drawing.Region();

    /// <summary>Ends region drawing.</summary>
    /// <param name="region">A <see cref="T:GrapeCity.ActiveReports.Chart.Drawing.Region" />.</param>
    /// <param name="bounds">RectangleF.</param>
    public override void RegisteredDrawEnd(out GrapeCity.ActiveReports.Chart.Drawing.Region region, out RectangleF bounds)
    {
      region = (GrapeCity.ActiveReports.Chart.Drawing.Region) null;
      bounds = RectangleF.Empty;
      if (this._region == null)
        return;
      // The caller receives a clone, so the working region can be disposed here; a second call
      // without RegisteredDrawStart yields null and an empty rectangle.
      region = this._region.Clone();
      bounds = this._region.GetBounds();
      this._region.Dispose();
      this._region = (GrapeCity.ActiveReports.Chart.Drawing.Region) null;
    }

    private static Pen CreatePen(
      System.Drawing.Color color,
      int width,
      LineStyle style,
      bool isCentered,
      System.Drawing.Drawing2D.LineJoin lineJoin)
    {
      // Only a fully transparent color (alpha 0) suppresses the pen; any other alpha still draws.
      if (style != LineStyle.None && width != 0 && color.A != System.Drawing.Color.Transparent.A)
      {
        Pen pen = new Pen(color, (float) width);
        pen.LineJoin = lineJoin;
        if (style == LineStyle.Solid)
          pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
        else
          pen.DashPattern = CanvasGdi.GetDashPattern(style);
        // An inset pen keeps the stroke inside the shape's outline instead of straddling it.
        if (!isCentered)
          pen.Alignment = PenAlignment.Inset;
        return pen;
      }
      return (Pen) null;
    }

    private static float[] GetDashPattern(LineStyle style)
    {
      switch (style)
      {
        case LineStyle.None:
        case LineStyle.Solid:
          return (float[]) null;
        case LineStyle.Dash:
          // Dash lengths are multiples of the pen width, so a 2-pixel Dash draws 10 on and 2 off.
          return new float[2]{ 5f, 1f };
        case LineStyle.DashDot:
          return new float[4]{ 5f, 1f, 1f, 1f };
        case LineStyle.DashDotDot:
          return new float[6]{ 5f, 1f, 1f, 1f, 1f, 1f };
        case LineStyle.Dot:
          return new float[2]{ 1f, 1f };
        default:
          // Any style without a pattern here throws rather than being drawn as solid.
          throw new Exception(ResourceLoader.LookupData(12078));
      }
    }
  }
}

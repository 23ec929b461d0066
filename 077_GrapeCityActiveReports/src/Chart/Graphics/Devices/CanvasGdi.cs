/*
 * Draws chart graphics onto a System.Drawing Graphics: strokes, gradient, hatch, texture and solid
 * fills, rotated text, clipping and antialias state. Each call turns chart-library paths, fonts
 * and images into GDI+ objects through the ImageConverter extension methods, draws them on _g, and
 * disposes them. Between RegisteredDrawStart and RegisteredDrawEnd, each draw also unions the
 * shape it covered into _drawingRegion, so the caller can collect the covered area and its bounds.
 * Antialias modes live on a stack, so PushAAMode and PopAAMode must be called in pairs. Setting a
 * mode writes SmoothingMode and TextRenderingHint on the shared Graphics.
 */
namespace GrapeCity.ActiveReports.Chart.Graphics.Devices
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Drawing.Imaging;
  using System.Drawing.Text;
  using System.Linq;
  using System.Numerics;
  using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
  using GrapeCity.ActiveReports.Chart.Win.Internal2;
  using GrapeCity.ActiveReports.Chart.Win;
  using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

  /// <summary>
  /// System.Drawing Render.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class CanvasGdi : Canvas
  {
    /// <summary>
    /// Target surface passed in by the caller; this class changes its clip, transform and smoothing
    /// settings but never disposes it.
    /// </summary>
    private readonly Graphics _g;
    /// <summary>
    /// Backing field for AAMode; PushAAMode reads it to save the current mode.
    /// </summary>
    private AntiAliasMode _aaMode;
    /// <summary>
    /// Holds the modes that were current before each PushAAMode, so each PopAAMode restores the one
    /// before it.
    /// </summary>
    private readonly Stack<AntiAliasMode> _antiAliasModesStack = new Stack<AntiAliasMode>();
    /// <summary>
    /// Non-null only between RegisteredDrawStart and RegisteredDrawEnd; every drawing method checks
    /// it, so shapes are registered only during that span.
    /// </summary>
    private GrapeCity.ActiveReports.Chart.Drawing.Region _drawingRegion;

    /// <summary>
    /// Initialises a new instance of the <see cref="CanvasGdi"/> class.
    /// </summary>
    /// <param name="g">System.Drawing.Graphics contaimer.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public CanvasGdi(Graphics g)
    {
      this._g = g;
      // Goes through the property rather than the field so the Graphics is switched at once to no
      // smoothing and single-bit text, instead of keeping whatever state it arrived with.
      this.AAMode = AntiAliasMode.None;
    }

    /// <summary>
    /// Sets clip rect.
    /// </summary>
    /// <param name="rect">Rect to set.</param>
    public override void SetClip(RectangleF rect)
    {
      // Replace discards any earlier clip instead of intersecting with it.
      this._g.SetClip(rect, CombineMode.Replace);
    }

    /// <summary>
    /// Resets clip.
    /// </summary>
    public override void ResetClip()
    {
      this._g.ResetClip();
    }

    /// <summary>
    /// Draws polyline.
    /// </summary>
    /// <param name="polyline">Array of polyline points.</param>
    /// <param name="color">Line color.</param>
    /// <param name="width">Line width.</param>
    /// <param name="style">Line style.</param>
    /// <param name="isClosed">Indicates isClosed polyline.</param>
    /// <param name="isCentered">Is line centered.</param>
    /// <param name="lineJoin">Line join type.</param>
    public override void DrawPolyline(PointF[] polyline, Color color, int width, LineStyle style, bool isClosed, bool isCentered, GrapeCity.ActiveReports.Drawing.LineJoin lineJoin)
    {
      // PreparePen gives null for an invisible line; in that case nothing is drawn and nothing is
      // registered.
      using (var pen = PreparePen(color, width, style, isCentered, GetLineJoin(lineJoin)))
      {
        if (pen == null)
          return;

        if (isClosed)
        {
          using (pen)
            this._g.DrawPolygon(pen, polyline);

          // A closed polyline registers the whole polygon area, not just its outline.
          if (this._drawingRegion != null)
          {
            using (var path = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
            {
              path.AddPolygon(polyline);
              this._drawingRegion.Union(path);
            }
          }
        }
        else
        {
          // Counts distinct points only, so a line whose points all coincide, or an array of one
          // point, is skipped without drawing or registering.
          if (polyline.Distinct().ToArray().Length < 2)
            return;

          using (pen)
          {
            // Polylines with more than 8125 points are stroked through a GraphicsPath instead of
            // DrawLines; the stroke is the same.
            if (polyline.Length <= 8125)
            {
              this._g.DrawLines(pen, polyline);
            }
            else
            {
              using (var path = new GraphicsPath())
              {
                path.AddLines(polyline);
                this._g.DrawPath(pen, path);
              }
            }

            if (this._drawingRegion != null)
            {
              using (var path = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
              {
                path.AddLines(polyline);

                // Widens the open line into a strip of fixed width 2, whatever the pen width, so
                // the region gets an area and not a zero-width line.
                path.Widen(2);
                this._drawingRegion.Union(path);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Draw line.
    /// </summary>
    /// <param name="p1">Start point.</param>
    /// <param name="p2">End point.</param>
    /// <param name="color">Line color.</param>
    public override void DrawLine(PointF p1, PointF p2, Color color)
    {
      // Uses a one-pixel default pen and never touches _drawingRegion, so lines drawn here are not
      // registered.
      using (var pen = new System.Drawing.Pen(color))
        this._g.DrawLine(pen, p1, p2);
    }

    /// <summary>
    /// Maps the chart join enum to the GDI+ one; any value outside the four cases falls back to
    /// Round.
    /// </summary>
    private static System.Drawing.Drawing2D.LineJoin GetLineJoin(GrapeCity.ActiveReports.Drawing.LineJoin lineJoin)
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
      }

      //shouldn't get here
      return System.Drawing.Drawing2D.LineJoin.Round;
    }

    /// <summary>
    /// Draws path.
    /// </summary>
    /// <param name="path">Path to draw.</param>
    /// <param name="color">Line color.</param>
    /// <param name="width">Line width.</param>
    /// <param name="style">Line style.</param>
    public override void DrawPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, Color color, int width, LineStyle style)
    {
      // Path strokes are always centered with round joins.
      using (var pen = PreparePen(color, width, style, true, System.Drawing.Drawing2D.LineJoin.Round))
      {
        if (pen == null)
          return;

        using (pen)
        {
          using (var gdiPath = path.ToGdi())
          {
            this._g.DrawPath(pen, gdiPath);
          }
        }

        // Registers the path as passed, not its widened stroke.
        this._drawingRegion?.Union(path);
      }
    }

    /// <summary>
    /// Fills path.
    /// </summary>
    /// <param name="path">Path to fill.</param>
    /// <param name="surroundPath">Surround path.</param>
    /// <param name="centerPoint">CenterPoint.</param>
    /// <param name="centerColor">Center color.</param>
    /// <param name="colors">Surround colors.</param>
    /// <param name="brushTransform">Brush transorm.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath surroundPath, PointF? centerPoint, Color centerColor, Color[] colors, Matrix3x2 brushTransform)
    {
      // Any exception while building or using the brush is swallowed, so the area may stay
      // unpainted but is still registered below.
      try
      {
        using (var gdiPath = surroundPath.ToGdi())
        {
          System.Drawing.Drawing2D.PathGradientBrush brush;
          using (brush = new System.Drawing.Drawing2D.PathGradientBrush(gdiPath))
          {
            // Without a center point, the brush keeps the center that GDI+ computes for
            // surroundPath.
            if (centerPoint.HasValue)
              brush.CenterPoint = centerPoint.Value;

            brush.CenterColor = centerColor;
            // The gradient geometry comes from surroundPath, while the painted area is path. Parts
            // of path outside surroundPath get the wrapped gradient.
            brush.SurroundColors = colors;
            // TileFlipXY mirrors the gradient in each repeat, so tiles meet without hard seams.
            brush.WrapMode = WrapMode.TileFlipXY;

            // An identity matrix would change nothing. A singular matrix (determinant 0) cannot be
            // applied to a brush, so the brush stays untransformed.
            if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
              brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);

            using (var gdiPath1 = path.ToGdi())
              this._g.FillPath(brush, gdiPath1);
          }
        }
      }
      catch (Exception)
      {
      }

      this._drawingRegion?.Union(path);
    }

    /// <summary>
    /// Fills path.
    /// </summary>
    /// <param name="path">Path to fill.</param>
    /// <param name="bounds">Gradient bounds.</param>
    /// <param name="colors">Colors array.</param>
    /// <param name="positions">Positions array.</param>
    /// <param name="angle">Angle ot rotate gradient.</param>
    /// <param name="brushTransform">Brush transorm.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, RectangleF bounds, Color[] colors, float[] positions, float angle, Matrix3x2 brushTransform)
    {
      try
      {
        // The first and last colors set the two-color gradient. When positions are given as well,
        // InterpolationColors replaces it with the full blend. For example, colors {Red, White,
        // Blue} with positions {0, 0.5, 1} run red to white at mid-bounds to blue, along angle.
        using (var brush = new LinearGradientBrush(bounds, colors[0], colors[colors.Length - 1], angle))
        {
          if (colors != null && positions != null)
          {
            // GDI+ rejects a blend whose positions do not match the colors or do not span 0 to 1;
            // the catch then leaves the path unfilled.
            brush.InterpolationColors = new ColorBlend
            {
              Colors = colors,
              Positions = positions
            };
          }

          // TileFlipXY mirrors the gradient beyond bounds instead of leaving the area outside it
          // blank.
          brush.WrapMode = WrapMode.TileFlipXY;

          // Identity and singular (determinant 0) transforms are skipped, as in the path-gradient
          // overload.
          if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
            brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);

          using (var gdiPath = path.ToGdi())
            this._g.FillPath(brush, gdiPath);
        }
      }
      catch (Exception)
      {
      }

      this._drawingRegion?.Union(path);
    }

    /// <summary>
    /// Fills path.
    /// </summary>
    /// <param name="path">Path to fill.</param>
    /// <param name="color">Color to fill path.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, Color color)
    {
      // A path with fewer than two distinct points is neither filled nor registered.
      if (path.PathPoints.Distinct().ToArray().Length < 2)
        return;

      using (var brush = new SolidBrush(color))
      {
        using (var gdiPath = path.ToGdi())
          this._g.FillPath(brush, gdiPath);
      }

      this._drawingRegion?.Union(path);
    }

    /// <summary>
    /// Fills path.
    /// </summary>
    /// <param name="path">Path to fill.</param>
    /// <param name="hatchStyle">Hatch style.</param>
    /// <param name="foreColor">Hatch color.</param>
    /// <param name="backColor">Hatch color.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.HatchStyle hatchStyle, Color foreColor, Color backColor)
    {
      // Numeric cast: each chart hatch value maps to the GDI+ HatchStyle with the same number.
      using (var brush = new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle)hatchStyle, foreColor, backColor))
      {
        using (var gdiPath = path.ToGdi())
          this._g.FillPath(brush, gdiPath);
      }

      this._drawingRegion?.Union(path);
    }

    /// <summary>
    /// Fills path.
    /// </summary>
    /// <param name="path">Path to fill.</param>
    /// <param name="image">Image used to fill.</param>
    /// <param name="repeat">Is repeat.</param>
    /// <param name="opacity">Opacity value.</param>
    /// <param name="brushTransform">Brush transform matrix.</param>
    public override void FillPath(GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath path, GrapeCity.ActiveReports.Chart.Drawing.Image image, bool repeat, float opacity, Matrix3x2 brushTransform)
    {
      // Decodes a new GDI+ image from the stored bytes on each call; it is disposed at the end of
      // this method.
      System.Drawing.Image gdiImage = image.ToGdi();

      // WMF images skip the opacity step, and so does any opacity of 1 or more.
      if ((image.RawFormat.Guid != ImageFormat.Wmf.Guid) && opacity < 1)
      {
        System.Drawing.Image tempImage = this.SetImageOpacity(gdiImage, opacity);
        // SetImageOpacity returns the input itself when it fails. Disposing only when a new bitmap
        // came back avoids disposing the image that is still about to be used.
        if (gdiImage != tempImage)
        {
          gdiImage.Dispose();
        }

        gdiImage = tempImage;
      }

      // The texture brush paints the image in its own pixel coordinates, moved only by
      // brushTransform.
      using (var brush = new TextureBrush(gdiImage))
      {
        // With repeat the image tiles; with Clamp it is painted once and the rest of the path
        // stays empty.
        brush.WrapMode = repeat ? WrapMode.Tile : WrapMode.Clamp;

        // Identity and singular (determinant 0) transforms are skipped, as in the gradient fills.
        if (!brushTransform.IsIdentity && brushTransform.GetDeterminant() != 0)
          brush.MultiplyTransform(brushTransform.ToMatrix(), MatrixOrder.Append);

        using (var gdiPath = path.ToGdi())
          this._g.FillPath(brush, gdiPath);
      }

      // Disposed after the brush built on it, whether it is the decoded image or the opacity copy.
      gdiImage.Dispose();

      this._drawingRegion?.Union(path);
    }

    /// <summary>
    /// Returns a new bitmap of the same size, redrawn through a color matrix whose alpha scale
    /// (Matrix33) is opacity. For example, 0.5 halves every pixel's alpha, so an opaque pixel ends
    /// at alpha 127 or 128. On any exception it returns the input unchanged, so callers compare
    /// references before disposing.
    /// </summary>
    private System.Drawing.Image SetImageOpacity(System.Drawing.Image image, float opacity)
    {
      try
      {
        Bitmap bmp = new Bitmap(image.Width, image.Height);
        using (Graphics gfx = Graphics.FromImage(bmp))
        {
          ColorMatrix matrix = new ColorMatrix();
          matrix.Matrix33 = opacity;
          ImageAttributes attributes = new ImageAttributes();
          attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
          // Copies the full source pixel rectangle onto the whole new bitmap at 1:1, applying the
          // attributes.
          gfx.DrawImage(image, new Rectangle(0, 0, bmp.Width, bmp.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
        }
        return bmp;
      }
      catch
      {
        return image;
      }
    }

    /// <summary>
    /// Push antialias mode to stack.
    /// </summary>
    /// <param name="mode">AA mode.</param>
    public override void PushAAMode(AntiAliasMode mode)
    {
      // Saves the current mode before switching, so pushes can nest and each pop restores the mode
      // before it.
      this._antiAliasModesStack.Push(this.AAMode);
      this.AAMode = mode;
    }

    /// <summary>
    /// Pops antialias mode from stack.
    /// </summary>
    public override void PopAAMode()
    {
      // Stack.Pop throws InvalidOperationException if no matching PushAAMode came before.
      this.AAMode = this._antiAliasModesStack.Pop();
    }

    /// <summary>
    /// The setter stores the value and applies it to the Graphics. A value outside the four cases
    /// is stored but leaves the Graphics settings as they were.
    /// </summary>
    private AntiAliasMode AAMode
    {
      get
      {
        return this._aaMode;
      }
      set
      {
        this._aaMode = value;
        switch (value)
        {
          case AntiAliasMode.None:
            this._g.SmoothingMode = SmoothingMode.None;
            this._g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            break;
          case AntiAliasMode.Graphics:
            this._g.SmoothingMode = SmoothingMode.AntiAlias;
            this._g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
            break;
          case AntiAliasMode.Text:
            this._g.SmoothingMode = SmoothingMode.None;
            this._g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            break;
          case AntiAliasMode.Both:
            this._g.SmoothingMode = SmoothingMode.AntiAlias;
            this._g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            break;
        }
      }
    }

    /// <summary>
    /// Measures text width and height.
    /// </summary>
    /// <param name="text">Text to measure.</param>
    /// <param name="textStyle">Text style.</param>
    public override SizeF MeasureText(string text, TextStyle textStyle)
    {
      return this.MeasureTextInternal(text, textStyle);
    }

    /// <summary>
    /// Measure text width using System.Drawing.Graphics.MeasureString.
    /// </summary>
    /// <param name="text">Text to measure.</param>
    /// <param name="textStyle">Text style.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private SizeF MeasureTextInternal(string text, TextStyle textStyle)
    {
      using (var sf = GetStringFormat(textStyle))
      using (var font = textStyle.Font.ToGdi())
      {
        var stringSize = this._g.MeasureString(text, font, textStyle.MaxWidth, sf);
        // Height is capped only when MaxHeight is non-zero: a measured height of 40 with MaxHeight
        // 30 returns 30.
        if (textStyle.MaxHeight != 0)
        {
          stringSize.Height = Math.Min(stringSize.Height, textStyle.MaxHeight);
        }

        return stringSize;
      }
    }

    /// <summary>
    /// Draws text.
    /// </summary>
    /// <param name="text">Text to draw.</param>
    /// <param name="textStyle">Text style.</param>
    /// <param name="bounds">Text bounds.</param>
    /// <param name="rotationAnchor">Rotation anchor.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override void DrawText(string text, TextStyle textStyle, RectangleF bounds, PointF rotationAnchor)
    {
      // Graphics.Transform returns a copy, so this saved matrix stays valid for restoring after
      // the rotation.
      Matrix savedTransform = this._g.Transform;
      Matrix matrix = null;
      if (textStyle.Angle != 0)
      {
        matrix = new Matrix();
        // Rotates by Angle degrees about rotationAnchor. Multiply uses the default Prepend order,
        // so the rotation acts on points before the existing transform.
        matrix.RotateAt(textStyle.Angle, rotationAnchor);
        Matrix newMatrix = savedTransform.Clone();
        newMatrix.Multiply(matrix);
        this._g.Transform = newMatrix;
      }

      this.DrawTextInternal(text, textStyle, bounds);

      if (this._drawingRegion != null)
      {
        using (var path = new GrapeCity.ActiveReports.Chart.Drawing.Drawing2D.GraphicsPath())
        {
          // Registers the layout rectangle, not the measured text. It is turned by the same
          // rotation but not by the Graphics' existing transform.
          path.AddRectangle(bounds);
          if (matrix != null)
            path.Transform(matrix.ToMatrix3x2());

          this._drawingRegion.Union(path);
        }
      }

      // The transform is restored only when it was changed, i.e. for non-zero angles.
      if (matrix != null)
        this._g.Transform = savedTransform;
    }

    /// <summary>
    /// Draws text.
    /// </summary>
    /// <param name="text">Text to draw.</param>
    /// <param name="textStyle">Text style.</param>
    /// <param name="bounds">Text bounds.</param>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected virtual void DrawTextInternal(string text, TextStyle textStyle, RectangleF bounds)
    {
      // Makes a new brush, format and font on each call and disposes them; subclasses may override
      // this to draw text differently.
      using (Brush brush = new SolidBrush(textStyle.Color))
      using (var sf = GetStringFormat(textStyle))
      using (var font = textStyle.Font.ToGdi())
      {
        this._g.DrawString(text, font, brush, bounds, sf);
      }
    }

    /// <summary>
    /// Builds the flags from zero, so StringFormat's default flags are replaced. An Align value
    /// outside the three cases keeps the default Near alignment.
    /// </summary>
    private static StringFormat GetStringFormat(TextStyle textStyle)
    {
      var sf = new StringFormat();

      var sFlags = (StringFormatFlags)0;
      switch (textStyle.Align)
      {
        case TextAlign.Center:
          sf.Alignment = StringAlignment.Center;
          break;
        case TextAlign.Left:
          sf.Alignment = StringAlignment.Near;
          break;
        case TextAlign.Right:
          sf.Alignment = StringAlignment.Far;
          break;
      }

      if (textStyle.IsVertical)
      {
        sFlags |= StringFormatFlags.DirectionVertical;
      }

      if (textStyle.MaxWidth == 0 && textStyle.MaxHeight == 0)
      {
        // With neither size limit set, NoClip lets text extend past bounds instead of being cut
        // off.
        sFlags |= StringFormatFlags.NoClip;
      }

      sf.FormatFlags = sFlags;
      return sf;
    }

    /// <summary>
    /// Begin registered draw procedure.
    /// </summary>
    public override void RegisteredDrawStart()
    {
      // Starts collecting: from here on, each draw or fill unions its shape into this region.
      this._drawingRegion = new GrapeCity.ActiveReports.Chart.Drawing.Region();
    }

    /// <summary>
    /// Finishes registered draw procedure and gets accumulated region and bounds.
    /// </summary>
    /// <param name="region">Drawing region.</param>
    /// <param name="bounds">Drawing bounds.</param>
    public override void RegisteredDrawEnd(out GrapeCity.ActiveReports.Chart.Drawing.Region region, out RectangleF bounds)
    {
      // Without a preceding RegisteredDrawStart, the outputs are null and RectangleF.Empty.
      region = null;
      bounds = RectangleF.Empty;

      if (this._drawingRegion == null)
        return;

      // The caller receives a clone it owns. The internal region is then disposed and cleared, so
      // later draws are not registered until the next start.
      region = this._drawingRegion.Clone();
      bounds = this._drawingRegion.GetBounds();
      this._drawingRegion.Dispose();
      this._drawingRegion = null;
    }

    /// <summary>
    /// Returns null when style is None, width is 0, or the color's alpha equals Transparent's,
    /// since such a line would not show. Otherwise the caller owns and disposes the pen.
    /// </summary>
    private static Pen PreparePen(Color color, int width, LineStyle style, bool isCentered, System.Drawing.Drawing2D.LineJoin lineJoin)
    {
      if (style == LineStyle.None || width == 0 || color.A == Color.Transparent.A)
      {
        return null;
      }

      var pen = new Pen(color, width) { LineJoin = lineJoin };

      if (style == LineStyle.Solid)
      {
        pen.DashStyle = DashStyle.Solid;
      }
      else
      {
        // GDI+ scales dash lengths by the pen width: Dash {5, 1} at width 2 draws 10 units on,
        // then 2 off.
        pen.DashPattern = GetDashArray(style);
      }

      if (!isCentered)
      {
        // Inset keeps the stroke inside the edge of a closed shape instead of straddling it.
        pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
      }

      return pen;
    }

    /// <summary>
    /// Returns alternating on and off lengths; None and Solid give null, and any other style
    /// throws.
    /// </summary>
    private static float[] GetDashArray(LineStyle style)
    {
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
          throw new Exception("invalid line style");
      }
    }
  }
}

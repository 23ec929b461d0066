/*
 * Measures and paints a map title box. Measure returns the text's bounding size after rotation;
 * for a docked title it stretches that size to the available width at top and bottom positions, or
 * to the available height at left and right ones. Render draws, in order, the shadow, backdrop,
 * text and border inside an interactive area tied to the title's action. An unset (NaN) angle
 * falls back to a default that depends on the position, and the style's alignment strings are
 * parsed into private enums.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal;

using System;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

internal sealed class MapTitleElement : IMapMeasurableElement
{
  private readonly IMapTitle title;

  public MapTitleElement(IMapTitle title)
  {
    if (title == null)
      throw new ArgumentNullException(nameof (title));
    this.title = title;
  }

  private IStyle TitleStyle => this.title.Style;

  private string TitleText => this.title.Text;

  /// <summary>
  /// Left and right positions count as vertical, which decides the axis a docked title fills.
  /// </summary>
  private bool IsVertical
  {
    get
    {
      switch (this.title.Position)
      {
        case MapPosition.LeftTop:
        case MapPosition.LeftCenter:
        case MapPosition.LeftBottom:
        case MapPosition.RightTop:
        case MapPosition.RightCenter:
        case MapPosition.RightBottom:
          return true;
        default:
          return false;
      }
    }
  }

  public SizeF Measure(ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, SizeF availableSize)
  {
    if (string.IsNullOrEmpty(this.TitleText))
      return new SizeF(0.0f, 0.0f);
    SizeF textSize = this.TitleStyle.MeasureString(metricsProvider, this.TitleText);
    float width = textSize.Width;
    float height = textSize.Height;
    // Angles within 0.1 degrees of zero are treated as unrotated. Otherwise the size becomes the
    // bounding box of the turned text, so 100 by 20 at 90 degrees becomes 20 wide and 100 high.
    if (Math.Abs(this.ResolveAngle(this.title.Angle) - 0.0) > 0.10000000149011612)
    {
      double radians = -this.ResolveAngle(this.title.Angle) * Math.PI / 180.0,
             rotatedHeight = Math.Abs((double) width * Math.Sin(radians)) + Math.Abs((double) height * Math.Cos(radians)),
             rotatedWidth = Math.Abs((double) width * Math.Cos(radians)) + Math.Abs((double) height * Math.Sin(radians));
      height = (float) rotatedHeight;
      width = (float) rotatedWidth;
    }
    return !this.title.IsDocked() ? new SizeF(width, height) : (!this.IsVertical ? new SizeF(availableSize.Width, height) : new SizeF(width, availableSize.Height));
  }

  public void Render(IMapRenderDevice device, RectangleF bounds)
  {
    MapTitleElement.TitleRenderContext context = new MapTitleElement.TitleRenderContext();
    context.device = device;
    context.owner = this;
    IDrawingCanvas canvas = context.device.Canvas;
    // The border is painted after the text so it stays on top. The context object lets the text be
    // measured only when the rotated path asks for it.
    using (context.device.TrackInteractiveArea((object) this.title, GrapeCity.ActiveReports.Rendering.Components.Map.Map.ResolveElementAction(this.title).IsActionEmpty(), bounds))
    {
      canvas.RenderShadow(this.TitleStyle, bounds, this.title.ShadowIntensity);
      canvas.RenderBackdrop(this.TitleStyle, bounds);
      Func<SizeF> measureText = new Func<SizeF>(context.MeasureText);
      this.DrawText(canvas, bounds, measureText);
      canvas.RenderBorder(this.TitleStyle, bounds);
    }
  }

  private void DrawText(IDrawingCanvas canvas, RectangleF bounds, Func<SizeF> measureText)
  {
    using (BrushEx brush = canvas.CreateSolidBrush(this.TitleStyle.Color.ToColor()))
    {
      FontInfo font = this.TitleStyle.CreateFontInfo();
      StringFormatEx format = new StringFormatEx()
      {
        Alignment = MapTitleElement.ToStringAlignment(this.title.Style.TextAlign),
        LineAlignment = MapTitleElement.ToLineAlignment(this.title.Style.VerticalAlign),
        WrapMode = Converters.WrapModeFromString(this.TitleStyle.WrapMode)
      };
      if (Math.Abs(this.ResolveAngle(this.title.Angle) - 0.0) > 0.10000000149011612)
      {
        try
        {
          // State is pushed so that PopState in finally undoes the rotation transform, even though
          // this branch returns early.
          canvas.PushState();
          SizeF textSize = measureText();
          // The rotation matrix is built from the full bounds before they shrink to the measured
          // text size, and it is multiplied ahead of the current canvas transform.
          Matrix3x2 rotation = RenderHelpers2.GetTextRotationMatrix((float) -this.ResolveAngle(this.title.Angle), format.Alignment, format.LineAlignment, new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height), textSize, this.IsVertical);
          bounds.Width = textSize.Width;
          bounds.Height = textSize.Height;
          this.DrawTextShadow(canvas, font, bounds, format);
          canvas.Transform = Matrix3x2.Multiply(rotation, (Matrix3x2) canvas.Transform);
          canvas.DrawString(this.TitleText, font, brush, bounds, format);
          return;
        }
        finally
        {
          canvas.PopState();
        }
      }
      this.DrawTextShadow(canvas, font, bounds, format);
      canvas.DrawString(this.TitleText, font, brush, bounds, format);
    }
  }

  private void DrawTextShadow(IDrawingCanvas canvas, FontInfo font, RectangleF bounds, StringFormatEx format)
  {
    // The offset is in twips, and zero or negative means no text shadow. Alpha scales the
    // ShadowIntensity percentage to 0..255, so 50 gives 127. Because bounds is a struct copy, the
    // offset does not move the caller's text.
    float offset = this.title.TextShadowOffset.ToTwips();
    if ((double) offset <= 0.0)
      return;
    Color shadowColor = Color.FromArgb((int) (byte) ((double) this.title.ShadowIntensity * (double) byte.MaxValue / 100.0), 0, 0, 0);
    using (BrushEx shadowBrush = canvas.CreateSolidBrush(shadowColor))
    {
      bounds.Offset(offset, offset);
      canvas.DrawString(this.TitleText, font, (BrushEx) shadowBrush, bounds, format);
    }
  }

  /// <summary>
  /// NaN means no angle was set.
  /// </summary>
  private double ResolveAngle(double angle) => double.IsNaN(angle) ? MapTitleElement.GetDefaultAngle(this.title.Position) : angle;

  /// <summary>
  /// Left positions default to 270 degrees, right ones to 90, and top and bottom ones to 0; any
  /// other position throws.
  /// </summary>
  private static double GetDefaultAngle(MapPosition position)
  {
    switch (position)
    {
      case MapPosition.TopLeft:
      case MapPosition.TopCenter:
      case MapPosition.TopRight:
      case MapPosition.BottomLeft:
      case MapPosition.BottomCenter:
      case MapPosition.BottomRight:
        return 0.0;
      case MapPosition.LeftTop:
      case MapPosition.LeftCenter:
      case MapPosition.LeftBottom:
        return 270.0;
      case MapPosition.RightTop:
      case MapPosition.RightCenter:
      case MapPosition.RightBottom:
        return 90.0;
      default:
        throw new ArgumentOutOfRangeException(nameof (position));
    }
  }

  /// <summary>
  /// Parsing is case-insensitive, and an unknown value throws. Left maps to Near, Right to Far, and
  /// Center, General and Justify all map to Center.
  /// </summary>
  private static StringAlignmentEx ToStringAlignment(string value)
  {
    MapTitleElement.TextAlign align = (MapTitleElement.TextAlign) Enum.Parse(typeof (MapTitleElement.TextAlign), value, true);
    if (align == MapTitleElement.TextAlign.Left)
      return StringAlignmentEx.Near;
    return align != MapTitleElement.TextAlign.Right ? StringAlignmentEx.Center : StringAlignmentEx.Far;
  }

  /// <summary>
  /// Top maps to Near, Bottom to Far and Middle to Center; unknown values throw from Enum.Parse.
  /// </summary>
  private static StringLineAlignmentEx ToLineAlignment(string value)
  {
    MapTitleElement.LineAlign align = (MapTitleElement.LineAlign) Enum.Parse(typeof (MapTitleElement.LineAlign), value, true);
    if (align == MapTitleElement.LineAlign.Top)
      return StringLineAlignmentEx.Near;
    return align != MapTitleElement.LineAlign.Bottom ? StringLineAlignmentEx.Center : StringLineAlignmentEx.Far;
  }

  /// <summary>
  /// Member names must match the style's alignment strings, since those strings are parsed by name.
  /// </summary>
  private enum LineAlign
  {
    Top,
    Middle,
    Bottom,
  }

  private enum TextAlign
  {
    Left,
    Center,
    Right,
    General,
    Justify,
  }

  /// <summary>
  /// Holds the device and owner so that MeasureText can serve as the delegate passed to DrawText.
  /// It returns an empty size when the device has no text metrics provider.
  /// </summary>
  private sealed class TitleRenderContext
  {
    public IMapRenderDevice device;
    public MapTitleElement owner;

    internal SizeF MeasureText()
    {
      ITextMetricsProvider metricsProvider = this.device.TextMetricsProvider;
      return metricsProvider != null ? this.owner.TitleStyle.MeasureString(metricsProvider, this.owner.TitleText) : SizeF.Empty;
    }
  }
}

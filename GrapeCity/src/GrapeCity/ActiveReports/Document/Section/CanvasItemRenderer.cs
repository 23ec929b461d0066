using GrapeCity.ActiveReports.Core.Document;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section
{
  /// <summary>
  /// Represents a utility that supplies the DeviceInfo, RenderState, and conversion methods
  /// useful to subsequent CanvasItemRenderers. This serves as a base class for renderers.
  /// </summary>
  public class CanvasItemRenderer : ICanvasItemRenderer
  {
    /// <summary>
    /// Represents the page containing the canvas items to be rendered.
    /// </summary>
    protected GrapeCity.ActiveReports.Core.Document.Page Page;

    /// <summary>
    /// Represents the device that's being rendered to.
    /// </summary>
    public DeviceInfo DeviceInfo;

    /// <summary>
    /// Represent the render state information
    /// </summary>
    public RenderState State { get; protected set; }

    /// <summary>
    /// Method which is called before rendering a page.
    /// It sets the current page and clears the rendering state.
    /// </summary>
    /// <param name="page">The page containing canvas items to be rendered.</param>
    public virtual void BeginPage(GrapeCity.ActiveReports.Core.Document.Page page)
    {
      Page = page;
      // A fresh state for each page means alignment, fonts and pens never carry over from the
      // previous page.
      State = new RenderState();
    }

    /// <summary>
    /// Method which is called after rendering a page.
    /// It clears the current page.
    /// </summary>
    public virtual void EndPage()
    {
      // Page is null between pages, so a SelectFont item rendered outside BeginPage and EndPage
      // would throw.
      Page = null;
    }

    /// <summary>
    /// Renders a single canvas item.
    /// </summary>
    /// <param name="item">The item to be rendered.</param>
    public virtual void Render(CanvasItem item)
    {
      // Each state item changes the state used by items that follow, so render order within a page
      // matters.
      switch (item)
      {
        case ForeColor fc:
          State.ForeColor = fc.Color;
          break;
        case BackColor bc:
          State.BackColor = bc.Color;
          break;
        case TextAngle ta:
          State.TextAngle = ta.Angle;
          break;
        case Align al:
          switch (al.Type)
          {
            case CanvasType.AlignLeft:
              State.TextAlignment = TextAlignment.Left;
              break;
            case CanvasType.AlignCenter:
              State.TextAlignment = TextAlignment.Center;
              break;
            case CanvasType.AlignRight:
              State.TextAlignment = TextAlignment.Right;
              break;
            case CanvasType.AlignJustify:
              State.TextAlignment = TextAlignment.Justify;
              // Plain justify resets the justify mode to Auto, replacing any earlier distribute
              // mode.
              State.TextJustify = TextJustify.Auto;
              break;
            case CanvasType.AlignTop:
              State.VerticalTextAlignment = VerticalTextAlignment.Top;
              break;
            case CanvasType.AlignMiddle:
              State.VerticalTextAlignment = VerticalTextAlignment.Middle;
              break;
            case CanvasType.AlignBottom:
              State.VerticalTextAlignment = VerticalTextAlignment.Bottom;
              break;
            case CanvasType.JustifyDistribute:
              State.TextAlignment = TextAlignment.Justify;
              State.TextJustify = TextJustify.Distribute;
              break;
            case CanvasType.JustifyDistributeAllLines:
              State.TextAlignment = TextAlignment.Justify;
              State.TextJustify = TextJustify.DistributeAllLines;
              break;
            case CanvasType.TextAngle:
              break;
            default:
              break;

          }
          break;
        case RTL rt:
          // Any RTL item whose type is not RightToLeft switches right-to-left off.
          State.RightToLeft = rt.Type == CanvasType.RightToLeft;
          break;
        case BackStyle bs:
          State.BackStyleTransparent = CanvasType.BackStyleTransparent == bs.Type;
          break;
        case WordWrap ww:
          switch (ww.Type)
          {
            case CanvasType.WordWrapOn:
              State.WrapMode = WrapMode.WordWrap;
              break;
            case CanvasType.WordWrapOff:
              State.WrapMode = WrapMode.NoWrap;
              break;
          }
          break;
        case WrapModeItem wm:
          State.WrapMode = wm.Mode;
          State.EnableKinsoku = wm.Kinsoku;
          break;
        case SelectFont sf:
          State.CurrentFontIndex = sf.FontIndex;
          // The font index refers to the page's font table, so the index must be valid for the
          // current page.
          State.Font = Page.Fonts[State.CurrentFontIndex];
          break;
        case VerticalText vt:
          State.VerticalText = vt.IsVerticalText;
          break;
        case PenStyle ps:
          State.PenStyle = ps.Style;
          State.PenStyleTransparent = ps.Style == PenStyles.Transparent;
          break;
        case PenWidth pw:
          State.PenThickness = pw.PenThickness;
          break;
        case SetCharacterSpacing cs:
          State.CharacterSpacing = cs.CharacterSpacing;
          break;
        case SetScaleX sx:
          State.ScaleX = sx.ScaleX;
          break;
        case SetLineSpacing ls:
          State.LineSpacing = ls.LineSpacing;
          break;
        case SetPadding sp:
          State.Padding = sp.Padding;
          break;
        case TextRenderHintItem th:
          State.TextRenderingHint = th.Hint;
          break;
        case TabStopsItem t:
          State.TabStops = t.TabStops;
          break;
          default:
          break;
      }
    }

    /// <summary>
    /// Converts a float value in device pixels to a value in inches.
    /// </summary>
    /// <param name="value">The value in device pixels to be converted.</param>
    /// <returns>A converted value in inches.</returns>
    protected float DeviceXToInches(float value)
    {
      return value / DeviceInfo.DpiX;
    }

    /// <summary>
    /// Converts a float value in inches to a value in device pixels by multiplying it by DeviceInfo.DpiX.
    /// </summary>
    /// <param name="value">The value in inches to be converted.</param>
    /// <returns>A converted value in device pixels.</returns>
    protected float InchesToDeviceX(float value)
    {
      return value * DeviceInfo.DpiX;
    }

    /// <summary>
    /// Converts a float value in inches to a value in device pixels by multiplying it by DeviceInfo.DpiY.
    /// </summary>
    /// <param name="value">The value in inches to be converted.</param>
    /// <returns>A converted value in device pixels.</returns>
    protected float InchesToDeviceY(float value)
    {
      return value * DeviceInfo.DpiY;
    }

    /// <summary>
    /// Converts a SizeF object in inches to a SizeF object in device pixels by using DpiX and DpiY.
    /// </summary>
    /// <param name="value">The value in inches to be converted.</param>
    /// <returns>A converted value in device pixels.</returns>
    protected SizeF InchesToDevice(SizeF value)
    {
      return new SizeF( InchesToDeviceX( value.Width ), InchesToDeviceY( value.Height ) );
    }

    /// <summary>
    /// Converts a PointF object in inches to a PointF object in device pixels by using DpiX and DpiY.
    /// </summary>
    /// <param name="value">The value in inches to be converted.</param>
    /// <returns>A converted value in device pixels.</returns>
    protected PointF InchesToDevice(PointF value)
    {
      return new PointF( InchesToDeviceX( value.X ), InchesToDeviceY( value.Y ) );
    }

    /// <summary>
    /// Converts a RectangleF object in inches to device pixels, taking into account the padding of the given state
    /// (the state an item was rendered with).
    /// </summary>
    public RectangleF InchesToDevice(RectangleF value, RenderState state)
    {
      RectangleF rectangle = new RectangleF( InchesToDeviceX( value.X ), InchesToDeviceY( value.Y ), InchesToDeviceX( value.Width ), InchesToDeviceY( value.Height ) );
      rectangle.X += state.Padding.Left * DeviceInfo.DpiX / 72f;
      rectangle.Y += state.Padding.Top * DeviceInfo.DpiX / 72f;
      rectangle.Width -= state.Padding.Horizontal * DeviceInfo.DpiX / 72f;
      rectangle.Height -= state.Padding.Vertical * DeviceInfo.DpiX / 72f;
      return rectangle;
    }

    /// <summary>
    /// Converts a RectangleF object in inches to a RectangleF object in device pixels, taking into account the current padding.
    /// </summary>
    /// <param name="value">The value in inches to be converted.</param>
    /// <returns>A converted value in device pixels adjusted for padding.</returns>
    protected RectangleF InchesToDevice(RectangleF value)
    {
      RectangleF rectangle = new RectangleF( InchesToDeviceX( value.X ), InchesToDeviceY( value.Y ), InchesToDeviceX( value.Width ), InchesToDeviceY( value.Height ) );
      // Padding is in points, 72 to an inch, so at 96 DPI a 9-point left padding adds 12 pixels.
      // The vertical edges use the horizontal DPI as well.
      rectangle.X += State.Padding.Left * DeviceInfo.DpiX / 72f;
      rectangle.Y += State.Padding.Top * DeviceInfo.DpiX / 72f;
      // Horizontal and Vertical include both sides, so the size shrinks by the total of both
      // paddings.
      rectangle.Width -= State.Padding.Horizontal * DeviceInfo.DpiX / 72f;
      rectangle.Height -= State.Padding.Vertical * DeviceInfo.DpiX / 72f;
      return rectangle;
    }

    /// <summary>
    /// Resets the renderer state.
    /// </summary>
    protected void Reset()
    {
      State = new RenderState();
    }
  }
}

/*
 * Draws report canvas items onto a GcGraphics surface. Render is called once per item: it consults
 * the BeforeItemStart hook, lets the base class update the shared State, then dispatches on the
 * item's runtime type to shape, image, SVG, table, border, input-field and text drawing code, and
 * finally calls OnItemEnd. Drawing reads pen, brush, font and alignment from State and converts
 * item bounds with InchesToDevice. Images and SVG documents are cached by each item's InnerKey, so
 * repeated items decode their data once. Clip regions live on two stacks that IntersectClip and
 * ClipRect items grow and unwind, and Reset (also run by EndPage) empties. Text goes through
 * GcTextLayoutService layouts and DrawTextLayoutWithClip, which clips overflowing or rotated text
 * and builds the rotation transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Numerics;
using System.Text;
using GrapeCity.ActiveReports.Core.Document.JaldaFen.Table;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Core.Document.Utility;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using ScriptObject = GrapeCity.Documents.Text.ScriptObject;
using StyleVariation = GrapeCity.Documents.Text.StyleVariation;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Core.Document.Drawing.Emf.Records;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using Pen = GrapeCity.Documents.Drawing.Pen;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;

namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
  /// <summary>
  /// The <see cref="Section.CanvasItemRenderer"/> object provides a dedicated interface for rendering 
  /// <see cref="Section.CanvasItem">CanvasItem</see> objects on the specified <see cref="Section.CanvasSink"/>.
  /// </summary>
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class GcCanvasItemRenderer : CanvasItemRenderer
  {
    /// <summary>
    /// Formats passed to ConvertImageData in GetImageStream; image data is converted to one of
    /// these before ToGcImage decodes it.
    /// </summary>
    private static readonly ImageFormat[] _allowedFormats = new[]
    {
      ImageFormat.Png,
      ImageFormat.Jpeg,
      ImageFormat.Bmp,
      ImageFormat.Gif,
      ImageFormat.Tiff,
      ImageFormat.Svg
    };
    /// <summary>
    /// Corner sizes at or below this value, in device units, are treated as zero by
    /// CreateRoundRectPath, which then draws a sharp corner instead of a curve.
    /// </summary>
    private const float Precision = 0.01f;
    private const int PointsPerInch = 72;
    /// <summary>
    /// Decoded images keyed by an item's InnerKey. ResourcedCanvasItem rendering checks here first
    /// and writes every newly obtained image back under the same key.
    /// </summary>
    private readonly IDictionary<int, IImage> _images;
    /// <summary>
    /// Disposable resources keyed by InnerKey, holding both images and parsed SVG documents. When
    /// the caller supplies this dictionary through RendererSettings, its entries outlive this
    /// renderer.
    /// </summary>
    private readonly IDictionary<int, IDisposable> _resources;
    /// <summary>
    /// Wraps the caller's font factory so a null factory still yields null font collections and a
    /// None fallback scope, and so WithEudc has somewhere to be stored.
    /// </summary>
    private readonly FontsFactoryWrapper _fontCache;
    private readonly LineBreakingAlgorithm _lineBreaking;
    /// <summary>
    /// Created on the first read of TextLayoutService and kept from then on.
    /// </summary>
    private ITextLayoutService _textLayoutService;

    /// <summary>
    /// Gets the graphics object used to render the items.
    /// </summary>
    protected GcGraphics Graphics { get; }
    /// <summary>
    /// Receives a link target and its device-space rectangle for image links and text links. It may
    /// be null, so every call uses ?.Invoke.
    /// </summary>
    private Action<string, RectangleF> OnLink { get; }
    private IDocumentFontsFactory FontCache => _fontCache;

    /// <summary>
    /// Gets or sets value that allows to disable the using of the Microsoft PhagsPa font.
    /// </summary> 
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool WithEudc
    {
      // Stored on the wrapper; a service already created by TextLayoutService keeps the value it
      // was built with.
      get => _fontCache.WithEudc;
      set => _fontCache.WithEudc = value;
    }

    /// <summary>
    /// Gets the <see cref="ITextLayoutService" />.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public ITextLayoutService TextLayoutService
    {
      // Built lazily from the current DeviceInfo, FontStyleEmulation and WithEudc values; changing
      // those properties afterwards does not rebuild the cached service.
      get =>
        _textLayoutService ?? (_textLayoutService =
          new GcTextLayoutService(DeviceInfo, FontCache, _lineBreaking, FontStyleEmulation, WithEudc, true));
    }

    /// <summary>
    /// Gets or sets a value indicating whether the font style emulation is used.
    /// If false, then it uses a font that can cover the specified font style; if false and there is no font with specified font style, then it uses the regular font.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool FontStyleEmulation { get; set; } = true;

    /// <summary>
    /// Gets the delegate that is called before any <see cref="Section.CanvasItem">CanvasItem</see> is rendered.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete("Do not use this property, use BeforeItemStart instead")]
    public Action<CanvasItem> OnItemStart
    {
      // The getter adapts BeforeItemStart into an action that ignores its result, or returns null
      // when no hook is set.
      get => BeforeItemStart != null ? item => { _ = BeforeItemStart(item, State); } : (Action<CanvasItem>) null;
      // The setter replaces BeforeItemStart with a wrapper that runs the action and always returns
      // false, so normal rendering still follows.
      set => BeforeItemStart = (item, state) => { value(item); return false; };
    }

    /// <summary>
    /// Gets the delegate that is called before any <see cref="Section.CanvasItem">CanvasItem</see> is rendered.
    /// Return True to override original rendering behavior with your own or False to continue renderering as before.
    /// </summary>        
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public Func<CanvasItem, RenderState, bool> BeforeItemStart { get; set; }

    /// <summary>
    /// Gets the delegate that is called after each <see cref="Section.CanvasItem">CanvasItem</see> is rendered.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public Action<CanvasItem> OnItemEnd { get; set; }

    /// <summary>
    /// Indicates whether to convert black and white bitmaps into bilevel bitmaps.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool ConvertToOpaque { get; set; }

    /// <summary>
    /// Gets or sets the value that indicates whether to use control styles or not.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool UseHyperLinkSettings { get; set; } = true;

    /// <summary>
    /// Gets or sets whether to allow (true) or disallow (false) to use the IVS characters to describe the font rendering.
    /// Use IVS character control to disallow when there is a strict limitation in the performance, the illegal IVS character could lead to crash or severe performance downgrade.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool AllowIvs { get; set; } = true;

    /// <summary>
    /// State.TextAngle is divided by 10 and then used as degrees by DrawTextLayoutWithClip: 900
    /// becomes 90, and integer division drops any remainder, so 905 also becomes 90.
    /// </summary>
    private int TextAngle => State.TextAngle / 10;
    /// <summary>
    /// Clamps the pen width to at least 1, so a zero or negative State.PenThickness still draws a
    /// visible stroke.
    /// </summary>
    private short PenThickness => Math.Max((short) 1, State.PenThickness);

    /// <summary>
    /// Initializes a new instance of the <see cref="GcCanvasItemRenderer"/> class.
    /// </summary>
    /// <param name="graphics">The graphics object used to render the CanvasItem objects.</param>
    /// <param name="images">The dictionary used to store the images.</param>
    /// <param name="onLink">The on link callback.</param>
    /// <param name="fontCache">The <see cref="IDocumentFontsFactory"/>.</param>
    [Obsolete("Please don't forget to specify word breaking")]
    public GcCanvasItemRenderer(GcGraphics graphics, IDictionary<int, IImage> images, Action<string, RectangleF> onLink,
      IDocumentFontsFactory fontCache)
      : this(graphics, fontCache, new RendererSettings
      {
        Images = images,
        OnLink = onLink
      })
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GcCanvasItemRenderer"/> class.
    /// </summary>
    /// <param name="graphics">The graphics object used to render the CanvasItem objects.</param>
    /// <param name="fontCache">The <see cref="IDocumentFontsFactory"/>.</param>
    /// <param name="settings">The renderer settings.</param>
    public GcCanvasItemRenderer(GcGraphics graphics, IDocumentFontsFactory fontCache,
      RendererSettings settings)
    {
      // The image and resource dictionaries fall back to fresh empty ones when settings leaves
      // them null, and the caches then live only as long as this renderer.
      _lineBreaking = settings.LineBreaking;
      _fontCache = new FontsFactoryWrapper(fontCache);
      _images = settings.Images ?? new Dictionary<int, IImage>();
      _resources = settings.Resources ?? new Dictionary<int, IDisposable>();
      // Graphics is the only argument checked for null; fontCache and every field of settings may
      // be null.
      Graphics = graphics ?? throw new ArgumentNullException(nameof(graphics));

      // Both DPI values come from the single graphics resolution, so device units have the same
      // size along X and Y.
      DeviceInfo = new DeviceInfo(graphics.Resolution, graphics.Resolution, 1);
      OnLink = settings.OnLink;
    }

    /// <summary>
    /// Gets a <see cref="MemoryStream"/> for give <see cref="ResourcedCanvasItem"/>.
    /// </summary>
    /// <param name="rci">The <see cref="ResourcedCanvasItem"/>.</param>
    /// <returns>The <see cref="MemoryStream"/>.</returns>
    protected virtual MemoryStream GetImageStream(ResourcedCanvasItem rci)
    {
      // Asks the item to convert its stored image data to one of _allowedFormats and returns the
      // resulting stream. The caller disposes it after ToGcImage has read it.
      return rci.ConvertImageData(_allowedFormats, false).MemoryStream;
    }
    
    /// <summary>
    /// Converts the given image <see cref="MemoryStream"/> into <see cref="IImage"/>.
    /// </summary>
    /// <param name="ms">The <see cref="MemoryStream"/> containing image data.</param>
    /// <returns>The resulting <see cref="IImage"/>.</returns>
    protected virtual IImage ToGcImage(MemoryStream ms)
    {
      // The stream is read from its start, wherever its producer left the position.
      ms.Position = 0;
      // EXIF orientation is applied right after loading, so the bitmap is upright before any
      // colour processing.
      var bitmap = ImageHelpers.ApplyExifOrientation(ImageHelpers.LoadBitmap(ms));
      if (ConvertToOpaque)
      {
        // With ConvertToOpaque set, transparency is flattened onto white before the
        // black-and-white test, so transparent pixels count as white there.
        bitmap.ConvertToOpaque(Color.White);
      }

      if (bitmap.IsBlackAndWhite())
      {
        // A black-and-white bitmap is converted to a bilevel bitmap built from its red channel.
        // The source bitmap is disposed because only the converted one is returned and cached.
        var bilevelBitmap = bitmap.ToBilevelBitmap(ColorChannel.Red, false, false);
        bitmap.Dispose();
        return bilevelBitmap;
      }

      return bitmap;
    }

    /// <summary>
    /// Scales a thickness by DpiY / 144: at 144 DPI a value of 2 stays 2, at 72 DPI it becomes 1,
    /// and at 288 DPI it becomes 4.
    /// </summary>
    private float ToDeviceThickness(float thickness) => thickness * DeviceInfo.DpiY / 144f;

    /// <summary>
    /// The enum values 0 to 3 are cast to int and used as indexes into Border.LineStyleOfEdges,
    /// ColorOfEdges and PenStyle.
    /// </summary>
    private enum BorderEdges
    {
      Top,
      Left,
      Right,
      Bottom
    }

    /// <summary>
    /// Draws the top or bottom edge of a Border from X1 to X2 at height X1.Y; X2.Y is not read. It
    /// returns early when the edge style is None.
    /// </summary>
    private void RenderHorizontalBorder(Border border, float penWidth, PointF X1, PointF X2, BorderEdges borderEdge)
    {
      if (border.LineStyleOfEdges[(int)borderEdge] == BorderLineStyle.None)
      {
        return;
      }
      var pageScale = DeviceInfo.PageScale;
      Pen pen;
      // An edge with no colour and a solid style gets a black pen; any other combination uses the
      // edge colour and the edge's dash style.
      if (border.ColorOfEdges((int)borderEdge) == Color.Empty &&
        border.LineStyleOfEdges[(int)borderEdge] == BorderLineStyle.Solid)
      {
        pen = new Pen(Color.Black);
      }
      else
      {
        pen = new Pen(border.ColorOfEdges((int)borderEdge))
          { DashStyle = border.PenStyle((int)borderEdge).ToGcDoc(), };
      }
      // A non-positive width selects the default width of the edge's line style; an explicit width
      // is first divided by the page scale. Both results then pass through ToDeviceThickness.
      penWidth = penWidth <= 0
        ? Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)borderEdge], pageScale)
        : penWidth / pageScale;
      pen.Width = ToDeviceThickness(penWidth);
      pen.LineCap = PenLineCap.Flat;
      var penWidthTrim = 0f;
      // When the right edge is drawn and this pen is wider than the right edge's style width, the
      // line stops one unit short of X2.
      if (border.LineStyleOfEdges[(int)BorderEdges.Right] != BorderLineStyle.None
        && pen.Width != Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Right], pageScale)
        && pen.Width > Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Right], pageScale)
      )
      {
        penWidthTrim = -1;
      }
      var penWidthAdd = 0f;
      // Likewise, the line starts one unit after X1 when the left edge is drawn and this pen is
      // wider than the left edge's style width.
      if (border.LineStyleOfEdges[(int)BorderEdges.Left] != BorderLineStyle.None &&
          pen.Width > Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Left], pageScale))
      {
        penWidthAdd = 1;  
      }
      Graphics.DrawLine(X1.X + penWidthAdd, X1.Y, X2.X + penWidthTrim, X1.Y, pen);
      var borderStyle = border.LineStyleOfEdges[(int)borderEdge];
      // Double styles get a second parallel line two pen widths away, above for the top edge
      // (value 0) and below otherwise, extended two pen widths at each end. With pen width 1, a
      // top line from (10,5) to (50,5) gets a second line from (8,3) to (52,3) before the one-unit
      // adjustments.
      if (borderStyle == BorderLineStyle.Double || borderStyle == BorderLineStyle.ThickDouble)
      {
        if ((int)borderEdge == 0)
        {
          X1.Y -= 2 * pen.Width;
        }
        else
        {
          X1.Y += 2 * pen.Width;
        }
        X1.X -= 2 * pen.Width;
        X2.X += 2 * pen.Width;
        Graphics.DrawLine(X1.X + penWidthAdd, X1.Y, X2.X + penWidthTrim, X1.Y, pen);
      }
    }

    /// <summary>
    /// Vertical counterpart of RenderHorizontalBorder for the left or right edge, drawn at Y1.X
    /// from Y1.Y to Y2.Y. A drawn bottom edge can trim the end and a drawn top edge can shift the
    /// start.
    /// </summary>
    private void RenderVerticalBorder(Border border, float penWidth, PointF Y1, PointF Y2, BorderEdges borderEdge)
    {
      if (border.LineStyleOfEdges[(int)borderEdge] == BorderLineStyle.None)
        return;
      var pageScale = DeviceInfo.PageScale;
      Pen pen;
      if (border.ColorOfEdges((int)borderEdge) == Color.Empty &&
        border.LineStyleOfEdges[(int)borderEdge] == BorderLineStyle.Solid)
      {
        pen = new Pen(Color.Black);
      }
      else
      {
        pen = new Pen(border.ColorOfEdges((int)borderEdge));
        pen.DashStyle = border.PenStyle((int)borderEdge).ToGcDoc();
      }
      penWidth = penWidth <= 0
        ? Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)borderEdge], pageScale)
        : penWidth / pageScale;
      pen.Width = ToDeviceThickness(penWidth);
      pen.LineCap = PenLineCap.Flat;
      var penWidthTrim = 0f;
      if (border.LineStyleOfEdges[(int)BorderEdges.Bottom] != BorderLineStyle.None
        && pen.Width != Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Bottom], pageScale)
        && pen.Width > Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Bottom], pageScale)
      )
      {
        penWidthTrim = -1;
      }
      var penWidthAdd = 0f;
      if (border.LineStyleOfEdges[(int)BorderEdges.Top] != BorderLineStyle.None &&
          pen.Width > Border.GetBorderLineWidth(border.LineStyleOfEdges[(int)BorderEdges.Top], pageScale))
      {
        penWidthAdd = 1;  
      }
      Graphics.DrawLine(Y1.X, Y1.Y + penWidthAdd, Y1.X, Y2.Y + penWidthTrim, pen);
      var borderStyle = border.LineStyleOfEdges[(int)borderEdge];
      // The second line of a double border moves two pen widths left for the left edge and right
      // for the right edge, and grows two pen widths at both ends.
      if (borderStyle == BorderLineStyle.Double || borderStyle == BorderLineStyle.ThickDouble)
      {
        if (borderEdge == BorderEdges.Left)
        {
          Y1.X -= 2 * pen.Width;
        }
        else
        {
          Y1.X += 2 * pen.Width;
        }
        Y1.Y -= 2 * pen.Width;
        Y2.Y += 2 * pen.Width;
        Graphics.DrawLine(Y1.X, Y1.Y + penWidthAdd, Y1.X, Y2.Y + penWidthTrim, pen);
      }
    }

    /// <summary>
    /// Draws the four edges of a BorderItem along the outline of its device bounds, each with its
    /// own width from the item, in the order top, bottom, left, right.
    /// </summary>
    private void DrawBorder(BorderItem borderItem)
    {
      var bounds = InchesToDevice(borderItem.Bounds);
      if (!IsVisible(bounds))
        return;
      var startPoint = new PointF(bounds.X, bounds.Y);
      var endPoint = new PointF(bounds.Right, bounds.Y);
      RenderHorizontalBorder(borderItem.InternalBorder, borderItem.TopBorderWidth, startPoint, endPoint,
        BorderEdges.Top);
      // With shift at 0, the bottom edge and the ends of the side edges lie exactly on
      // bounds.Bottom.
      var shift = 0;
      startPoint = new PointF(bounds.X, bounds.Bottom - shift);
      endPoint = new PointF(bounds.Right, bounds.Bottom - shift);
      RenderHorizontalBorder(borderItem.InternalBorder, borderItem.BottomBorderWidth, startPoint, endPoint,
        BorderEdges.Bottom);
      startPoint = new PointF(bounds.X, bounds.Y);
      endPoint = new PointF(bounds.X, bounds.Bottom - shift);
      RenderVerticalBorder(borderItem.InternalBorder, borderItem.LeftBorderWidth, startPoint, endPoint,
        BorderEdges.Left);
      startPoint = new PointF(bounds.Right, bounds.Y);
      endPoint = new PointF(bounds.Right, bounds.Bottom - shift);
      RenderVerticalBorder(borderItem.InternalBorder, borderItem.RightBorderWidth, startPoint, endPoint,
        BorderEdges.Right);
    }

    /// <inheritdoc />
    public override void EndPage()
    {
      // Clip regions are unwound before the base class finishes the page, so no clip pushed during
      // this page stays on the graphics.
      Reset();
      base.EndPage();
    }

    /// <inheritdoc />
    public void Reset()
    {
      // Clip regions are popped from the graphics, top of the stack first, and disposed.
      base.Reset();
      foreach (var clip in _clipRegions)
      {
        Graphics.PopClip(clip);
        clip.Dispose();
      }
      // Both stacks are emptied, so a ClipRect pop that follows a reset finds no saved depth and
      // does nothing.
      _clipRegions.Clear();
      _clipStates.Clear();
    }

    /// <inheritdoc />
    public override void Render(CanvasItem item)
    {
      // A hook that returns true takes over the item completely: base.Render, all drawing and
      // OnItemEnd are skipped.
      if (BeforeItemStart != null)
      {
        if (BeforeItemStart(item, State))
        {
          return;
        }
      }
      // The base class runs first so that State reflects this item before the switch reads pen,
      // brush and font values from it.
      base.Render(item);

      switch (item)
      {
        case ResetContext _:
          Reset();
          break;
        case ClipRect clipRect:
          // A push records how many regions are active, and the matching pop removes and disposes
          // regions until that count is reached again. For example, a push at depth 1 followed by
          // two IntersectClip items reaches depth 3, and the pop returns it to 1.
          if (CanvasType.PushClipRect == clipRect.Type)
          {
            _clipStates.Push(_clipRegions.Count);
          }
          else if (_clipStates.Count > 0)
          {
            // Only reached when a push was recorded; a pop with no saved depth leaves the clip
            // stack alone.
            var cnt = _clipStates.Pop();
            while (_clipRegions.Count > cnt)
            {
              var region = _clipRegions.Pop();
              Graphics.PopClip(region);
              region.Dispose();
            }
          }
          break;
        case IntersectClip intersectClip:
          // Each IntersectClip adds a region on top of the current ones. It stays active until a
          // ClipRect pop below its depth, a ResetContext, or the end of the page.
          var rect = InchesToDevice(intersectClip.Bounds);
          var region2 = Graphics.CreateClipRegion(rect);
          _clipRegions.Push(region2);
          Graphics.PushClip(region2);
          break;
        case Ellipse ellipse:
          var rc = InchesToDevice(ellipse.Bounds);
          if (!IsVisible(rc))
            break;
          if (!State.BackStyleTransparent)
          {
            Graphics.FillEllipse(rc, State.BackColor);
          }
          if (!State.PenStyleTransparent)
          {
            var borderThickness = ToDeviceThickness(PenThickness);
            // The outline is inset by half the stroke width so the whole stroke falls inside the
            // bounds; a device thickness of 4 shrinks each side by 2.
            rc.Inflate(-borderThickness / 2, -borderThickness / 2);
            Graphics.DrawEllipse(rc, State.ForeColor, borderThickness, State.PenStyle.ToGcDoc());
          }
          break;
        case RoundRect roundRect:
          var rcRoundRect = InchesToDevice(roundRect.Bounds);
          if (!IsVisible(rcRoundRect))
            break;
          // R1 and R2 are halved to give the corner size, and each dimension is clamped to the
          // rectangle's size.
          var roundSize = InchesToDevice(new SizeF(roundRect.R1 / 2f, roundRect.R2 / 2f));
          roundSize.Width = Math.Min(roundSize.Width, rcRoundRect.Width);
          roundSize.Height = Math.Min(roundSize.Height, rcRoundRect.Height);
          // When the corner size is empty the shape is drawn as a plain rectangle, inset by half
          // the pen width like the rounded path.
          if (roundSize.IsEmpty)
          {
            if (!State.BackStyleTransparent)
            {
              Graphics.FillRectangle(rcRoundRect, State.BackColor);
            }
            if (!State.PenStyleTransparent)
            {
              var penWidth = ToDeviceThickness(PenThickness);
              rcRoundRect.Inflate(-penWidth / 2, -penWidth / 2);
              Graphics.DrawRectangle(rcRoundRect, State.ForeColor, penWidth, State.PenStyle.ToGcDoc());
            }
          }
          else
          {
            // Nothing is drawn when both fill and outline are transparent.
            if (State.BackStyleTransparent && State.PenStyleTransparent)
              break;
            DrawAndFillRoundRect(rcRoundRect, roundSize, roundSize, roundSize, roundSize);
          }
          break;
        case RoundRectEx roundRectEx:
          var rcRoundRectEx = InchesToDevice(roundRectEx.Bounds);
          if (!IsVisible(rcRoundRectEx))
            break;
          // Each corner gets its own size from half its width and height, clamped to the
          // rectangle. The shape falls back to a plain rectangle only when all four are empty.
          var topLeftSize = InchesToDevice(new SizeF(roundRectEx.TopLeftCornerWidth / 2f, roundRectEx.TopLeftCornerHeight / 2f));
          var bottomLeftSize = InchesToDevice(new SizeF(roundRectEx.BottomLeftCornerWidth / 2f, roundRectEx.BottomLeftCornerHeight / 2f));
          var topRightSize = InchesToDevice(new SizeF(roundRectEx.TopRightCornerWidth / 2f, roundRectEx.TopRigthCornerHeight / 2f));
          var bottomRightSize = InchesToDevice(new SizeF(roundRectEx.BottomRightCornerWidth / 2f, roundRectEx.BottomRightCornerHeight / 2f));

          topLeftSize.Width = Math.Min(topLeftSize.Width, rcRoundRectEx.Width);
          topLeftSize.Height = Math.Min(topLeftSize.Height, rcRoundRectEx.Height);
          bottomLeftSize.Width = Math.Min(bottomLeftSize.Width, rcRoundRectEx.Width);
          bottomLeftSize.Height = Math.Min(bottomLeftSize.Height, rcRoundRectEx.Height);
          topRightSize.Width = Math.Min(topRightSize.Width, rcRoundRectEx.Width);
          topRightSize.Height = Math.Min(topRightSize.Height, rcRoundRectEx.Height);
          bottomRightSize.Width = Math.Min(bottomRightSize.Width, rcRoundRectEx.Width);
          bottomRightSize.Height = Math.Min(bottomRightSize.Height, rcRoundRectEx.Height);

          if (topLeftSize.IsEmpty && bottomLeftSize.IsEmpty && topRightSize.IsEmpty && bottomRightSize.IsEmpty)
          {
            if (!State.BackStyleTransparent)
            {
              Graphics.FillRectangle(rcRoundRectEx, State.BackColor);
            }
            if (!State.PenStyleTransparent)
            {
              var penWidth = ToDeviceThickness(PenThickness);
              rcRoundRectEx.Inflate(-penWidth / 2, -penWidth / 2);
              Graphics.DrawRectangle(rcRoundRectEx, State.ForeColor, penWidth, State.PenStyle.ToGcDoc());
            }
          }
          else
          {
            if (State.BackStyleTransparent && State.PenStyleTransparent)
              break;
            // Corner sizes are passed clockwise from top left, matching the parameter order of
            // DrawAndFillRoundRect.
            DrawAndFillRoundRect(rcRoundRectEx, topLeftSize, topRightSize, bottomRightSize, bottomLeftSize);
          }
          break;
        case Rect rect2:
          var rc2 = InchesToDevice(rect2.Bounds);
          if (!IsVisible(rc2))
            break;
          if (!State.BackStyleTransparent)
          {
            Graphics.FillRectangle(rc2, State.BackColor);
          }
          if (!State.PenStyleTransparent)
          {
            // Unlike the ellipse and rounded shapes, a plain Rect is stroked on its bounds without
            // an inset.
            Graphics.DrawRectangle(rc2, State.ForeColor, ToDeviceThickness(PenThickness), State.PenStyle.ToGcDoc());
          }
          
          break;
        case ResourcedCanvasItem rci:
          var rcp = InchesToDevice(rci.Bounds);
          if (!IsVisible(rcp))
            break;
          // An image is looked up in _images first, then in _resources, where the caller may have
          // placed it through RendererSettings, and only then decoded from the item's data.
          if (!_images.TryGetValue(rci.InnerKey, out var image))
          {
            if (_resources.TryGetValue(rci.InnerKey, out var resource) && resource is IImage img)
            {
              image = img;
            }
            else
            {
              // The converted stream is disposed at the end of this block, after ToGcImage has
              // built the image from it.
              using var ms = GetImageStream(rci);
              image = ToGcImage(ms);              
            }
            // The image is stored under the same key in both dictionaries, so later items with
            // that key skip decoding.
            _resources[rci.InnerKey] = (IDisposable)(_images[rci.InnerKey] = image);
          }
          // The four link image types also report their link text and device rectangle to OnLink
          // before the image is drawn.
          if (rci.Type == CanvasType.EnhMetaLink || rci.Type == CanvasType.JPEGLink || rci.Type == CanvasType.PINGLink || rci.Type == CanvasType.GIFLink)
          {
            var imageLink = (LinkItem)rci;
            OnLink?.Invoke(imageLink.Link, rcp);
          }
          // The image is stretched to fill the bounds exactly, whatever its aspect ratio.
          Graphics.DrawImage(image, rcp, null, ImageAlign.StretchImage);
          break;
        case LineItem line:
          // Lines use only the pen, so a transparent pen draws nothing. No IsVisible check is made
          // for lines.
          if (State.PenStyleTransparent)
            break;
          var start = InchesToDevice(new PointF(line.X1, line.Y1));
          var end = InchesToDevice(new PointF(line.X2, line.Y2));
          Graphics.DrawLine(start, end, new Pen(State.ForeColor)
          {
            Width = ToDeviceThickness(PenThickness),
            DashStyle = State.PenStyle.ToGcDoc(),
            LineCap = PenLineCap.Flat
          });
          break;
        case BorderItem border:
          DrawBorder(border);
          break;
        case FillRect fillrect:
          var fillRectBounds = InchesToDevice(fillrect.Bounds);
          if (!IsVisible(fillRectBounds))
            break;
          Graphics.FillRectangle(fillRectBounds, State.BackColor);
          break;
        case SVG svg:
          RenderSvg(svg);
          break;
        case Table table:
          // Table content is drawn relative to the table's top-left corner by adding a translation
          // to the current transform. The finally block restores the original transform even if a
          // cell throws.
          var bounds = InchesToDevice(table.Bounds);
          if (!IsVisible(bounds))
            break;
          var oldTransform = Graphics.Transform;
          try
          {
            Graphics.Transform = oldTransform * Matrix3x2.CreateTranslation(bounds.X, bounds.Y);
            foreach (Row row in table.Rows)
            {
              foreach (PageCell cell in row.Cells)
              {
                // Each cell carries its own page of canvas items, and it takes the outer page's
                // user preferences so hyperlink styling matches.
                cell.Page.UserPreferences = Page.UserPreferences;
                if (((ITableCell)cell).Visible)
                {
                  var oldPage = Page;
                  // The outer page and a clone of State are saved because rendering the cell's
                  // items changes both.
                  var oldState = State.Clone();
                  try
                  {
                    // EndPage runs Reset, so clip regions pushed so far are popped and disposed
                    // before the cell's page begins. The cell page is then rendered item by item
                    // through Render, recursively, and ended.
                    EndPage();
                    BeginPage(cell.Page);
                    foreach (var rItem in cell.Page.CanvasItems)
                    {
                      Render(rItem);
                    }
                    EndPage();
                  }
                  finally
                  {
                    // The outer page and the saved State are restored even if rendering the cell
                    // fails.
                    BeginPage(oldPage);
                    State = oldState;
                  }
                }
              }
            }
            // Border-line coordinates and thickness are multiplied by the graphics resolution, so
            // they are read as inches relative to the table origin. One pen is reused and retuned
            // for each line.
            var resolution = Graphics.Resolution;
            var pen = new Pen(Color.Black);
            pen.LineCap = PenLineCap.Flat;
            foreach (BorderLine border in table.BorderLines)
            {
              var lineStart = new PointF(border.StartPoint.X * resolution, border.StartPoint.Y * resolution);
              var lineEnd = new PointF(border.EndPoint.X * resolution, border.EndPoint.Y * resolution);
              pen.Color = border.Color;
              pen.Width = border.Thickness * resolution;
              pen.DashStyle = border.Style.ToGcDoc();
              Graphics.DrawLine(lineStart, lineEnd, pen);
            }
           
          }
          finally
          {
            Graphics.Transform = oldTransform;
          }
          break;  

        case DrawText2 drawtext2:
          // Empty text draws nothing at all.
          if (string.IsNullOrEmpty(drawtext2.Text))
            break;
          var drawText2Bounds = InchesToDevice(drawtext2.Bounds);
          if (!IsVisible(drawText2Bounds))
            break;
          var savedGraphicsTransform = Graphics.Transform;
          // A ScaleX of zero or near zero counts as 1. When scaling applies, the bounds are
          // narrowed by 1/ScaleX and the graphics are stretched by ScaleX. Text laid out in the
          // narrower box is then drawn stretched back to the original width; with ScaleX 2, layout
          // uses half the width and glyphs come out twice as wide.
          var scaleX = State.ScaleX <= float.Epsilon ? 1 : State.ScaleX;
          var realDrawText2Height = drawText2Bounds.Width;
          if (scaleX != 1)
          {
            drawText2Bounds = Transform(Matrix3x2.CreateScale(1 / scaleX, 1), drawText2Bounds);
            Graphics.Transform = Matrix3x2.CreateScale(scaleX, 1) * Graphics.Transform;
          }
          var f2Format = GcTextLayoutService.CreateTextFormat(State.Font, State.ForeColor, DeviceInfo.DpiX, FontCache,
            _lineBreaking, Params, FontStyleEmulation, WithEudc);
          // A 10000-inch extent, used by TextOut below as a practically unbounded layout box.
          const int largeWidth = 10000;
          var f2Layout = GcTextLayoutService.BuildTextLayout(
            AllowIvs ? drawtext2.Text : RemoveIvsCharacters(drawtext2.Text),
            State.Font, f2Format,
            realDrawText2Height / scaleX, DeviceInfo.DpiX, FontCache, _lineBreaking, Params);
          // MeasureTextHeight is a one-shot request. The flag is cleared, the text is laid out
          // once, and the item's Height grows to the content height but never shrinks: a Height of
          // 0.5 in with 0.8 in of content becomes 0.8 in.
          if (drawtext2.MeasureTextHeight)
          {
            drawtext2.MeasureTextHeight = false;
            GcTextLayoutService.PerformLayout(f2Layout);
            drawtext2.Height = Math.Max(DeviceXToInches(f2Layout.ContentHeight), drawtext2.Height);
          }
          // The final layout is limited to the item height, which may have just grown, before
          // drawing.
          f2Layout.MaxHeight = InchesToDeviceY(drawtext2.Height);
          GcTextLayoutService.PerformLayout(f2Layout);
          var drawText2Clipped = DrawTextLayoutWithClip(f2Layout, drawText2Bounds, scaleX != 1);
          // The transform is restored when scaling was applied here or when DrawTextLayoutWithClip
          // left a rotation on it.
          if (scaleX != 1 || drawText2Clipped)
          {
            Graphics.Transform = savedGraphicsTransform;
          }
          break;
        case InputFieldItem inputFieldItem:
          RenderInputField(inputFieldItem);
          break;
        case DrawTextLink textlink:
          var drawLinkBounds = InchesToDevice(textlink.Bounds);
          if (!IsVisible(drawLinkBounds))
            break;

          var foreColor = State.ForeColor;
          var backColor = State.BackColor;
          var font = State.Font;

          // When hyperlink settings are enabled on both the page preferences and this renderer,
          // the link colours replace the state colours. If the preference's underline flag differs
          // from the font's, Underline is OR-ed into the font style.
          var preferences = textlink.Page.UserPreferences;
          if (preferences != null && preferences.UseHyperLinkSettings && UseHyperLinkSettings)
          {
            foreColor = preferences.HyperLinkForeColor;
            backColor = preferences.HyperLinkBackColor;
            if (preferences.HyperLinkUnderline != State.Font.Underline)
            {
              var style = FontStyle.Underline | State.Font.Style;
              font = new Font(State.Font, style);
            }
          }
          var linkRcBounds = drawLinkBounds;
          // The background is filled across the link bounds before the empty-text check, so an
          // empty link still paints its back colour.
          Graphics.FillRectangle(drawLinkBounds, backColor);
          if (string.IsNullOrEmpty(textlink.Text))
            break;
          var matrix = Graphics.Transform;
          var scale = State.ScaleX <= float.Epsilon ? 1 : State.ScaleX;
          var realDrawLinkRcHeight = drawLinkBounds.Width;
          // Horizontal scaling works as in DrawText2, except that the bounds are first mapped
          // through the current transform and the graphics transform is then set to the scale
          // alone.
          if (scale != 1)
          {
            drawLinkBounds = Transform(Graphics.Transform * Matrix3x2.CreateScale(1 / scale, 1), drawLinkBounds);
            Graphics.Transform = Matrix3x2.CreateScale(scale, 1);
          }
          // OnLink receives the bounds from before scaling, so the reported link area matches the
          // painted background.
          OnLink?.Invoke(textlink.Link, linkRcBounds);
          var format = GcTextLayoutService.CreateTextFormat(font, foreColor, DeviceInfo.DpiX, FontCache,
            _lineBreaking, Params, FontStyleEmulation, WithEudc);
          var layout = GcTextLayoutService.BuildTextLayout(
            AllowIvs ? textlink.Text : RemoveIvsCharacters(textlink.Text),
            font, format,
            realDrawLinkRcHeight / scale, DeviceInfo.DpiX, FontCache, _lineBreaking, Params);
          layout.MaxHeight = drawLinkBounds.Height;
          GcTextLayoutService.PerformLayout(layout);
          var drawTextLinkClipped = DrawTextLayoutWithClip(layout, drawLinkBounds, scale != 1);
          if ((scale != 1) || drawTextLinkClipped)
          {
            Graphics.Transform = matrix;
          }
          break;
        case DrawText drawtext:
          if (string.IsNullOrEmpty(drawtext.Text))
            break;
          var drawTextBounds = InchesToDevice(drawtext.Bounds);
          if (!IsVisible(drawTextBounds))
            break;
          
          // Plain DrawText lays out at the full bounds width with no horizontal scaling.
          var format1 = GcTextLayoutService.CreateTextFormat(State.Font, State.ForeColor, DeviceInfo.DpiX, FontCache,
            _lineBreaking, Params, FontStyleEmulation, WithEudc);
          var layout1 = GcTextLayoutService.BuildTextLayout(
            AllowIvs ? drawtext.Text : RemoveIvsCharacters(drawtext.Text),
            State.Font, format1,
            drawTextBounds.Width, DeviceInfo.DpiX, FontCache, _lineBreaking, Params);
          layout1.MaxHeight = drawTextBounds.Height;
          GcTextLayoutService.PerformLayout(layout1);
          var oldDrawTextTransform = Graphics.Transform;
          // important to call DrawTextLayoutWithClip after saving the Graphics transform
          if (!DrawTextLayoutWithClip(layout1, drawTextBounds, false))
          {
            // A false result means no rotation was applied, so there is no transform to restore.
            break;
          }
          // Rotated text left a rotation in Graphics.Transform; restoring it keeps later items
          // unrotated.
          Graphics.Transform = oldDrawTextTransform;
          break;
        case TextOut textout:
          if (!string.IsNullOrEmpty(textout.Text))
          {
            // TextOut draws at a point with no bounds. The layout box is 10000 inches each way so
            // the text never wraps, and neither clipping, rotation nor IsVisible is applied.
            var format2 = GcTextLayoutService.CreateTextFormat(State.Font, State.ForeColor, DeviceInfo.DpiX, FontCache,
              _lineBreaking, Params, FontStyleEmulation, WithEudc);
            var layout2 = GcTextLayoutService.BuildTextLayout(AllowIvs ? textout.Text : RemoveIvsCharacters(textout.Text),
              State.Font, format2,
              InchesToDeviceX(largeWidth), DeviceInfo.DpiX, FontCache, _lineBreaking, Params);
            layout2.MaxHeight = InchesToDeviceY(largeWidth);
            GcTextLayoutService.PerformLayout(layout2);
            Graphics.DrawTextLayout(layout2, InchesToDevice(textout.Location));
          }
          break;
        default:
          break;
      }
      // Runs for every item the hook did not take over, including unknown types that fall to the
      // default branch.
      OnItemEnd?.Invoke(item);
    }

    /// <summary>
    /// Insets the rectangle by half the pen width when an outline will be drawn, then builds one
    /// closed path and uses it for both fill and stroke. The path is disposed when the method
    /// returns.
    /// </summary>
    private void DrawAndFillRoundRect(RectangleF rcTemp, SizeF sizeTL, SizeF sizeTR, SizeF sizeBR, SizeF sizeBL)
    {
      var penWidth = 0f;
      if (!State.PenStyleTransparent)
      {
        penWidth = ToDeviceThickness(PenThickness);
        rcTemp.Inflate(-penWidth / 2, -penWidth / 2);
      }

      using var path = CreateRoundRectPath(rcTemp, sizeTL, sizeTR, sizeBR, sizeBL);
      if (!State.BackStyleTransparent)
      {
        Graphics.FillPath(path, State.BackColor);
      }
      if (!State.PenStyleTransparent)
      {
        Graphics.DrawPath(path, State.ForeColor, penWidth, State.PenStyle.ToGcDoc());
      }
    }

    private IPath CreateRoundRectPath(RectangleF rect, SizeF sizeTopLeft, SizeF sizeTopRight, SizeF sizeBottomRight, SizeF sizeBottomLeft)
    {
      // The path runs clockwise, starting on the top edge where the top-right curve begins. Each
      // corner is a quadratic Bezier whose control point is the rectangle's corner. For a
      // rectangle (0,0,100,50) with top-right size (10,8), the curve runs from (90,0) via (100,0)
      // to (100,8).
      var path = Graphics.CreatePath();
      path.BeginFigure(new PointF(rect.Right - sizeTopRight.Width, rect.Top));

      // Top right corner
      if (sizeTopRight.Width > Precision && sizeTopRight.Height > Precision)
      {
        path.AddQuadraticBezier(new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Top + sizeTopRight.Height));
      }

      // A corner at or below Precision in either dimension is skipped, so the straight edges meet
      // at that corner instead.
      path.AddLine(new PointF(rect.Right, rect.Bottom - sizeBottomRight.Height));

      // Bottom right corner
      if (sizeBottomRight.Width > Precision && sizeBottomRight.Height > Precision)
      {
        path.AddQuadraticBezier(new PointF(rect.Right, rect.Bottom), new PointF(rect.Right - sizeBottomRight.Width, rect.Bottom));
      }

      path.AddLine(new PointF(rect.Left + sizeBottomLeft.Width, rect.Bottom));

      // Bottom left corner
      if (sizeBottomLeft.Width > Precision && sizeBottomLeft.Height > Precision)
      {
        path.AddQuadraticBezier(new PointF(rect.Left, rect.Bottom), new PointF(rect.Left, rect.Bottom - sizeBottomLeft.Height));
      }

      path.AddLine(new PointF(rect.Left, rect.Top + sizeTopLeft.Height));

      // Top left corner
      if (sizeTopLeft.Width > Precision && sizeTopLeft.Height > Precision)
      {
        path.AddQuadraticBezier(new PointF(rect.Left, rect.Top), new PointF(rect.Left + sizeTopLeft.Width, rect.Top));
      }

      // Closing the figure adds the final stretch of the top edge back to the start point.
      path.EndFigure(FigureEnd.Closed);

      return path;
    }

    /// <summary>
    /// Renders the <see cref="SVG"/> item.
    /// </summary>
    /// <param name="svg">The svg item.</param>
    protected virtual void RenderSvg(SVG svg)
    {
      var bounds = InchesToDevice(svg.Bounds);
      if (!IsVisible(bounds))
      {
        return;
      }

      GcSvgDocument svgDocument;
      // Only non-negative InnerKey values are cached; a negative key parses SvgData on every
      // render. A cached entry under the key is cast directly to GcSvgDocument.
      if (svg.InnerKey >= 0 && _resources.TryGetValue(svg.InnerKey, out var resource))
      {
        svgDocument = (GcSvgDocument) resource;
      }
      else
      {
        svgDocument = GcSvgDocument.FromString(svg.SvgData);

        if (svg.InnerKey >= 0)
        {
          _resources[svg.InnerKey] = svgDocument;
        }
      }

      // When the font factory also provides a non-empty global font collection, the SVG is limited
      // to those fonts with limited fallback; otherwise the document keeps its own font settings.
      var fontProvider = FontCache as IDocumentGlobalFontsProvider;
      var fontCollection = fontProvider?.GetFonts();
      if (fontCollection != null && fontCollection.Count > 0)
      {
        svgDocument.FontCollection = fontCollection;
        svgDocument.FontFallbackScope = FontFallbackScope.Limited;
        svgDocument.RestrictedFontLookup = true;
      }

      Graphics.DrawSvg(svgDocument, bounds, 1);
    }

    /// <summary>
    /// Checks if the given bounds are visible for render.
    /// </summary>
    /// <param name="bounds">The bounds.</param>
    /// <returns>True if item with given bounds is visible.</returns>
    protected virtual bool IsVisible(RectangleF bounds)
    {
      // The base implementation draws everything; an override can skip items by their device
      // bounds. Lines and TextOut items do not consult it.
      return true;
    }

    /// <summary>
    /// Fills the background unless it is transparent or empty, shrinks the bounds by the border
    /// width, and draws the content inside. The border is drawn last on the original bounds, so it
    /// sits on top of the fill.
    /// </summary>
    private void RenderInputField(InputFieldItem inputFieldItem)
    {
      var bounds = InchesToDevice(inputFieldItem.Bounds);
      if (!IsVisible(bounds))
        return;
      if (State.BackColor != Color.Transparent && State.BackColor != Color.Empty)
      {
        Graphics.FillRectangle(bounds, State.BackColor);
      }

      if (inputFieldItem.BorderStyle != InputBorderStyle.None)
      {
        // BorderWidth is divided by 72 and multiplied by DpiX, and the inner bounds lose that
        // amount on every side.
        bounds.Inflate(-(inputFieldItem.BorderWidth / 72 * DeviceInfo.DpiX),
          -(inputFieldItem.BorderWidth / 72 * DeviceInfo.DpiX));
      }
      switch (inputFieldItem)
      {
        case InputFieldTextItem inputFieldTextItem:
          RenderInputFieldTextItem(inputFieldTextItem, bounds);
          break;
        case InputFieldCheckBoxItem inputFieldCheckBoxItem:
          RenderInputFieldCheckBoxItem(inputFieldCheckBoxItem, bounds);
          break;
      }
      // The border uses a fresh conversion of the item bounds, not the shrunk ones.
      RenderInputBorder(inputFieldItem, InchesToDevice(inputFieldItem.Bounds));
    }

    /// <summary>
    /// Draws the field text in the inner bounds with the layout width divided by ScaleX, while the
    /// height limit comes from the item's own Height. The transform is restored only when rotation
    /// was applied.
    /// </summary>
    private void RenderInputFieldTextItem(InputFieldTextItem inputFieldItem, RectangleF bounds)
    {
      if (string.IsNullOrEmpty(inputFieldItem.Text))
        return;
      var scaleX = State.ScaleX <= float.Epsilon ? 1 : State.ScaleX;
      var realInputFieldHeight = bounds.Width;        
      var f2Format = GcTextLayoutService.CreateTextFormat(State.Font, State.ForeColor, DeviceInfo.DpiX, FontCache, _lineBreaking, Params,
        FontStyleEmulation, WithEudc);
      var f2Layout = GcTextLayoutService.BuildTextLayout(AllowIvs ? inputFieldItem.Text : RemoveIvsCharacters(inputFieldItem.Text),
        State.Font, f2Format,
        realInputFieldHeight / scaleX, DeviceInfo.DpiX, FontCache, _lineBreaking, Params);
      f2Layout.MaxHeight = InchesToDeviceY(inputFieldItem.Height);
      GcTextLayoutService.PerformLayout(f2Layout);
      var savedGraphicsTransform = Graphics.Transform;
      var drawTextLayoutWithClip = DrawTextLayoutWithClip(f2Layout, bounds, scaleX != 1);
      if (drawTextLayoutWithClip)
      {
        Graphics.Transform = savedGraphicsTransform;
      }
    }

    private void RenderInputFieldCheckBoxItem(InputFieldCheckBoxItem inputFieldItem, RectangleF bounds)
    {
      // Draws nothing for an unchecked box, or when the inner bounds are smaller than CheckSize in
      // either direction.
      if (!inputFieldItem.Checked || bounds.Width < inputFieldItem.CheckSize || bounds.Height < inputFieldItem.CheckSize)
        return;
      // The check mark sits in a centred CheckSize square and has two strokes through (1/5, 1/2),
      // (1/3, 4/5) and (4/5, 1/5) of the square. With CheckSize 15 and pos (0,0) the points are
      // (3, 7.5), (5, 12) and (12, 3).
      var pos = new PointF {X = bounds.Left + bounds.Width / 2 - inputFieldItem.CheckSize / 2f, Y = bounds.Top + bounds.Height / 2 - inputFieldItem.CheckSize / 2f};
      var offset = inputFieldItem.CheckSize / 2f;
      var offset2 = inputFieldItem.CheckSize / 3f;
      var offset3 = inputFieldItem.CheckSize / 5f;
      var start = new PointF(pos.X + offset3, pos.Y + inputFieldItem.CheckSize - offset);
      var middle = new PointF(pos.X + offset2, pos.Y + inputFieldItem.CheckSize - offset3);
      var end = new PointF(pos.X + inputFieldItem.CheckSize - offset3, pos.Y + offset3);
      // The stroke width is PenThickness as is, without ToDeviceThickness.
      Graphics.DrawLine(start, middle, new Pen(State.ForeColor)
        { Width = PenThickness, DashStyle = State.PenStyle.ToGcDoc() });
      Graphics.DrawLine(middle, end, new Pen(State.ForeColor)
        { Width = PenThickness, DashStyle = State.PenStyle.ToGcDoc() });
    }

    private void RenderInputBorder(InputFieldItem inputFieldItem, RectangleF bounds)
    {
      // A border is drawn only when its style is not None, its width is not zero, and its colour
      // is neither Transparent nor Empty.
      if (inputFieldItem.BorderStyle != InputBorderStyle.None)
      {
        if (inputFieldItem.BorderWidth != 0)
        {
          if (inputFieldItem.BorderColor != Color.Transparent)
          {
            if (inputFieldItem.BorderColor != Color.Empty)
            {
              // Width in device units is BorderWidth / 72 * DpiX, the same conversion used for the
              // inset.
              var pen = new Pen(inputFieldItem.BorderColor,
                inputFieldItem.BorderWidth / 72 * DeviceInfo.DpiX);
              pen.DashStyle = inputFieldItem.BorderStyle.ToGcDoc();
              Graphics.DrawRectangle(bounds, pen);
            }
          }
        }
      }
    }

    /// <summary>
    /// Used to remove IVS characters from strings, intended to be used when IVS selectors are explicitly disallowed by the user.
    /// IVS characters, when used with unsupported character areas of fonts, could cause crashes or severe performance downgrade.          
    /// </summary> 
    /// <param name="text">String text</param>
    private static string RemoveIvsCharacters(string text)
    {
      // Null or empty input is returned unchanged.
      if (string.IsNullOrEmpty(text))
        return text;
      // The builder is created only at the first code point to remove, so text without such
      // characters comes back as the same string instance with no allocation.
      StringBuilder sb = null;
      for (int i = 0; i < text.Length; i++)
      {
        // Single UTF-16 units, including unpaired surrogates, are copied one at a time once the
        // builder exists.
        if (!char.IsSurrogatePair(text, i))
        {
          sb?.Append(text[i]);
        }
        else
        {
          var unicode = char.ConvertToUtf32(text, i);
          // Supplementary code points outside 917760 to 917999 are copied as their two UTF-16
          // units; those inside the range are dropped together with their low surrogate.
          if (unicode < 917760 || unicode > 917999)
          {
            sb?.Append(text[i]);
            i++;
            sb?.Append(text[i]);
          }
          else
          {
            if (sb == null)
            {
              // On the first dropped code point the builder is seeded with the i characters before
              // it, so for "ab" followed by one such code point it starts as "ab".
              sb = i > 0 ? new StringBuilder(text, 0, i, text.Length) : new StringBuilder(text.Length);
            }                        
            i++;
          }
        }
      }

        // A null builder means nothing was removed, so the original string is returned.
        return sb?.ToString() ?? text;
    }

    /// <summary>
    /// Stack of active clipping regions.
    /// </summary>
    private readonly Stack<IClipRegion> _clipRegions = new Stack<IClipRegion>();

    /// <summary>
    /// Stack containing counts of clipping regions.
    /// </summary>
    private readonly Stack<int> _clipStates = new Stack<int>();

    /// <summary>
    /// Draws a laid-out text block within bounds, clipping when forced, when rotated, or when the
    /// content overflows the bounds. It returns true only for a non-zero normalised angle, in which
    /// case Graphics.Transform has been changed and the caller must restore it.
    /// </summary>
    private bool DrawTextLayoutWithClip(TextLayout tl, RectangleF bounds, bool forceClip)
    {
      IClipRegion region = null;
      // Normalises the angle into 0 to 359, so -90 becomes 270 and 450 becomes 90.
      var angle = ((TextAngle % 360) + 360) % 360;
      if (forceClip || (angle != 0 || tl.ContentWidth > bounds.Width || tl.ContentHeight > bounds.Height))
      {
        Graphics.PushClip(region = Graphics.CreateClipRegion(bounds));
      }

      if (angle != 0)
      {
        var graphicsTransform = Graphics.Transform;
        // orgRect is the bounds in the graphics' current coordinate space, used to align the
        // rotated block.
        var orgRect = Transform(graphicsTransform, bounds);

        // At 90 and 270 degrees the text runs along the box's height, so the layout limits swap
        // and the available width becomes bounds.Height.
        var rotated90Degree = angle == 90 || angle == 270;
        if (rotated90Degree)
        {
          tl.MaxHeight = tl.MaxWidth ?? bounds.Width;
          tl.MaxWidth = bounds.Height;
        }
        else
        {
          tl.MaxWidth = tl.MaxWidth ?? bounds.Width;
          tl.MaxHeight = bounds.Height;
        }

        // The first layout finds the content size. The limits are then shrunk to that size and the
        // text is laid out again, so the rotated block is only as large as its text.
        tl.PerformLayout(true);

        tl.MaxWidth = Math.Min(tl.MaxWidth.Value, tl.ContentWidth);
        tl.MaxHeight = Math.Min(tl.MaxHeight.Value, tl.ContentHeight);
        tl.PerformLayout(true);

        // tlSize is the content size in transformed space, swapped back at 90 and 270 to match the
        // box orientation; cw and ch clamp it to the box.
        var tlSize = Transform(graphicsTransform, rotated90Degree ?
          new SizeF(tl.ContentHeight, tl.ContentWidth)
          : new SizeF(tl.ContentWidth, tl.ContentHeight));

        var cw = Math.Min(tlSize.Width, orgRect.Width);
        var ch = Math.Min(tlSize.Height, orgRect.Height);

        // rotatedRect is the content rectangle rotated about the origin, and its size drives the
        // alignment offsets below.
        var angleMatrix = Matrix3x2.CreateRotation((float)(angle * Math.PI / 180));
        var rotatedRect = GrapeCity.Documents.Drawing.Extensions.Transform(angleMatrix,
          new RectangleF(0, 0, rotated90Degree ? ch : cw, !rotated90Degree ? ch : cw)).ToRect();

        var cs = State.TextAlignment;
        // Horizontal alignment places the rotated block in orgRect: Right uses the full spare
        // width, Center half of it, and anything else 0. At 180 degrees the sides flip, so Right
        // gives 0 and other alignments the full spare width. With width 100, rotated width 40 and
        // Center, the offset is 30.
        var offsetX = cs == TextAlignment.Right ? orgRect.Width - rotatedRect.Width
          : cs == TextAlignment.Center ? (orgRect.Width - rotatedRect.Width) / 2 : 0;
        if (angle == 180)
        {
          offsetX = cs == TextAlignment.Right ? 0 : orgRect.Width - rotatedRect.Width;
        }
        var cvalign = State.VerticalTextAlignment;
        // Vertical alignment uses the spare height the same way, with no flip.
        var offsetY = cvalign == VerticalTextAlignment.Bottom ? orgRect.Height - rotatedRect.Height
          : cvalign == VerticalTextAlignment.Middle ? (orgRect.Height - rotatedRect.Height) / 2 : 0;

        // drawRect is the content box centred on the centre of the aligned rotated block.
        var drawRect = new RectangleF(orgRect.Location.X + offsetX + rotatedRect.Width / 2 - (rotated90Degree ? ch : cw) / 2, orgRect.Location.Y + offsetY + rotatedRect.Height / 2 - (rotated90Degree ? cw : ch) / 2,
          !rotated90Degree ? cw : ch, !rotated90Degree ? ch : cw);
        var drawRectUntransform = drawRect;
        // When the current transform can be inverted, the draw position is mapped back to local
        // coordinates because DrawTextLayout applies the transform again; otherwise the
        // transformed rectangle is used as is.
        if (Matrix3x2.Invert(graphicsTransform, out var graphicsInvertMatrix))
        {
          drawRectUntransform = Transform(graphicsInvertMatrix, drawRectUntransform);
        }

        var modifiedBounds = new PointF(drawRect.X + drawRect.Width / 2, drawRect.Y + drawRect.Height / 2);
        var matrix = Matrix3x2.CreateTranslation(-modifiedBounds.X, -modifiedBounds.Y);
        var matrix2 = Matrix3x2.CreateTranslation(modifiedBounds.X, modifiedBounds.Y);

        // Rotation is about drawRect's centre: translate the centre to the origin, rotate,
        // translate back, all applied before the existing transform.
        Graphics.Transform = graphicsTransform * matrix * angleMatrix * matrix2;
        Graphics.DrawTextLayout(tl, drawRectUntransform.Location);
      }
      else
      {
        // Unrotated horizontal text taller than the box gets a last-line overflow factor of 0.75
        // and a relayout, letting the last line exceed MaxHeight by part of its height inside the
        // clip.
        if (!State.VerticalText && tl.ContentHeight > bounds.Height)
        {
          tl.MaxLastLineOverflowFactor = 0.75f;  // changes the MaxHeight in PerformLayout => have to relayout
          tl.PerformLayout(false);
        }

        Graphics.DrawTextLayout(tl, bounds.Location);
      }

      // The clip pushed above is popped and disposed here, so the method leaves the clip stack as
      // it found it.
      if (region != null)
      {
        Graphics.PopClip(region);
        region.Dispose();
      }
      return angle != 0;
    }

    /// <summary>
    /// Maps the size as a rectangle at the origin; the translation part of the matrix cancels out,
    /// so only scale and shear affect the result.
    /// </summary>
    private static SizeF Transform(Matrix3x2 matrix, SizeF size)
    {
      return Transform(matrix, new RectangleF(PointF.Empty, size)).Size;
    }

    /// <summary>
    /// Maps only the top-left and bottom-right corners and rebuilds a rectangle from them, which is
    /// exact for scale-and-translate matrices.
    /// </summary>
    private static RectangleF Transform(Matrix3x2 matrix, RectangleF bounds)
    {
      var start = Transform(matrix, bounds.Location);
      var end = Transform(matrix, new PointF(bounds.X + bounds.Width, bounds.Y + bounds.Height));
      return RectangleF.FromLTRB(start.X, start.Y, end.X, end.Y);
    }

    /// <summary>
    /// Applies the matrix in System.Numerics row-vector form: x' = x*M11 + y*M21 + M31 and y' =
    /// x*M12 + y*M22 + M32. CreateTranslation(5,7) maps (1,2) to (6,9).
    /// </summary>
    private static PointF Transform(Matrix3x2 matrix, PointF position)
    {
      return new PointF(
        position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M31,
        position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M32
      );
    }


    /// <summary>
    /// Built fresh from State on every read, so each text item uses the alignment, wrapping,
    /// spacing and tab stops current at that moment.
    /// </summary>
    private TextLayoutParams Params => new TextLayoutParams
    {
      IsRtl = State.RightToLeft,
      HorizontalAlignment = State.TextAlignment,
      VerticalAlignment = State.VerticalTextAlignment,
      WrapMode = State.WrapMode,
      IsVertical = State.VerticalText,
      TextJustify = State.TextJustify,
      LineSpacing = State.LineSpacing,
      CharacterSpacing = State.CharacterSpacing,
      TabStops = State.TabStops,
    };
    /// <summary>
    /// Forwards font requests to the wrapped factory; a null factory yields null font collections
    /// and a None fallback scope.
    /// </summary>
    private sealed class FontsFactoryWrapper : IDocumentFontsFactory
    {
      /// <summary>
      /// Defaults to true and is read when text formats and the layout service are built.
      /// </summary>
      public bool WithEudc { get; set; } = true;

      private readonly IDocumentFontsFactory _fontsFactory;

      public FontsFactoryWrapper(IDocumentFontsFactory fontsFactory)
      {
        _fontsFactory = fontsFactory;
      }

      public FontCollection GetFonts(Font font)
      {
        return _fontsFactory?.GetFonts(font);
      }

      public FontFallbackScope Scope => _fontsFactory?.Scope ?? FontFallbackScope.None;
    }

    /// <summary>
    /// Settings for the renderer.
    /// </summary>
    public struct RendererSettings
    {
      /// <summary>
      /// Dictionary containing CanvasItem's internal images.
      /// </summary>
      [Obsolete("Use Resources instead.")]
      public IDictionary<int, IImage> Images;
      /// <summary>
      /// Dictionary containing CanvasItem's resources.
      /// </summary>
      public IDictionary<int, IDisposable> Resources;
      /// <summary>
      /// Event handler for LinkItem.
      /// </summary>
      public Action<string, RectangleF> OnLink;
      /// <summary>
      /// Line breaking algorithm.
      /// </summary>
      public LineBreakingAlgorithm LineBreaking;
    }
  }
}

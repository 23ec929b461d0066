/*
 * Turns one barcode control's run of canvas drawing items into a PNG bitmap. FilterCanvasItems
 * reads from the enumerator's current item. When that item is a barcode ControlInfo, it collects
 * items up to the ControlInfoEnd and then CreateImage replays them onto a GcBitmap sized to the
 * control's bounds. During replay, UpdateContext folds state items (colors, pen, font, alignment,
 * angle, back style) into a shared RenderState2, UpdateClip keeps a clip stack, and DrawCanvasItem
 * draws text, ellipses, SVG polygons, rectangles and images using that state. The state lives
 * across calls, so a caller can also pass items outside barcodes to UpdateContext to keep it
 * current.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Drawing.Imaging;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using FontCollection = GrapeCity.Documents.Text.FontCollection;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    using WrapMode = GrapeCity.Documents.Text.WrapMode;
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class BarcodeReplaceFilter
    {
        /// <summary>
        /// Used only to turn a SelectFont item's font index into a font.
        /// </summary>
        private readonly IFilteredPage _page;
        /// <summary>
        /// May be null; then FontCollection stays null, text falls back to the font name, and the
        /// fallback scope is None.
        /// </summary>
        private readonly IDocumentFontsFactory _fonts;

        private FontCollection _fontCollection;

        /// <summary>
        /// Built lazily from the font selected when it is first read, then cached until a later
        /// SelectFont item clears it.
        /// </summary>
        private FontCollection FontCollection => _fontCollection ?? (_fontCollection = _fonts?.GetFonts(_state.Font));
        /// <summary>
        /// Drawing state shared by UpdateContext and every draw method; it is not reset between
        /// barcodes, only replaced when a ResetContext item arrives.
        /// </summary>
        private RenderState2 _state = new RenderState2();

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeReplaceFilter"/> class.
        /// </summary>
        public BarcodeReplaceFilter(IFilteredPage page, IDocumentFontsFactory fonts)
        {
            _page = page;
            _fonts = fonts;
        }

        /// <summary>
        /// Filter the canvas items.
        /// </summary>
        /// <param name="initCanvasItems">Enumerator for accessing the collection of CanvasItems.</param>
        /// <param name="dpi">DPI for rendering image.</param>
        /// <param name="action">Specific action for not Barcode CanvasItem.</param>
        public MemoryStream FilterCanvasItems(IEnumerator<CanvasItem> initCanvasItems, float dpi, Action<CanvasItem> action = null)
        {
            var isStarted = false;
            IList<CanvasItem> controlGroup = new List<CanvasItem>();
            // The enumerator must already be positioned on an item, because Current is read before
            // any MoveNext; if that first item is not a barcode ControlInfo the loop exits at once
            // and null is returned without advancing.
            while (true)
            {
                var canvasItem = initCanvasItems.Current;
                if (canvasItem.Type == CanvasType.ControlInfo && ((ControlInfo)canvasItem).ControlType == ControlType.Barcode)
                {
                    isStarted = true;
                }
                if (isStarted)
                { 
                    controlGroup.Add(canvasItem);
                    if (isStarted && canvasItem.Type == CanvasType.ControlInfoEnd)
                    {
                        controlGroup.Add(canvasItem);
                        // On success the enumerator is left on the ControlInfoEnd item and the
                        // caller owns the returned stream.
                        return CreateImage(controlGroup, dpi);
                    }
                    else if (action != null && canvasItem.Type != CanvasType.ControlInfo)
                    {
                        action(canvasItem);
                    }
                    // If the items run out before a ControlInfoEnd, the loop falls through and
                    // null is returned, discarding the collected group.
                    if (initCanvasItems.MoveNext())
                        continue;
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Update context of the barcode image.
        /// </summary>
        /// <param name="canvasItem">Canvas item for update.</param>
        public void UpdateContext(CanvasItem canvasItem)
        {
            // Item types not listed leave the state unchanged.
            switch (canvasItem.Type)
            {
                case CanvasType.PenWidth:
                    _state.PenWidth = ((PenWidth)canvasItem).PenThickness;
                    break;
                case CanvasType.BackColor:
                    _state.BackColor = ((BackColor)canvasItem).Color;
                    break;
                case CanvasType.ForeColor:
                    _state.ForeColor = ((ForeColor)canvasItem).Color;
                    break;
                case CanvasType.SelectFont:
                    // The index points into this page's font table; clearing the cached collection
                    // makes the next text draw build one for the new font.
                    _state.Font = _page.Fonts[((SelectFont)canvasItem).FontIndex];
                    _fontCollection = null;
                    break;
                case CanvasType.AlignLeft:
                    _state.TextAlignment = TextAlignment.Left;
                    break;
                case CanvasType.AlignRight:
                    _state.TextAlignment = TextAlignment.Right;
                    break;
                case CanvasType.AlignCenter:
                    _state.TextAlignment = TextAlignment.Center;
                    break;
                case CanvasType.TextAngle:
                    // Stored divided by -10 with integer division: an Angle of 900 becomes -90,
                    // which DrawText later normalizes to 270.
                    _state.TextAngle= ((TextAngle)canvasItem).Angle/-10;
                    break;
                case CanvasType.BackStyleTransparent:
                    _state.BackStyleTransparent = true;
                    break;
                case CanvasType.BackStyleOpaque:
                    _state.BackStyleTransparent = false;
                    break;
                case CanvasType.ResetContext:
                    // Restores every default, including a null font, so text is skipped until the
                    // next SelectFont.
                    _state = new RenderState2();
                    break;
            }
        }

        private MemoryStream CreateImage(IEnumerable<CanvasItem> controlGroup, float dpi)
        {
            // Example: at 192 dpi the multiplier is 2; it scales font sizes and SVG points, which
            // are laid out at 96 dpi.
            float dpiMultiplier = dpi / 96.0f;
            // The first ControlInfo in the group, the barcode's start marker, gives both the
            // bitmap size and the origin that GetDrawRect and UpdateClip subtract from every item.
            RectangleF bounds = ToDisplayBounds(controlGroup.OfType<ControlInfo>().First().Bounds, dpi);
            int width = (int)bounds.Width;
            int height = (int)bounds.Height;
            // Bounds are already scaled by dpi; the result is truncated to whole pixels.
            GcBitmap image = new GcBitmap(width, height, false, dpi, dpi);
            image.ApplyLicenseKey("LICENSE_KEY_PLACEHOLDER");
            // A transparent start means areas no item covers stay transparent in the PNG.
            using (GcBitmapGraphics graphics = image.CreateGraphics(Color.Transparent))
            {
                graphics.Renderer.Aliased = true;
                graphics.Renderer.InterpolationMode = InterpolationMode.Cubic;
                graphics.Renderer.SlowAntialiasing = true;
                graphics.Renderer.ForceAntialiasingForText = true;
                var clipStack = new Stack<IClipRegion>();
                // State and clip are updated before each item is drawn, so an item uses the state
                // set by itself and all earlier items in the group.
                foreach (var canvasItem in controlGroup)
                {
                    UpdateContext(canvasItem);
                    UpdateClip(canvasItem, graphics, clipStack, bounds, dpi);
                    DrawCanvasItem(canvasItem, graphics, bounds, dpi, dpiMultiplier, 96.0f);
                }       
            }

            var result = new MemoryStream();
            image.SaveAsPng(result);
            image.Dispose();
            // Rewound so the caller reads the PNG from its first byte.
            result.Position = 0;
            return result;
        }

        private void DrawCanvasItem(CanvasItem canvasItem, GcGraphics graphics, RectangleF imageBounds, float dpi, float dpiMultipier, float defaultDpi)
        {
            // Other types, such as markers, state and clip items, draw nothing here; EnhMeta and
            // PING items share the image path.
            CanvasType requestedType = canvasItem.Type;
            if (requestedType == CanvasType.DrawText2)
                DrawText((DrawText2)canvasItem, graphics, imageBounds, dpi, dpiMultipier, defaultDpi);
            else if (requestedType == CanvasType.Ellipse)
                DrawEllipse((Ellipse)canvasItem, graphics, imageBounds, dpi);
            else if (requestedType == CanvasType.SVG)
                DrawSvg((SVG)canvasItem, graphics, imageBounds, dpi, dpiMultipier);
            else if (requestedType == CanvasType.FillRect)
                FillRect((FillRect)canvasItem, graphics, imageBounds, dpi);
            else if (requestedType == CanvasType.EnhMeta || requestedType == CanvasType.PING)
                DrawImage((ResourcedCanvasItem)canvasItem, graphics, imageBounds, dpi);
        }

        private RectangleF GetDrawRect(RectangleF canvasItemBounds, RectangleF imageBounds, float dpi)
        {
            // Example: at 96 dpi an item at X=1.5 inside an image whose bounds start at X=1 lands
            // at 144 - 96 = 48 pixels.
            var drawRect = ToDisplayBounds(canvasItemBounds, dpi);
            drawRect.Offset(-imageBounds.X, -imageBounds.Y);
            return drawRect;
        }

        private TextFormat GetTextFormat(float dpiMultipier)
        {
            // The first font the factory returns for the selected font is used; when there is
            // none, FontName is set instead so the layout resolves the font by name.
            var font = FontCollection?.FirstOrDefault();
            // The size is multiplied by dpi/96 because the layout runs at 96 dpi while drawRect is
            // in target-dpi pixels: a 10 pt font at 192 dpi becomes 20.
            return new TextFormat
            {
                FontSize = _state.Font.Size * dpiMultipier,
                FontSizeInGraphicUnits = false,
                ForeColor = _state.ForeColor,
                FontBold = _state.Font.Bold,
                FontItalic = _state.Font.Italic,
                Strikethrough = _state.Font.Strikeout,
                Underline = _state.Font.Underline,
                Font = font,
                FontName = font == null ? _state.Font.Name : null,
            };
        }

        private GrapeCity.Documents.Text.TextAlignment GetTextAlignment()
        {
            // Center maps to Center, Right to Trailing, and anything else to Leading.
            return _state.TextAlignment == TextAlignment.Center ?
                GrapeCity.Documents.Text.TextAlignment.Center : _state.TextAlignment == TextAlignment.Right ?
                GrapeCity.Documents.Text.TextAlignment.Trailing : GrapeCity.Documents.Text.TextAlignment.Leading;
        }

        private TextLayout GetTextLayout(RectangleF drawRect, int textAngle, float dpi)
        {
            // At 90 and 270 degrees the text is laid out unrotated and then turned, so the box
            // width comes from the rect's height and vice versa; other angles, such as 45, keep
            // the rect's own dimensions.
            var shouldChangeDim = textAngle == 90 || textAngle == 270;
            return new TextLayout(dpi)
            {
                FontCollection = FontCollection,
                ParagraphAlignment = ParagraphAlignment.Center,
                TextAlignment = GetTextAlignment(),
                WrapMode = WrapMode.WordWrap,
                MaxWidth = shouldChangeDim ? drawRect.Height : drawRect.Width,
                MaxHeight = shouldChangeDim ? drawRect.Width : drawRect.Height,
                MaxLastLineOverflowFactor = 1,
                EllipsisCharCode = 0,
                FontFallbackScope = _fonts?.Scope ?? FontFallbackScope.None
            };
        }

        /// <summary>
        /// Picks the corner of drawRect that becomes the layout's top-left after DrawText's
        /// rotation: at 90 the layout's x-axis points up the screen, so it starts at the
        /// bottom-left; at 180 at the bottom-right; at 270 at the top-right.
        /// </summary>
        private static PointF GetLocation(RectangleF drawRect, int textAngle)
        {
            // the point at which the bounding box is drawn (the origin point of the transform).
            switch (textAngle)
            {
                case 90:
                    return new PointF(drawRect.Location.X, drawRect.Location.Y+ drawRect.Height);
                case 180:
                    return drawRect.Location + drawRect.Size;
                case 270:
                    return new PointF(drawRect.Location.X+drawRect.Width, drawRect.Location.Y);
                // Angles other than 90, 180 and 270 keep the top-left corner.
                default:
                    return drawRect.Location;
            }
        }

        private void DrawText(DrawText2 drawText, GcGraphics graphics, RectangleF imageBounds, float dpi, float dpiMultipier, float defaultDpi)
        {
            // With no font selected, or after a reset, no text is drawn.
            if (_state.Font == null)
                return;
            RectangleF drawRect = GetDrawRect(drawText.Bounds, imageBounds, dpi);
            var textFormat = GetTextFormat(dpiMultipier);
            // Brings the angle into 0..359 so negative stored values match GetLocation's cases:
            // (-90 % 360 + 360) % 360 = 270.
            var textAngle = (_state.TextAngle % 360 + 360) % 360;
            // The layout runs at 96 dpi, matching the font size scaling in GetTextFormat.
            var textLayout = GetTextLayout(drawRect, textAngle, defaultDpi);

            textLayout.Append(drawText.Text, textFormat);
            textLayout.PerformLayout(false);

            // The previous transform is saved and restored so the rotation affects only this text.
            var transform = graphics.Transform;
            var loc = GetLocation(drawRect, textAngle);
            // Rotates by minus the angle in radians around the layout origin, then moves that
            // origin to the chosen corner.
            graphics.Transform *= Matrix3x2.CreateRotation(-(float)(textAngle * Math.PI / 180)) * Matrix3x2.CreateTranslation(loc.X, loc.Y);
            graphics.DrawTextLayout(textLayout, PointF.Empty);
            graphics.Transform = transform;
        }

        private void DrawEllipse(IBordered canvasItem, GcGraphics graphics, RectangleF imageBounds, float dpi)
        {
            RectangleF drawRect = GetDrawRect(canvasItem.Bounds, imageBounds, dpi);
            // Filling needs a back color with nonzero alpha and an opaque back style; the outline
            // below needs only a fore color with nonzero alpha.
            if (_state.BackColor.A != Color.Transparent.A && !_state.BackStyleTransparent)
                graphics.FillEllipse(drawRect, _state.BackColor);

            if (_state.ForeColor.A != Color.Transparent.A)
                graphics.DrawEllipse(drawRect, _state.ForeColor, _state.PenWidth * dpi / 144, DashStyle.Solid);
        }

        private void DrawSvg(SVG canvasItem, GcGraphics graphics, RectangleF imageBounds, float dpi, float dpiMultipier)
        {
            var scale = dpiMultipier;
            RectangleF svgBounds = GetDrawRect(canvasItem.Bounds, imageBounds, dpi);

            XDocument svgDoc = XDocument.Load(new StringReader(canvasItem.SvgData));
            // Only the first polygon directly under the root is used, with or without the SVG
            // namespace; if the polygon or its points or fill attribute is missing, nothing is
            // drawn.
            var shapesEnumerator = svgDoc.Root?.Element("polygon") ?? svgDoc.Root?.Element(XName.Get("polygon", "http://www.w3.org/2000/svg"));
            if (shapesEnumerator == null)
                return;
            var pointsValue = shapesEnumerator.Attribute("points");
            var fillPathValue = shapesEnumerator.Attribute("fill");
            if (pointsValue == null || fillPathValue == null)
                return;
            // Each space-separated token must be an x,y pair of invariant-culture numbers; points
            // are scaled by dpi/96 and offset by the item's origin, e.g. 10,20 at 192 dpi with the
            // item at (5,5) gives (25,45).
            var points = pointsValue.Value.Split(' ').Select(p =>
            {
                var xy = p.Split(',');
                return new PointF((svgBounds.X + float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture) * scale),
                            (svgBounds.Y + float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture) * scale));
            }).ToArray();
            // The fill attribute is turned into a color by ToColor; Alternate is the even-odd fill
            // rule.
            graphics.FillPolygon(points, fillPathValue.Value.ToColor(), FillMode.Alternate);

        }

        private void FillRect(IBordered canvasItem, GcGraphics graphics, RectangleF imageBounds, float dpi)
        {
            RectangleF drawRect = GetDrawRect(canvasItem.Bounds, imageBounds, dpi);
            // Only the background is filled, under the same conditions as an ellipse fill; no
            // border is drawn.
            if (_state.BackColor.A != Color.Transparent.A && !_state.BackStyleTransparent)
                graphics.FillRectangle(drawRect, _state.BackColor);
        }

        private void DrawImage(ResourcedCanvasItem canvasItem, GcGraphics graphics, RectangleF imageBounds, float dpi)
        {
            RectangleF drawRect = GetDrawRect(canvasItem.Bounds, imageBounds, dpi);
            // Both item kinds are requested as PNG data, so a single bitmap load handles them.
            var imageData = canvasItem.ConvertImageData(new ImageFormat[] { ImageFormat.Png }, false);
            using (var image = new GcBitmap())
            {
                image.ApplyLicenseKey("LICENSE_KEY_PLACEHOLDER");
                image.Load(imageData.MemoryStream);
                // The image is scaled into drawRect, and the temporary bitmap is disposed right
                // after drawing.
                graphics.DrawImage(image, drawRect, null, ImageAlign.ScaleImage, 1f);
            }
            
        }

        private static RectangleF ToDisplayBounds(RectangleF bounds, float dpi)
        {
            // Example: (0.5, 0.25, 2, 1) at 96 dpi becomes (48, 24, 192, 96).
            return new RectangleF(bounds.X * dpi, bounds.Y * dpi, bounds.Width * dpi, bounds.Height * dpi);
        }

        private static void UpdateClip(CanvasItem canvasItem, GcBitmapGraphics graphics, Stack<IClipRegion> clipStack, RectangleF offset, float dpi)
        {
            // PushClipRect adds nothing, so each PopClipRect must follow an IntersectClip in the
            // same group; otherwise Stack.Pop throws InvalidOperationException on the empty stack.
            switch (canvasItem.Type)
            {
                case CanvasType.PopClipRect:
                    var clipToPop = clipStack.Pop();
                    graphics.PopClip(clipToPop);
                    clipToPop.Dispose();
                    break;
                case CanvasType.IntersectClip:
                    var bounds = ToDisplayBounds(((IntersectClip)canvasItem).Rectangle, dpi);
                    // Made relative to the image origin, as GetDrawRect does for drawn items.
                    bounds.Offset(-offset.X, -offset.Y); 
                    IClipRegion clip = graphics.CreateClipRegion(bounds);
                    graphics.PushClip(clip);
                    clipStack.Push(clip);
                    break;
                case CanvasType.PushClipRect:
                    break;
            }
        }

        /// <summary>
        /// Mutable drawing state whose constructor defines the defaults that ResetContext restores:
        /// black fore color, transparent back color, angle 0, left alignment, no font, opaque back
        /// style and pen width 0.
        /// </summary>
        private class RenderState2
        {
            public short PenWidth;
            public Color ForeColor;
            public Color BackColor;
            public int TextAngle;
            public TextAlignment TextAlignment;
            public GrapeCity.ActiveReports.Document.Drawing.Font Font;
            public bool BackStyleTransparent;

            internal RenderState2()
            {
                ForeColor = Color.Black;
                BackColor = Color.Transparent;
                TextAngle = 0;
                TextAlignment = TextAlignment.Left;
                Font = null;
                BackStyleTransparent = false;
            }
        }
    }
}

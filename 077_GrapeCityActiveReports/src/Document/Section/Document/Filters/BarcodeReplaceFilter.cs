/*
 * Renders the run of canvas items that makes up one barcode control into a PNG image held in a
 * memory stream. FilterCanvasItems scans from the enumerator's current item and collects
 * everything from a barcode ControlInfo up to its ControlInfoEnd, then hands the list to
 * CreateImage. CreateImage sizes a bitmap from the first ControlInfo's bounds and replays the
 * items in order through UpdateContext (pen, colors, font, alignment, angle), UpdateClip (clip
 * stack) and DrawCanvasItem (text, ellipses, SVG polygons, rectangles, images). Drawing state
 * lives in a RenderState field that persists between calls and is replaced only on ResetContext.
 */
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Document.Section.Foundation;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using FontCollection = GrapeCity.Documents.Text.FontCollection;
using GcTextAlignment = GrapeCity.Documents.Text.TextAlignment;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class BarcodeReplaceFilter
    {
        /// <summary>
        /// Current pen, colors, font, alignment and angle, changed by UpdateContext and read by the
        /// draw methods.
        /// </summary>
        private RenderState _state = new RenderState();
        private readonly IFilteredPage _page;
        private readonly IDocumentFontsFactory _fonts;
        private FontCollection _fontCollection;
        /// <summary>
        /// Loaded from the factory for the font selected at first access, then cached; later
        /// SelectFont items do not reload it, and it stays null when no factory was given.
        /// </summary>
        private FontCollection FontCollection => _fontCollection ?? (_fonts == null ? null : _fontCollection = _fonts.GetFonts(_state.Font));

        public BarcodeReplaceFilter(IFilteredPage page, IDocumentFontsFactory fonts)
        {
            _page = page;
            _fonts = fonts;
        }

        /// <summary>
        /// Expects the enumerator to be on an item already. If that item is not inside a barcode,
        /// it returns null at once without advancing. Otherwise it keeps calling MoveNext and
        /// collecting items until ControlInfoEnd, then returns the rendered PNG; if the enumerator
        /// runs out first, it returns null. The optional action sees each collected item except
        /// ControlInfo ones and the closing ControlInfoEnd.
        /// </summary>
        public MemoryStream FilterCanvasItems(IEnumerator<CanvasItem> initCanvasItems, float dpi, Action<CanvasItem> action = null)
        {
            var barcode = false;
            IList<CanvasItem> theTheActions = new List<CanvasItem>();
            while (true)
            {
                var item = initCanvasItems.Current;
                // The flag latches: once a barcode ControlInfo is seen, every following item is
                // collected whatever its type.
                if (item.Type == CanvasType.ControlInfo && ((ControlInfo)item).ControlType == ControlType.Barcode)
                    barcode = true;
                if (barcode)
                {
                    theTheActions.Add(item);
                    if (barcode && item.Type == CanvasType.ControlInfoEnd)
                    {
                        theTheActions.Add(item);
                        return CreateImage(theTheActions, dpi);
                    }
                    if (action != null && item.Type != CanvasType.ControlInfo)
                        action(item);
                    // Advancing only here leaves the enumerator on the ControlInfoEnd item when
                    // the image is returned.
                    if (initCanvasItems.MoveNext())
                        continue;
                }
                break;
            }
            return null;
        }

        /// <summary>
        /// Applies one state-changing item to _state; item types with no case leave the state
        /// untouched.
        /// </summary>
        public void UpdateContext(CanvasItem canvasItem)
        {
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
                    // The index refers to the font table of the page given to the constructor, so
                    // items must come from that page.
                    _state.Font = _page.Fonts[((SelectFont)canvasItem).FontIndex];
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
                    // Divides by -10, so a stored angle of 900 becomes -90, which DrawText later
                    // normalizes to 270.
                    _state.TextAngle = ((TextAngle)canvasItem).Angle / -10;
                    break;
                case CanvasType.BackStyleTransparent:
                    _state.BackStyleTransparent = true;
                    break;
                case CanvasType.BackStyleOpaque:
                    _state.BackStyleTransparent = false;
                    break;
                case CanvasType.ResetContext:
                    // Restores all defaults, including clearing the font, so text is skipped until
                    // the next SelectFont.
                    _state = new RenderState();
                    break;
            }
        }

        /// <summary>
        /// Needs at least one ControlInfo in the list, which FilterCanvasItems ensures. Example:
        /// dpi 192 gives dpiRatio 2, and a ControlInfo 1 by 0.5 units in size yields a 192 by 96
        /// pixel bitmap.
        /// </summary>
        private MemoryStream CreateImage(IEnumerable<CanvasItem> canvasItems, float dpi)
        {
            var dpiRatio = dpi / 96;
            var displayBounds = ToDisplayBounds(canvasItems.OfType<ControlInfo>().First().Bounds, dpi);
            // The size in pixels comes from the dpi scaling in ToDisplayBounds alone.
            var bitmap = new GcBitmap((int)displayBounds.Width, (int)displayBounds.Height, false, dpi, dpi);
            bitmap.ApplyLicenseKey("LICENSE-KEY-PLACEHOLDER");
            // A transparent background means only the barcode's own drawing shows in the PNG.
            using (var graphics = bitmap.CreateGraphics(Color.Transparent))
            {
                graphics.Renderer.Aliased = true;
                graphics.Renderer.InterpolationMode = InterpolationMode.Cubic;
                graphics.Renderer.SlowAntialiasing = true;
                graphics.Renderer.ForceAntialiasingForText = true;

                // Holds clips pushed by IntersectClip items so PopClipRect can remove them in
                // reverse order.
                var clipRegions = new Stack<IClipRegion>();

                foreach (var canvasItem in canvasItems)
                {
                    // State and clip changes are applied before the draw step, so each item is
                    // drawn with the settings of all items before it.
                    UpdateContext(canvasItem);
                    UpdateClip(canvasItem, graphics, clipRegions, displayBounds, dpi);
                    // Layout dpi is fixed at 96, and font size is scaled by dpiRatio instead.
                    DrawCanvasItem(canvasItem, graphics, displayBounds, dpi, dpiRatio, 96f);
                }
            }

            var ms = new MemoryStream();
            bitmap.SaveAsPng(ms);
            // The PNG bytes are already in the stream, so the bitmap can be released.
            bitmap.Dispose();
            // Rewound so callers read the PNG from its start.
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Dispatches on item type; state, clip and any other item types draw nothing here.
        /// </summary>
        private void DrawCanvasItem(CanvasItem canvasItem, GcGraphics graphics, RectangleF origBounds, float dpi, float dpiRatio, float layoutDpi)
        {
            if (canvasItem.Type == CanvasType.DrawText2)
                DrawText((DrawText2)canvasItem, graphics, origBounds, dpi, dpiRatio, layoutDpi);
            else if (canvasItem.Type == CanvasType.Ellipse)
                DrawEllipse((Ellipse)canvasItem, graphics, origBounds, dpi);
            else if (canvasItem.Type == CanvasType.SVG)
                DrawSvg((SVG)canvasItem, graphics, origBounds, dpi, dpiRatio);
            else if (canvasItem.Type == CanvasType.FillRect)
                FillRect((FillRect)canvasItem, graphics, origBounds, dpi);
            else if (canvasItem.Type == CanvasType.EnhMeta || canvasItem.Type == CanvasType.PING)
                DrawImage((ResourcedCanvasItem)canvasItem, graphics, origBounds, dpi);
        }

        /// <summary>
        /// Scales item bounds to pixels and shifts them so the barcode's top-left corner maps to
        /// the bitmap origin. Example: at dpi 100, an item at X 2.5 inside a barcode whose scaled X
        /// is 200 lands at pixel 50.
        /// </summary>
        private RectangleF GetDrawRect(RectangleF bounds, RectangleF origBounds, float dpi)
        {
            var bounds2 = ToDisplayBounds(bounds, dpi);
            bounds2.Offset(-origBounds.X, -origBounds.Y);
            return bounds2;
        }

        /// <summary>
        /// Uses the first font of the loaded collection when there is one; otherwise Font stays
        /// null and the font is looked up by name. Size is multiplied by the dpi ratio because
        /// layout runs at 96 dpi.
        /// </summary>
        private TextFormat GetTextFormat(float size)
        {
            var fallbackFont = FontCollection?.FirstOrDefault();
            return new TextFormat
            {
                FontSize = _state.Font.Size * size,
                FontSizeInGraphicUnits = false,
                ForeColor = _state.ForeColor,
                FontBold = _state.Font.Bold,
                FontItalic = _state.Font.Italic,
                Strikethrough = _state.Font.Strikeout,
                Underline = _state.Font.Underline,
                Font = fallbackFont,
                FontName = fallbackFont == null ? _state.Font.Name : null
            };
        }

        private GcTextAlignment GetTextAlignment()
        {
            return _state.TextAlignment == TextAlignment.Center
                ? GcTextAlignment.Center
                : _state.TextAlignment == TextAlignment.Right
                    ? GcTextAlignment.Trailing
                    : GcTextAlignment.Leading;
        }

        /// <summary>
        /// For 90 and 270 degrees the box's width and height are swapped, because the layout is
        /// drawn turned a quarter turn and must wrap along the box's height.
        /// </summary>
        private TextLayout GetTextLayout(RectangleF bounds, int textAngle, float layoutDpi)
        {
            var vertTextAngle = textAngle == 90 || textAngle == 270;
            return new TextLayout(layoutDpi)
            {
                FontCollection = FontCollection,
                ParagraphAlignment = ParagraphAlignment.Center,
                TextAlignment = GetTextAlignment(),
                WrapMode = WrapMode.WordWrap,
                MaxWidth = vertTextAngle ? bounds.Height : bounds.Width,
                MaxHeight = vertTextAngle ? bounds.Width : bounds.Height,
                MaxLastLineOverflowFactor = 1,
                EllipsisCharCode = 0,
                FontFallbackScope = _fonts?.Scope ?? default(FontFallbackScope)
            };
        }

        /// <summary>
        /// Gives the corner of the box that becomes the layout origin after rotating by the
        /// negative angle: bottom-left for 90, bottom-right for 180, top-right for 270 and top-left
        /// otherwise, so rotated text still falls inside the box.
        /// </summary>
        private static PointF GetLocation(RectangleF bounds, int textAngle)
        {
            switch (textAngle)
            {
                case 90:
                    return new PointF(bounds.Location.X, bounds.Location.Y + bounds.Height);
                case 180:
                    return bounds.Location + bounds.Size;
                case 270:
                    return new PointF(bounds.Location.X + bounds.Width, bounds.Location.Y);
                default:
                    return bounds.Location;
            }
        }

        private void DrawText(DrawText2 drawText, GcGraphics graphics, RectangleF origBounds, float dpi, float dpiRatio, float layoutDpi)
        {
            // Text is skipped until a font has been selected.
            if (_state.Font == null)
                return;
            var bounds = GetDrawRect(drawText.Bounds, origBounds, dpi);
            // Maps any integer into 0 to 359; for example -90 gives ((-90 % 360) + 360) % 360 =
            // 270.
            var angle = (_state.TextAngle % 360 + 360) % 360;

            var textFormat = GetTextFormat(dpiRatio);
            var layout = GetTextLayout(bounds, angle, layoutDpi);
            layout.Append(drawText.Text, textFormat);
            layout.PerformLayout(false);

            var tm = graphics.Transform;
            var loc = GetLocation(bounds, angle);
            // Rotation comes first, then translation to the pivot corner, both on top of the
            // current transform; the layout is then drawn at the origin of that rotated space.
            graphics.Transform *= Matrix3x2.CreateRotation((float)(-angle * Math.PI / 180)) * Matrix3x2.CreateTranslation(loc.X, loc.Y);
            graphics.DrawTextLayout(layout, PointF.Empty);

            // Restores the saved transform so later items are not rotated.
            graphics.Transform = tm;
        }

        private void DrawEllipse(IBordered ellipse, GcGraphics graphics, RectangleF origBounds, float dpi)
        {
            var displayBounds = GetDrawRect(ellipse.Bounds, origBounds, dpi);
            // Fills only when the back color is not fully transparent and the back style is
            // opaque.
            if (_state.BackColor.A != Color.Transparent.A && !_state.BackStyleTransparent)
            {
                graphics.FillEllipse(displayBounds, _state.BackColor);
            }
            // Draws the outline whenever the fore color is not fully transparent.
            if (_state.ForeColor.A != Color.Transparent.A)
            {
                // Pen width scales with dpi over 144; for example a pen width of 3 at 96 dpi draws
                // a 2 pixel line.
                graphics.DrawEllipse(displayBounds, _state.ForeColor, _state.PenWidth * dpi / 144.0f); // penWidth
            }
        }

        /// <summary>
        /// Draws only the first polygon element directly under the SVG root, found with or without
        /// the SVG namespace. A polygon that lacks points or fill is skipped, and other SVG content
        /// is ignored.
        /// </summary>
        private void DrawSvg(SVG svg, GcGraphics graphics, RectangleF origBounds, float dpi, float dpiRatio)
        {
            var scale = dpiRatio;
            var svgBounds = GetDrawRect(svg.Bounds, origBounds, dpi);
            var svgDoc = XDocument.Load(new StringReader(svg.SvgData));
            var polygon = svgDoc.Root?.Element("polygon") ?? svgDoc.Root?.Element(XName.Get("polygon", "http://www.w3.org/2000/svg"));
            if (polygon == null)
                return;
            var pointsAttr = polygon.Attribute("points");
            var fillAttr = polygon.Attribute("fill");
            if (pointsAttr == null || fillAttr == null)
                return;
            // Points are space-separated x,y pairs parsed with invariant culture, scaled by the
            // dpi ratio and offset to the item's box; for example "10,5" at dpiRatio 2 in a box at
            // 40,0 gives 60,10.
            var points = pointsAttr.Value.Split(' ').Select(f =>
            {
                var arr = f.Split(',');
                return new PointF(svgBounds.X + float.Parse(arr[0], System.Globalization.CultureInfo.InvariantCulture) * scale,
                    svgBounds.Y + float.Parse(arr[1], System.Globalization.CultureInfo.InvariantCulture) * scale);
            }).ToArray();
            var color = fillAttr.Value.ToColor();
            // Alternate is the even-odd fill rule, so overlapping areas of a self-intersecting
            // polygon stay unfilled.
            graphics.FillPolygon(points, color, FillMode.Alternate);
        }

        private void FillRect(IBordered rect, GcGraphics graphics, RectangleF origBounds, float dpi)
        {
            // Uses the same fill rule as the ellipse; rectangles get no outline.
            var displayBounds = GetDrawRect(rect.Bounds, origBounds, dpi);
            if (_state.BackColor.A != Color.Transparent.A &&
                !_state.BackStyleTransparent)
                graphics.FillRectangle(displayBounds, _state.BackColor);
        }

        private void DrawImage(ResourcedCanvasItem resourceImage, GcGraphics graphics, RectangleF origBounds, float dpi)
        {
            var displayBounds = GetDrawRect(resourceImage.Bounds, origBounds, dpi);
            // The image is converted to PNG before loading; if conversion gives no stream, nothing
            // is drawn.
            var imageData = resourceImage.ConvertImageData(new[] { Drawing.Imaging.ImageFormat.Png }, false);
            if (imageData.MemoryStream == null)
                return;
            using (var image = new GcBitmap())
            {
                image.ApplyLicenseKey("LICENSE-KEY-PLACEHOLDER");
                image.Load(imageData.MemoryStream);
                graphics.DrawImage(image, displayBounds, null, ImageAlign.ScaleImage);
            }
        }

        /// <summary>
        /// Multiplies every coordinate by dpi; for example a width of 1.5 at 96 dpi becomes 144
        /// pixels.
        /// </summary>
        private static RectangleF ToDisplayBounds(RectangleF bounds, float dpi)
        {
            return new RectangleF(bounds.X * dpi,
                                         bounds.Y * dpi,
                                         bounds.Width * dpi,
                                         bounds.Height * dpi);
        }
        
        /// <summary>
        /// PushClipRect is ignored. IntersectClip pushes a clip for its rectangle in bitmap
        /// coordinates, and PopClipRect removes and disposes the most recent one, so each pop
        /// relies on an earlier IntersectClip, since Stack.Pop throws on an empty stack.
        /// </summary>
        private static void UpdateClip(CanvasItem canvasItem, GcBitmapGraphics graphics, Stack<IClipRegion> clipRegions, RectangleF origBounds, float dpi)
        {
            switch (canvasItem.Type)
            {
                case CanvasType.PushClipRect:
                    break;
                case CanvasType.PopClipRect:
                    var popClip = clipRegions.Pop();
                    graphics.PopClip(popClip);
                    popClip.Dispose();
                    break;
                case CanvasType.IntersectClip:
                    var rect = ToDisplayBounds(((IntersectClip)canvasItem).Rectangle, dpi);
                    rect.Offset(-origBounds.X, -origBounds.Y);
                    var pushClip = graphics.CreateClipRegion(rect);
                    graphics.PushClip(pushClip);
                    clipRegions.Push(pushClip);
                    break;
            }
        }

        /// <summary>
        /// Defaults are a black fore color, a transparent back color, zero angle and pen width,
        /// left alignment, no font and an opaque back style.
        /// </summary>
        private class RenderState
        {
            public short PenWidth;
            public Color ForeColor;
            public Color BackColor;
            public int TextAngle;
            public TextAlignment TextAlignment;
            public Drawing.Font Font;
            public bool BackStyleTransparent;

            internal RenderState()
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

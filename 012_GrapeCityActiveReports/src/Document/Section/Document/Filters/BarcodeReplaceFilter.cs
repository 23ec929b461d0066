/*
 * Renders the canvas items that lie between a DataMatrix start marker and its end marker into a
 * PNG bitmap sized to the barcode's bounds. FilterCanvasItems collects the marked items from an
 * enumerator and hands them to CreateImage, which replays them in order. For each item,
 * UpdateContext applies state changes such as colors, pen width, font, alignment and angle to a
 * shared RenderState, UpdateClip pushes or pops clip regions, and DrawCanvasItem draws it. Item
 * bounds are scaled by dpi and shifted so the barcode's top-left corner becomes the bitmap origin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Core.Document;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Document.Drawing;
using NIRenderer = GrapeCity.ActiveReports.Rendering.Tools;
using CanvasItem = GrapeCity.ActiveReports.Document.Section.CanvasItem;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using RectangleF = System.Drawing.RectangleF;
using TextFormat = GrapeCity.Documents.Text.TextFormat;
using FontCollection = GrapeCity.Documents.Text.FontCollection;

namespace GrapeCity.ActiveReports.Document.Section.Document.Filters
{
    using static NIRenderer.ColorExtension;
    using GrapeCity.ActiveReports.Document.Drawing.Imaging;

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.CLSCompliant(false)]
    public partial class BarcodeReplaceFilter
    {
        private readonly IFilteredPage _page;
        /// <summary>
        /// Supplies font collections and the fallback scope for text layout. It may be null, in
        /// which case text layout looks the font up by name and uses the default fallback scope.
        /// </summary>
        private readonly IDocumentFontsFactory _fonts;

        private FontCollection _fontCollection;
        /// <summary>
        /// Resolved from the font current at first access and then cached for the life of the
        /// filter; null when there is no fonts factory.
        /// </summary>
        private FontCollection FontCollection => _fontCollection ?? (_fontCollection = _fonts?.GetFonts(_state.Font));

        /// <summary>
        /// Drawing state shared by UpdateContext and the draw helpers; it carries over from item to
        /// item until a TransformReset replaces it.
        /// </summary>
        private RenderState _state = new RenderState();

        public BarcodeReplaceFilter(IFilteredPage page, IDocumentFontsFactory fonts)
        {
            _page = page;
            _fonts = fonts;
        }

        /// <summary>
        /// Reads from the enumerator's current item onward, so MoveNext must already have been
        /// called. If that item is not a DataMatrix start marker, it returns null without
        /// advancing. Otherwise it collects items up to the end marker, renders them and returns
        /// the PNG, leaving the enumerator on the end item. It also returns null if the items run
        /// out before an end marker. The optional action sees each collected item except the two
        /// markers.
        /// </summary>
        public MemoryStream FilterCanvasItems(IEnumerator<CanvasItem> initCanvasItems, float dpi, Action<CanvasItem> action = null)
        {
            var startFilter = false;
            IList<CanvasItem> filteredItems = new List<CanvasItem>();

            do
            {
                var item = initCanvasItems.Current;
                // The cast runs only for start markers, and only a DataMatrix control type begins
                // collection.
                if (item.Type == CanvasType.PdfDataMatrixStart && ((ControlInfo)item).ControlType == ControlType.DataMatrix)
                    startFilter = true;

                if (startFilter)
                {
                    filteredItems.Add(item);

                    if ((startFilter && item.Type == CanvasType.PdfDataMatrixEnd))
                    {
                        filteredItems.Add(item);
                        var m = CreateImage(filteredItems, dpi);
                        return m;
                    }

                    if (action != null && item.Type != CanvasType.PdfDataMatrixStart)
                        action(item);
                }
                else
                {
                    break;
                }
            } while (initCanvasItems.MoveNext());

            return null;
        }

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
                    // FontIndex selects an entry in the page's font table.
                    _state.Font = _page.Fonts[(int)((SelectFont)canvasItem).FontIndex];
                    break;
                case CanvasType.TextAlignLeft:
                    _state.TextAlignment = TextAlignment.Left;
                    break;
                case CanvasType.TextAlignCenter:
                    _state.TextAlignment = TextAlignment.Center;
                    break;
                case CanvasType.TextAlignRight:
                    _state.TextAlignment = TextAlignment.Right;
                    break;
                case CanvasType.TextAngle:
                    // Dividing by -10 turns an item angle of 900 into -90, which DrawText later
                    // normalizes to 270.
                    _state.TextAngle = ((TextAngle)canvasItem).Angle / -10;
                    break;
                case CanvasType.BackStyleTransparent:
                    _state.BackStyleTransparent = true;
                    break;
                case CanvasType.BackStyleTransparentOff:
                    _state.BackStyleTransparent = false;
                    break;
                case CanvasType.TransformReset:
                    // Restores every default, including clearing the font, so text is skipped
                    // until the next SelectFont.
                    _state = new RenderState();
                    break;
            }
        }

        /// <summary>
        /// The bitmap covers the bounds of the first ControlInfo, which is the start marker
        /// collected first. Items are replayed in list order, updating state and clip before
        /// drawing, so each draw sees what earlier items set. At 192 dpi, a barcode 1.5 wide gives
        /// a 288-pixel-wide bitmap and a dpiScale of 2.
        /// </summary>
        private MemoryStream CreateImage(IEnumerable<CanvasItem> canvasItems, float dpi)
        {
            var dpiScale = dpi / 96f;
            var barcodeRect = ToDisplayBounds(canvasItems.OfType<ControlInfo>().First().Bounds, dpi);

            // Bounds are multiplied by dpi. At 96 dpi, a bounds width of 1 gives 96 pixels.
            var bitmap = new GcBitmap((int) barcodeRect.Width, (int) barcodeRect.Height,
                false, dpi, dpi);
            bitmap.ApplyLicenseKey("YOUR_LICENSE_KEY");

            using (var g = bitmap.CreateGraphics(Color.Transparent))
            {
                g.Renderer.Aliased = true;
                g.Renderer.InterpolationMode = InterpolationMode.Cubic;
                g.Renderer.SlowAntialiasing = true;
                g.Renderer.ForceAntialiasingForText = true;
                var clipStack = new Stack<IClipRegion>();
                foreach (var ci in canvasItems)
                {
                    UpdateContext(ci);
                    UpdateClip(ci, g, clipStack, barcodeRect, dpi);
                    DrawCanvasItem(ci, g, barcodeRect, dpi, dpiScale, 96f);
                }
            }

            var stream = new MemoryStream();
            bitmap.SaveAsPng(stream);
            bitmap.Dispose();

            // Rewound so the caller reads the PNG from its start; the caller owns the stream.
            stream.Position = 0;

            return stream;
        }

        /// <summary>
        /// Converts to pixels relative to the barcode. At 96 dpi, a barcode at (1, 1) and an item
        /// at (1.25, 1) give a rectangle starting at (24, 0).
        /// </summary>
        private RectangleF GetDrawRect(RectangleF canvasItemBounds, RectangleF barcodeRect, float dpi)
        {
            var drawRect = ToDisplayBounds(canvasItemBounds, dpi);
            drawRect.Offset(-barcodeRect.X, -barcodeRect.Y);
            return drawRect;
        }

        /// <summary>
        /// The size is the font size times scale. The first font of the collection is used when
        /// there is one; otherwise the layout resolves the font by name.
        /// </summary>
        private TextFormat GetTextFormat(float scale)
        {
            var f = FontCollection?.FirstOrDefault();
            return new TextFormat
            {
                FontSize = _state.Font.Size * scale,
                FontSizeInGraphicUnits = false,
                ForeColor = _state.ForeColor,
                FontBold = _state.Font.Bold,
                FontItalic = _state.Font.Italic,
                Strikethrough = _state.Font.Strikeout,
                Underline = _state.Font.Underline,
                Font = f,
                FontName = f is null ? _state.Font.Name : null
            };
        }

        private GrapeCity.Documents.Text.TextAlignment GetTextAlignment()
        {
            GrapeCity.Documents.Text.TextAlignment textAlignment;
            switch (_state.TextAlignment)
            {
                case TextAlignment.Right:
                    textAlignment = GrapeCity.Documents.Text.TextAlignment.Center;
                    break;
                case TextAlignment.Center:
                    textAlignment = GrapeCity.Documents.Text.TextAlignment.Trailing;
                    break;
                default:
                    textAlignment = GrapeCity.Documents.Text.TextAlignment.Leading;
                    break;
            }
            return textAlignment;
        }

        /// <summary>
        /// For 90 and 270 degrees the width and height limits are swapped, because the layout is
        /// built unrotated and turned afterwards. Text wraps at characters, is centred vertically
        /// and gets no ellipsis.
        /// </summary>
        private TextLayout GetTextLayout(RectangleF textRect, int textAngle, float resolution)
        {
            var isVertical = textAngle == 90 || textAngle == 270;
            return new TextLayout(resolution)
            {
                FontCollection = FontCollection,
                ParagraphAlignment = GrapeCity.Documents.Text.ParagraphAlignment.Center,
                TextAlignment = GetTextAlignment(),
                WrapMode = GrapeCity.Documents.Text.WrapMode.CharWrap,
                MaxWidth = isVertical ? textRect.Height : textRect.Width,
                MaxHeight = isVertical ? textRect.Width : textRect.Height,
                MaxLastLineOverflowFactor = 1.0f,
                EllipsisCharCode = 0,
                FontFallbackScope = _fonts?.Scope ?? default(FontFallbackScope)
            };
        }

        /// <summary>
        /// Chooses the corner that becomes the layout origin: bottom-left for 90, bottom-right for
        /// 180, top-right for 270 and top-left for any other angle.
        /// </summary>
        private static PointF GetLocation(RectangleF textRect, int textAngle)
        {
            switch (textAngle)
            {
                case 90:
                    return new PointF(textRect.Location.X, textRect.Location.Y + textRect.Height);
                case 180:
                    return textRect.Location + textRect.Size;
                case 270:
                    return new PointF(textRect.Location.X + textRect.Width, textRect.Location.Y);
                default:
                    return textRect.Location;
            }
        }

        private void DrawText(DrawText2 drawText2, GcGraphics g, RectangleF barcodeRect, float dpi, float scale, float resolution)
        {
            // Nothing is drawn until a SelectFont has set a font.
            if (_state.Font is null)
                return;

            var drawRect = GetDrawRect(drawText2.Bounds, barcodeRect, dpi);
            // Brings any angle, negative ones included, into 0 to 359: -90 gives (-90 + 360) % 360
            // = 270.
            var textAngle = (_state.TextAngle % 360 + 360) % 360;
            var textFormat = GetTextFormat(scale);

            var textLayout = GetTextLayout(drawRect, textAngle, resolution);
            textLayout.Append(drawText2.Text, textFormat);
            textLayout.PerformLayout(false);

            var oldTransform = g.Transform;

            var origin = GetLocation(drawRect, textAngle);
            // Rotates about the layout origin, then moves it to the chosen corner, on top of the
            // current transform.
            g.Transform *= Matrix3x2.CreateRotation((float) (-textAngle * Math.PI / 180)) *
                           Matrix3x2.CreateTranslation(origin.X, origin.Y);

            g.DrawTextLayout(textLayout, PointF.Empty);

            // Restored so the rotation does not carry over to later items.
            g.Transform = oldTransform;
        }

        private void DrawEllipse(IBordered borderedCanvasItem, GcGraphics g, RectangleF barcodeRect, float dpi)
        {
            var drawRect = GetDrawRect(borderedCanvasItem.Bounds, barcodeRect, dpi);

            // Filled only when the back color has some opacity and the back style is not
            // transparent.
            if (_state.BackColor.A != Color.Transparent.A && !_state.BackStyleTransparent)
                g.FillEllipse(drawRect, _state.BackColor);

            // The pen width is scaled by dpi / 144, so width 3 at 96 dpi draws 2 pixels wide.
            if (_state.ForeColor.A != Color.Transparent.A)
                g.DrawEllipse(drawRect, _state.ForeColor, _state.PenWidth * dpi / 144, DashStyle.Solid);
        }

        /// <summary>
        /// Draws only the first polygon child of the root, matched with or without the SVG
        /// namespace; if it, its points or its fill is missing, nothing is drawn. With scale 2 and
        /// the item at (10, 5), the pair "3,4" lands at (16, 13).
        /// </summary>
        private void DrawSvg(SVG svg, GcGraphics g, RectangleF barcodeRect, float dpi, float scale)
        {
            var svgBounds = GetDrawRect(svg.Bounds, barcodeRect, dpi);

            var xml = XDocument.Load(new StringReader(svg.SvgData));
            var polygon = xml.Root?.Element("polygon") ?? xml.Root?.Element(XName.Get("polygon", "http://www.w3.org/2000/svg"));
            if (polygon == null) return;

            var pointsAttribute = polygon.Attribute("points");
            var fillAttribute = polygon.Attribute("fill");
            if (pointsAttribute == null || fillAttribute == null)
                return;

            var pointsXY = pointsAttribute.Value.Split(' ');
            var points = pointsXY.Select(s =>
            {
                string[] xy = s.Split(',');
                return new PointF(
                    svgBounds.X + float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture) * scale,
                    svgBounds.Y + float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture) * scale);
            }).ToArray();
            
            g.FillPolygon(points, fillAttribute.Value.ToColor(), FillMode.Alternate);
        }

        private void FillRect(IBordered borderedCanvasItem, GcGraphics g, RectangleF barcodeRect, float dpi)
        {
            var drawRect = GetDrawRect(borderedCanvasItem.Bounds, barcodeRect, dpi);
            if (_state.BackColor.A != Color.Transparent.A &&
                !_state.BackStyleTransparent)
                g.FillRectangle(drawRect, _state.BackColor);
        }

        /// <summary>
        /// The image is converted to PNG first and skipped when that yields no stream. It is
        /// stretched to the draw rectangle, and its bitmap is disposed right after drawing.
        /// </summary>
        private void DrawImage(ResourcedCanvasItem imageItem, GcGraphics g, RectangleF barcodeRect, float dpi)
        {
            var drawRect = GetDrawRect(imageItem.Bounds, barcodeRect, dpi);
            var imageData = imageItem.ConvertImageData(new[] {ImageFormat.Png}, false);
            if (imageData.MemoryStream == null)
                return;

            using (var image = new GcBitmap())
            {
                image.ApplyLicenseKey("YOUR_LICENSE_KEY");
                image.Load(imageData.MemoryStream);
                g.DrawImage(image, drawRect, null, ImageAlign.ScaleImage, 1f);
            }
        }

        /// <summary>
        /// Scales only; GetDrawRect and UpdateClip add the shift to barcode-relative coordinates.
        /// </summary>
        private static RectangleF ToDisplayBounds(RectangleF bounds, float dpi) =>
            new RectangleF(bounds.X * dpi, bounds.Y * dpi, bounds.Width * dpi, bounds.Height * dpi);

        /// <summary>
        /// Clip rectangles go onto both the graphics and the stack, and each ClipRestore pops and
        /// disposes the latest one. Clips and restores must therefore pair in last-in, first-out
        /// order, and a restore on an empty stack makes Pop throw.
        /// </summary>
        private static void UpdateClip(CanvasItem canvasItem, GcBitmapGraphics g, Stack<IClipRegion> clipStack, RectangleF barcodeRect, float dpi)
        {
            switch (canvasItem.Type)
            {
                case CanvasType.ClipRestore:
                    IClipRegion clip = clipStack.Pop();
                    g.PopClip(clip);
                    clip.Dispose();
                    break;
                case CanvasType.ClipRectangle:
                    var drawRect = ToDisplayBounds(((IntersectClip)canvasItem).Rectangle, dpi);
                    drawRect.Offset(-barcodeRect.X, -barcodeRect.Y);
                    var clipRegion = g.CreateClipRegion(drawRect);
                    g.PushClip(clipRegion);
                    clipStack.Push(clipRegion);
                    break;
            }
        }

        /// <summary>
        /// Defaults are black fore color, transparent back color, pen width 0, angle 0, left
        /// alignment and no font.
        /// </summary>
        private class RenderState
        {
            public short PenWidth = 0;
            public Color ForeColor = Color.Black;
            public Color BackColor = Color.Transparent;
            public int TextAngle = 0;
            public TextAlignment TextAlignment = TextAlignment.Left;
            public Font Font = null;
            public bool BackStyleTransparent = false;
        }
    }
}

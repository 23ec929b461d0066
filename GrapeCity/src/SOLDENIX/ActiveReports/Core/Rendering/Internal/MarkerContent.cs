/*
 * The symbol part of a map legend entry: it sizes and draws a marker filled and outlined with the
 * item style. The marker is a rounded line, a rectangle, a predefined shape or an image. Its size
 * comes from the explicit Size or, without one, from the text font size. Measure adds a margin of
 * a fifth of that font value on every side. Render recomputes the same marker size and centres it
 * inside the bounds, shrunk by that margin. Most shapes and images are drawn by MarkerGeometry
 * through renderMarker, which maps legend styles to map marker styles. When Marker is Image,
 * MarkerImage is expected to be set before measuring or rendering.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Drawing;
    using System.Numerics;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Tools;
    using Drawing = GrapeCity.ActiveReports.Drawing;

    #region Internal classes

    /// <summary>
    /// Represents an entry in the map legend.
    /// </summary>
    internal sealed class MarkerContent : IMapTextElement
    {
        /// <summary>
        /// The item style gives the marker fill and border through CreateBrush and CreateBorderPen.
        /// TextStyle is only read for its font size, which sets the margin and the default marker
        /// size.
        /// </summary>
        private readonly IStyle _style; // style of an item
        private IStyle _textStyle; // TextStyle
        private MapLegendMarkerStyle _marker; // Marker
        private int? _size; // Size
        private IMapMarkerImage _markerImage; // MarkerImage

        public MarkerContent(MapLegendMarkerStyle marker, int? size, IStyle style, IStyle textStyle)
        {
            Marker = marker;
            Size = size;
            _style = style;
            TextStyle = textStyle;
        }

        /// <summary>
        /// Gets the style for the text of the label.
        /// </summary>
        public IStyle TextStyle
        {
            get => _textStyle;
            private set => _textStyle = value;
        }

        /// <summary>
        /// Gets the marker of the legend item.
        /// </summary>
        public MapLegendMarkerStyle Marker
        {
            get => _marker;
            private set => _marker = value;
        }

        /// <summary>
        /// The size of the marker.
        /// </summary>
        public int? Size
        {
            get => _size;
            private set => _size = value;
        }

        /// <summary>
        /// Gets or sets the custom marker image of this item or <see langword="null"/>.
        /// </summary>
        /// <remarks>
        /// If <see langword="null"/>, <see cref="Marker"/> is used instead. If not <see langword="null"/>,
        /// then the value of <c>Marker</c> is disregarded.
        /// </remarks>
        public IMapMarkerImage MarkerImage
        {
            get => _markerImage;
            set => _markerImage = value;
        }

        /// <summary>
        /// Returns the marker size without the margin. An explicit Size replaces the size derived
        /// from the font value pt, and the size rules differ by style.
        /// </summary>
        private SizeF MeasureMarker(float pt, GrapeCity.ActiveReports.Drawing.IDrawingCanvas drawingCanvas)
        {
            float minWidth, width, height;
            switch (Marker)
            {
                case MapLegendMarkerStyle.Line:
                    // A line is at least 45 high and eight times as wide as it is high. With pt
                    // 200 and no Size, the height is 100 and the width 800. With Size 10, the
                    // height is raised to 45 and the width becomes 360.
                    height = Math.Max(!Size.HasValue ? pt / 2 : Size.Value, 45);
                    width = 8 * height;
                    break;
                case MapLegendMarkerStyle.Rectangle:
                    // A rectangle without Size is 2pt wide and 0.8pt high: pt 200 gives 400 x 160.
                    // With Size, it is a square of that side.
                    if (!Size.HasValue)
                    {
                        width = 2 * pt;
                        height = pt * 0.8f;
                    }
                    else
                    {
                        width = height = Size.Value;
                    }

                    break;
                case MapLegendMarkerStyle.Image:
                    // An image takes the natural size of the image created from MarkerImage.Image,
                    // and that image is disposed once its size is read. With no canvas the size is
                    // SizeF.Empty, so Measure returns only the margins.
                    if (drawingCanvas != null)
                    {
                        using (Drawing.ImageEx image = drawingCanvas.CreateImage(MarkerImage.Image))
                        {
                            return image.Size;
                        }
                    }

                    return SizeF.Empty;
                default:
                    // Every other style is a square whose side is Size, or pt when Size is unset.
                    minWidth = !Size.HasValue ? pt : Size.Value;
                    height = minWidth;
                    width = minWidth;
                    break;
            }

            return new SizeF(width, height);
        }

        public SizeF Measure(
            GrapeCity.ActiveReports.Drawing.ITextMetricsProvider textMetricsProvider,
            GrapeCity.ActiveReports.Drawing.IDrawingCanvas drawingCanvas,
            SizeF constraint)
        {
            float pt = TextStyle.FontSize.ToTwips();
            // The margin on each side is a fifth of pt. With pt 200 the margin is 40, so a 400 x
            // 160 rectangle measures 480 x 240.
            float interval = pt / 5;

            SizeF size = MeasureMarker(pt, drawingCanvas);
            return new SizeF(size.Width + (2 * interval), size.Height + (2 * interval));
        }

        public void Render(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice mapRenderDevice, RectangleF bounds)
        {
            Drawing.IDrawingCanvas device = mapRenderDevice.Canvas;
            float pt = TextStyle.FontSize.ToTwips();
            float interval = pt / 5;

            // This is recomputed from the same inputs as Measure, so the marker keeps the size
            // that was measured for it.
            SizeF renderedSize = MeasureMarker(pt, device);

            RectangleF noPaddingBounds = bounds;
            // The bounds shrink by the margin, then the marker is centred in what remains. For
            // bounds of 600 x 240 at the origin with a 400 x 160 marker, the inner area starts at
            // X 40 and is 520 wide. X then moves by (520 - 400) / 2 = 60, to 100.
            noPaddingBounds.Inflate(-interval, -interval);
            noPaddingBounds.X += (noPaddingBounds.Width - renderedSize.Width) / 2;
            noPaddingBounds.Y += (noPaddingBounds.Height - renderedSize.Height) / 2;

            RectangleF markerBounds = new RectangleF(noPaddingBounds.X, noPaddingBounds.Y, renderedSize.Width, renderedSize.Height);
            // The brush is built for the marker rectangle. The brush and pen are both disposed
            // when the switch ends, including on the early return.
            using (Drawing.BrushEx brush = device.CreateBrush(_style, markerBounds))
            using (Drawing.PenEx borderPen = device.CreateBorderPen(_style))
            {
                switch (Marker)
                {
                    // A style with no case below, such as None, draws nothing.
                    default:
                        return;

                    case MapLegendMarkerStyle.Rectangle:
                        device.FillRectangle(brush, markerBounds);
                        device.DrawRectangle(borderPen, markerBounds);
                        break;
                    case MapLegendMarkerStyle.Line:
                        // Builds a capsule. A half circle as wide as the marker height runs from
                        // 90 degrees through a 180 degree sweep. The top edge goes to the right
                        // end less the radius. A second half circle runs from -90 degrees, and
                        // closing the figure adds the bottom edge. For 800 x 100, the right arc's
                        // box starts at X + 700.
                        Drawing.PathEx linePath = new Drawing.PathEx();
                        float lineSize = markerBounds.Height;
                        linePath.AddArc(markerBounds.X, markerBounds.Y, lineSize, lineSize, 90, 180);
                        linePath.AddLineTo(new Vector2(markerBounds.X + markerBounds.Width - (lineSize / 2), markerBounds.Y));
                        linePath.AddArc(markerBounds.X + markerBounds.Width - lineSize, markerBounds.Y, lineSize, lineSize, -90, 180);
                        linePath.CloseAllFigures();
                        device.DrawAndFillPath(borderPen, brush, linePath);
                        break;
                    case MapLegendMarkerStyle.Circle:
                    case MapLegendMarkerStyle.Square:
                    case MapLegendMarkerStyle.Diamond:
                    case MapLegendMarkerStyle.Triangle:
                    case MapLegendMarkerStyle.Trapezoid:
                    case MapLegendMarkerStyle.Star:
                    case MapLegendMarkerStyle.Pentagon:
                    case MapLegendMarkerStyle.Image:
                        // Centred shapes and images receive the centre of the marker rectangle and
                        // its height as their size.
                        renderMarker(mapRenderDevice, brush, borderPen, markerBounds.X + (markerBounds.Width / 2), markerBounds.Y + (markerBounds.Height / 2), markerBounds.Height);
                        break;
                    case MapLegendMarkerStyle.PushPin:
                        // A push pin is anchored at the bottom-right corner of the marker
                        // rectangle, not at its centre.
                        renderMarker(mapRenderDevice, brush, borderPen, markerBounds.X + markerBounds.Width, markerBounds.Y + markerBounds.Height, markerBounds.Height);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws one marker at the point (x, y) with the given size. The legend style is first
        /// mapped to a map marker style with convert, so MarkerGeometry can build it.
        /// </summary>
        private void renderMarker(GrapeCity.ActiveReports.Rendering.Components.Map.IMapRenderDevice mapRenderDevice, Drawing.BrushEx brush, Drawing.PenEx borderPen, float x, float y, float size)
        {
            Drawing.IDrawingCanvas canvas = mapRenderDevice.Canvas;
            MapMarkerStyle markerType = convert(Marker);
            if (markerType == MapMarkerStyle.Image)
            {
                // If no marker image can be created, nothing is drawn. Otherwise the image is
                // drawn centred on (x, y) at its own created size.
                ImageInfo image = MarkerGeometry.CreateMarkerImage(MarkerImage, canvas, size, 0);
                if (image == null)
                {
                    return;
                }

                using (Drawing.ImageEx imagem = canvas.CreateImage(image))
                {
                    SizeF sme = imagem.Size;
                    canvas.DrawImage(imagem, x - (sme.Width / 2), y - (sme.Height / 2), sme.Width, sme.Height, 100);
                }
            }
            else
            {
                // For every other style, MarkerGeometry builds a path around the point, and the
                // path is outlined and filled with the same pen and brush.
                Drawing.PathEx path = MarkerGeometry.CreateMarker(canvas, markerType, new PointF(x, y), size);
                canvas.DrawAndFillPath(borderPen, brush, path);
            }
        }

        /// <summary>
        /// Convert map marker style to map legend marker style ignoring Wedge and PushPin.
        /// </summary>
        public static MapLegendMarkerStyle Convert(MapMarkerStyle style)
        {
            // Rectangle becomes Square, and Wedge becomes Triangle, so Wedge comes back as
            // Triangle through convert. Styles without a case give None.
            switch (style)
            {
                case MapMarkerStyle.Rectangle:
                    return MapLegendMarkerStyle.Square;
                case MapMarkerStyle.Circle:
                    return MapLegendMarkerStyle.Circle;
                case MapMarkerStyle.Diamond:
                    return MapLegendMarkerStyle.Diamond;
                case MapMarkerStyle.Triangle:
                    return MapLegendMarkerStyle.Triangle;
                case MapMarkerStyle.Trapezoid:
                    return MapLegendMarkerStyle.Trapezoid;
                case MapMarkerStyle.Star:
                    return MapLegendMarkerStyle.Star;
                case MapMarkerStyle.Wedge:
                    return MapLegendMarkerStyle.Triangle;
                case MapMarkerStyle.Pentagon:
                    return MapLegendMarkerStyle.Pentagon;
                case MapMarkerStyle.PushPin:
                    return MapLegendMarkerStyle.PushPin;
                case MapMarkerStyle.Image:
                    return MapLegendMarkerStyle.Image;
                default:
                    return MapLegendMarkerStyle.None;
            }
        }

        /// <summary>
        /// The reverse mapping used by renderMarker. Legend Rectangle and Line have no case and
        /// give None, but Render draws those two itself and does not pass them here.
        /// </summary>
        private static MapMarkerStyle convert(MapLegendMarkerStyle style)
        {
            switch (style)
            {
                case MapLegendMarkerStyle.Square:
                    return MapMarkerStyle.Rectangle;
                case MapLegendMarkerStyle.Circle:
                    return MapMarkerStyle.Circle;
                case MapLegendMarkerStyle.Diamond:
                    return MapMarkerStyle.Diamond;
                case MapLegendMarkerStyle.Triangle:
                    return MapMarkerStyle.Triangle;
                case MapLegendMarkerStyle.Trapezoid:
                    return MapMarkerStyle.Trapezoid;
                case MapLegendMarkerStyle.Star:
                    return MapMarkerStyle.Star;
                case MapLegendMarkerStyle.Pentagon:
                    return MapMarkerStyle.Pentagon;
                case MapLegendMarkerStyle.PushPin:
                    return MapMarkerStyle.PushPin;
                case MapLegendMarkerStyle.Image:
                    return MapMarkerStyle.Image;
                default:
                    return MapMarkerStyle.None;
            }
        }
    }
    #endregion
}

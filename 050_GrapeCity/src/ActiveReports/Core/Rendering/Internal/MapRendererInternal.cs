/*
 * Draws map report items onto a drawing canvas, using two renderers. MapAreaRenderer drops null,
 * hidden or non-map areas. For the rest it clips and shifts the canvas to the area, works out the
 * map bounds and hands drawing to MapRenderer.Render. It then moves the interactive regions that
 * MapRenderer collected into page coordinates, adds them to the area's interactivity list, and
 * draws the area frame. MapLineRenderer draws one map line element and is called once per layer
 * level (shadow, border, element, or marker and label). Each call first applies the element's own
 * offset to the shared point transform.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Implements Map item <see cref="IRenderer"/>.
    /// </summary>
    internal sealed class MapAreaRenderer : IGraphicsRenderer
    {
        /// <summary>
        /// Gets the singleton instance of the renderer.
        /// </summary>
        public static readonly MapAreaRenderer Instance = new MapAreaRenderer();

        /// <summary>
        /// Private so that Instance is the only instance; the class has no fields, so sharing one
        /// object across renders holds no state.
        /// </summary>
        private MapAreaRenderer()
        {
        }

        /// <inheritdoc />
        public void Render(GraphicsRenderContext context, ILayoutArea area)
        {
            // Missing context, canvas, area or content returns silently, and no frame is drawn
            // either.
            if (context == null || context.Canvas == null)
                return;

            if (area == null || area.ContentRange == null)
                return;

            if (area is ILayoutAreaCollapsible collapsible && !collapsible.Visible)
                return;

            // Only content owned by a map is drawn; any other owner also leaves the frame undrawn.
            if (!(area.ContentRange.Owner is IMap map))
                return;

            // Both feature flags are read once here and passed down. They decide whether hit
            // regions are registered at all and whether parameter actions count.
            var isInteractivity = context.TargetDevice[Features.FeatureInteractivity].Supported;
            var isInteractiveParameter = context.TargetDevice[Features.FeatureInteractiveParameters].Supported;

            Render(map, context.MetricsProvider, context.Canvas, area, isInteractivity, isInteractiveParameter);
            // The frame is drawn after the map so it lies on top. Borders are suppressed for areas
            // inside a GridCellList or when the context turns borders off.
            GraphicalUtils.RenderFrame(context, area, false, !(area.Parent is GridCellList) && context.DoBorders);
        }

        private static void Render(IMap map, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ILayoutArea area, bool isInteractivity, bool isInteractiveParameter)
        {
            // PushState in a try with PopState in the finally keeps the clip and transform changes
            // below from leaking to later drawing, even if map rendering throws.
            try
            {
                canvas.PushState();
                // The clip is set in page coordinates before the translation, so anything the map
                // draws outside the area's rectangle is cut off.
                canvas.IntersectClip(new RectangleF(area.Left, area.Top, area.Width, area.Height));
                ApplyTranslation(canvas, area);

                // After the translation the map draws relative to its own origin, so bounds start
                // at (0,0) with the map size in twips.
                RectangleF bounds = new RectangleF(0, 0, map.Width.ToTwips(), map.Height.ToTwips());
                // RectangleF.IsEmpty is true when either width or height is zero or less, so one
                // undefined dimension replaces both.
                if (bounds.IsEmpty)
                {
                    // If the map's size is undefined, use the size of the area.
                    if (area.ContentRange is IStaticContentRange staticRange)
                    {
                        // This uses the full item size rather than the area's. Together with the
                        // start offset from GetRuntimeAreaOffset, an area holding only part of the
                        // item shows its own slice.
                        bounds = new RectangleF(0, 0, (float)staticRange.ItemWidth, (float)staticRange.ItemHeight);
                    }
                    else
                    {
                        bounds = new RectangleF(0, 0, area.Width, area.Height);
                    }
                }

                // Filled by MapRenderer with hit regions in the map's local coordinates; they are
                // shifted to page space in RenderInteractivityAreas.
                List<GrapeCity.ActiveReports.Rendering.Components.Map.InteractiveArea> interactiveAreas = new List<GrapeCity.ActiveReports.Rendering.Components.Map.InteractiveArea>();
                string license = null;
                // Only the concrete Map type supplies a banner; other IMap implementations pass
                // null.
                if (map is GrapeCity.ActiveReports.Rendering.Components.Map.Map)
                {
                    license = ((GrapeCity.ActiveReports.Rendering.Components.Map.Map)map).MapLicenseBanner;
                }
                // Falls back to a DefaultResourceLocator when there is no report item or it offers
                // no locator.
                var resourceLocator = area.ReportItem?.GetService(typeof(ResourceLocator)) as ResourceLocator ?? new DefaultResourceLocator();

                GrapeCity.ActiveReports.Rendering.Components.Map.MapRenderer.Render(map, license, metricsProvider, canvas, resourceLocator, interactiveAreas, bounds, area.Page?.PageNumber,
                    isInteractivity, isInteractiveParameter);

                // Regions are registered only when the device supports interactivity and the area
                // is a LayoutAreaBase.
                if (isInteractivity && area is LayoutAreaBase layoutArea)
                    RenderInteractivityAreas(layoutArea, interactiveAreas, isInteractiveParameter);
            }
            finally
            {
                canvas.PopState();
            }
        }

        private static void RenderInteractivityAreas(ICellArea page, IEnumerable<GrapeCity.ActiveReports.Rendering.Components.Map.InteractiveArea> interactiveAreas, bool isInteractiveParameter)
        {
            // A null list means the area cannot hold regions, so none are added.
            var areas = page.InteractivityAreas;
            if (areas == null)
                return;

            // This is the same offset that ApplyTranslation used, so each registered region lines
            // up on the page with what was drawn.
            var areaOffset = GetRuntimeAreaOffset(page);

            foreach (var area in interactiveAreas)
            {
                var action = area.Action;
                // Regions with no action give nothing to click and are skipped.
                if (action == null)
                    continue;

                // parameter actions require interactive parameter support
                if (action.ActionType == ActionType.ApplyParameters
                    && !isInteractiveParameter)
                    continue;

                // Translating a clone leaves the collected path in map coordinates.
                var path = area.Path.Clone();
                path.Translate(areaOffset.X, areaOffset.Y);
                areas.Add(new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(area.Id, RegionEx.CreateRegion(path), action));
            }
        }

        private static void ApplyTranslation(IDrawingCanvas canvas, ILayoutArea area)
        {
            var runtimeAreaOffset = GetRuntimeAreaOffset(area);
            // Prepend applies the offset in the area's own coordinate space, before the canvas's
            // existing transform.
            canvas.Transform = MatrixEx.Translate(canvas.Transform, runtimeAreaOffset.X, runtimeAreaOffset.Y, MatrixOrderEx.Prepend);
        }

        private static PointF GetRuntimeAreaOffset(ILayoutArea area)
        {
            // Example: an area at Left 100, Top 5000 that shows the item from StartVertRange 3000
            // gives an offset of (100, 2000). Item y 3000 then lands at page y 5000.
            if (area.ContentRange is IStaticContentRange staticRange)
            {
                var offsetY = staticRange.StartVertRange;
                var offsetX = staticRange.StartHorzRange;
                // When both starts are zero or below, the plain area position is used.
                if (offsetX > 0 || offsetY > 0)
                    return new PointF(area.Left - offsetX, area.Top - offsetY);
            }
            return new PointF(area.Left, area.Top);
        }
    }

    internal sealed class MapLineRenderer : IMapLayerRenderer
    {
        private readonly IMapLineElement line;

        public MapLineRenderer(IMapLineElement line)
        {
            // A renderer without a line element cannot draw anything, so null is rejected at
            // construction.
            if (line == null)
                throw new ArgumentNullException(nameof(line));

            this.line = line;
        }

        /// <summary>
        /// Every pen gets round caps, joins and dash caps. The color overload serves the shadow and
        /// border passes; the style overload serves the line body and takes its dash pattern from
        /// the style.
        /// </summary>
        private static class PenFactory
        {
            public static PenEx Create(IDrawingCanvas canvas, Color brushColor, float width, double transparency)
            {
                var pen = canvas.CreatePen(brushColor.ApplyTransparency(transparency));
                PenTune(pen, width);
                return pen;
            }

            public static PenEx Create(IDrawingCanvas canvas, IStyle style, float width, double transparency)
            {
                // The line body takes its color from the style's BackgroundColor, while the label
                // further down uses Style.Color.
                var pen = canvas.CreatePen(style.BackgroundColor.ToColor().ApplyTransparency(transparency), width);
                pen.DashStyle = DrawingCanvasExtension.GetDefaultPenStyle(style);
                PenTune(pen, width);
                return pen;
            }

            /// <summary>
            /// Width is set here again, so it also applies to the color overload, whose CreatePen
            /// call passes none.
            /// </summary>
            private static void PenTune(PenEx pen, float width)
            {
                pen.StartCap = pen.EndCap = LineCap.Round;
                pen.LineJoin = LineJoin.Round;
                pen.DashCap = DashCap.Round;
                pen.Width = width;
            }
        }

        /// <summary>
        /// Both widths are converted to twips, the unit used for every measurement in this class.
        /// </summary>
        private float LineWidth => line.Width.ToTwips();

        private float BorderWidth => line.Style.DefaultBorderWidth.ToTwips();

        /// <inheritdoc />
        public void Render(IMapRenderDevice device, IPointTransform transform, MapLayerLevel level)
        {
            // Prepending applies the element's offset to the raw shape coordinates, before the map
            // transform, and it does so for every level.
            transform = MapTransforms.PrependOffset(transform, line.OffsetX, line.OffsetY);
            // Any level not listed draws nothing.
            switch (level)
            {
                case MapLayerLevel.Shadow:
                    DrawShadow(device.Canvas, transform);
                    break;
                case MapLayerLevel.Border:
                    DrawBorder(device.Canvas, transform);
                    break;
                case MapLayerLevel.Element:
                    DrawElement(device, transform);
                    break;
                case MapLayerLevel.MarkerAndLabel:
                    DrawLabel(device, transform);
                    break;
            }
        }

        /// <summary>
        /// Render a line in a shadow layer.
        /// </summary>
        private void DrawShadow(IDrawingCanvas canvas, IPointTransform transform)
        {
            float offset = line.Style.ShadowOffset.ToTwips();
            // A zero or negative shadow offset turns the shadow off.
            if (offset <= 0)
                return;

            // Appending applies the shift after the map transform, so the shadow moves by the same
            // twips whatever the map scale.
            transform = MapTransforms.AppendOffset(transform, offset, offset);
            // The intensity is treated as a percentage of opaque black; for example, 40 gives
            // alpha 40*255/100 = 102.
            Color shadowColor = Color.FromArgb((byte)(line.ShadowIntensity * 255 / 100), 0, 0, 0);
            // The width covers the line plus a border on each side, so the shadow matches the
            // bordered outline.
            using (PenEx pen = PenFactory.Create(canvas, shadowColor, LineWidth + BorderWidth * 2, line.Transparency))
                DrawPolyline(canvas, transform, pen);
        }

        /// <summary>
        /// Render a line into an element layer.
        /// </summary>
        private void DrawElement(IMapRenderDevice device, IPointTransform transform)
        {
            // Drawing happens inside the tracking scope so the line can be recorded as an
            // interactive area. The flag tells it whether the resolved action is empty.
            using (device.TrackInteractiveArea(line, Map.ResolveElementAction(line).IsActionEmpty()))
            using (PenEx pen = PenFactory.Create(device.Canvas, line.Style, LineWidth, line.Transparency))
                DrawPolyline(device.Canvas, transform, pen);
        }

        /// <summary>
        /// Render a line into a border layer.
        /// </summary>
        private void DrawBorder(IDrawingCanvas canvas, IPointTransform transform)
        {
            // With no border width there is no border pass.
            if (BorderWidth <= 0)
                return;

            Color borderColor = line.Style.DefaultBorderColor.ToColor();
            // Example: LineWidth 30 and BorderWidth 15 give a 60-twip pen. When the 30-twip body
            // is drawn over it, a 15-twip rim shows on each side.
            using (PenEx pen = PenFactory.Create(canvas, borderColor, LineWidth + BorderWidth * 2, line.Transparency))
                DrawPolyline(canvas, transform, pen);
        }

        /// <summary>
        /// Draws the label along the segments of the line.
        /// </summary>
        private void DrawLabel(IMapRenderDevice device, IPointTransform transform)
        {
            // labelText is consumed as segments are walked. Each segment takes the characters that
            // fit its length, and text that fits no remaining segment is never drawn.
            string labelText = line.Label;
            if (string.IsNullOrEmpty(labelText))
                return;

            IDrawingCanvas canvas = device.Canvas;
            ITextMetricsProvider metrics = device.TextMetricsProvider;

            Color color = line.Style.Color.ToColor().ApplyTransparency(line.Transparency);
            FontInfo font = TextMeasurementExtensions.CreateFontInfo(line.Style);
            using (BrushEx brush = canvas.CreateSolidBrush(color))
            {
                StringFormatEx sf = new StringFormatEx { WrapMode = WrapMode.WordWrap };
                foreach (LineSegment currentLine in GetGeoShapeLines(line.Shape))
                {
                    GeoPoint start = currentLine.Start;
                    GeoPoint end = currentLine.End;

                    // The endpoints are transformed first so the segment length is measured in
                    // drawn units, the same units the text is measured in.
                    PointF[] transformedPoints = transform.Transform(new[] { new PointF((float)start.X, (float)start.Y), new PointF((float)end.X, (float)end.Y) }).ToArray();
                    float lineWidth = transformedPoints[1].X - transformedPoints[0].X;
                    float lineHeight = transformedPoints[1].Y - transformedPoints[0].Y;

                    float lineLength = (float)Math.Sqrt(lineWidth * lineWidth + lineHeight * lineHeight);
                    // Only the segment length constrains the measurement; the other bound is
                    // float.MaxValue.
                    float width = float.MaxValue;
                    var measuredText = metrics.MeasureString(font, labelText, line.Style, sf, lineLength, width);
                    // A segment too short for even one character is skipped, and the whole
                    // remaining text moves on to the next segment.
                    if (measuredText.CharsFitted == 0)
                        continue;

                    string paintText = labelText.Substring(0, measuredText.CharsFitted);
                    // Example: for the label "Route 66", where 5 characters fit, "Route" is drawn
                    // here and " 66" carries on to the next segment.
                    labelText = labelText.Substring(measuredText.CharsFitted, labelText.Length - measuredText.CharsFitted);
                    DrawStringOnLineSegment(canvas, paintText, transformedPoints, new SizeF(measuredText.Width, measuredText.Height), font, brush, sf);
                    if (labelText.Length == 0)
                        break;
                }
            }
        }

        private void DrawStringOnLineSegment(IDrawingCanvas canvas, string text, PointF[] line, SizeF measuredText, FontInfo font, BrushEx brush, StringFormatEx stringFormat)
        {
            try
            {
                canvas.PushState();

                // Text is centered on the segment's midpoint, which is also the pivot for the
                // rotation.
                var rotationPoint = new PointF(line[0].X + (line[1].X - line[0].X) / 2, line[0].Y + (line[1].Y - line[0].Y) / 2);
                PointF lineEnd = line[1];
                float lineRotation = GetLineRotation(rotationPoint, lineEnd);
                // Angles past ±90 degrees are turned by 180 so text is never upside down; for
                // example, 135 becomes -45.
                if (Math.Abs(lineRotation) > 90)
                    lineRotation -= 180;

                var transform = canvas.Transform;
                // Both operations are prepended, so text coordinates are rotated about the origin
                // first and then moved to the midpoint.
                transform = MatrixEx.Translate(transform, rotationPoint.X, rotationPoint.Y, MatrixOrderEx.Prepend);
                transform = MatrixEx.RotateDeg(transform, lineRotation, MatrixOrderEx.Prepend);

                canvas.Transform = transform;

                RectangleF bounds = GetLabelTextArea(measuredText);
                canvas.DrawString(text, font, brush, bounds, stringFormat);
            }
            finally
            {
                canvas.PopState();
            }
        }

        private RectangleF GetLabelTextArea(SizeF measuredText)
        {
            // The distance from the line's center to the outer edge of its border. Example:
            // LineWidth 40 and BorderWidth 10 give 30, so text 200 high placed Above starts at y =
            // -230.
            var bordersWidth = LineWidth / 2 + BorderWidth;

            float yPosition;
            switch (line.LabelPlacement)
            {
                case MapLineLabelPlacement.Above:
                    yPosition = -measuredText.Height - bordersWidth;
                    break;
                case MapLineLabelPlacement.Center:
                    yPosition = -measuredText.Height / 2;
                    break;
                case MapLineLabelPlacement.Below:
                    yPosition = bordersWidth;
                    break;
                default:
                    // Any other placement value throws rather than guessing a position.
                    throw new ArgumentOutOfRangeException();
            }

            return new RectangleF(-measuredText.Width / 2, yPosition, measuredText.Width, measuredText.Height);
        }

        private static IEnumerable<LineSegment> GetGeoShapeLines(GeoShape shape)
        {
            // Only line strings and multi-line strings yield segments; any other shape gets no
            // label.
            if (shape is GeoLineString lineString)
                return GetGeoLinesFromGeoLineString(lineString);
            if (shape is GeoMultiLineString multiLine)
                return multiLine.Lines.SelectMany(l => GetGeoLinesFromGeoLineString(l));

            return Enumerable.Empty<LineSegment>();
        }

        private static IEnumerable<LineSegment> GetGeoLinesFromGeoLineString(GeoLineString line)
        {
            // Yields consecutive point pairs lazily, so n points give n-1 segments, and fewer than
            // two points give none.
            GeoPoint previous = null;
            foreach (GeoPoint current in line.Points)
            {
                if (previous != null)
                    yield return new LineSegment(previous, current);
                previous = current;
            }
        }

        private static float GetLineRotation(PointF pFrom, PointF pTo)
        {
            var dx = pTo.X - pFrom.X;
            var dy = pTo.Y - pFrom.Y;

            // Math.Atan2 returns (-π, π], so the result lies in (-180, 180] degrees.
            return (float)(Math.Atan2(dy, dx) * 180 / Math.PI);
        }

        private void DrawPolyline(IDrawingCanvas canvas, IPointTransform transform, PenEx pen)
        {
            GeoShape shape = line.Shape;
            // Any shape other than a line string or multi-line string draws nothing.
            if (shape is GeoLineString lineString)
            {
                DrawLineString(lineString, canvas, transform, pen);
                return;
            }
            if (shape is GeoMultiLineString multiLine)
                DrawMultiLineString(multiLine, canvas, transform, pen);
        }

        private static void DrawMultiLineString(GeoMultiLineString multiLine, IDrawingCanvas canvas, IPointTransform transform, PenEx pen)
        {
            foreach (GeoLineString lineString in multiLine.Lines)
                DrawLineString(lineString, canvas, transform, pen);
        }

        private static void DrawLineString(GeoLineString lineString, IDrawingCanvas canvas, IPointTransform transform, PenEx pen)
        {
            // The whole point list goes to one DrawLines call, so the inner corners use the pen's
            // round join rather than separate segment ends.
            PointF[] points = transform.Transform(lineString.Points.Select(p => new PointF((float)p.X, (float)p.Y))).ToArray();
            canvas.DrawLines(pen, points);
        }

        private struct LineSegment
        {
            public LineSegment(GeoPoint start, GeoPoint end)
            {
                // Assigning default first lets the constructor set auto-properties, since C#
                // before version 11 requires every field of a struct to be assigned before its
                // members are used.
                this = default(LineSegment);
                Start = start;
                End = end;
            }

            public GeoPoint Start { get; private set; }

            public GeoPoint End { get; private set; }
        }
    }
}

/*
 * Renders a map item onto a drawing canvas. It applies the map's anti-aliasing settings, lays out
 * the viewport and the docked sub-items (titles, legends, color scale and distance scale) inside
 * the render bounds, and draws each one through a per-item renderer that is created once per pass
 * and cached. The public overload that takes an interactivity list wraps the caller's canvas in a
 * MapRenderDevice. The device's canvas proxy forwards every drawing call, and for images and
 * shapes it also adds the drawn outline to the path of each interactive element whose scope is
 * open on the tracker's stack. After drawing, each tracked element with a name and a non-empty
 * action becomes an InteractiveArea. For docked sub-items on a known page, that action is also
 * rendered to a report canvas. The canvas smoothing mode, text hint and state are restored in a
 * finally block, so an exception from a renderer still leaves the caller's canvas settings as they
 * were.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.Map
{
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
    using GrapeCity.ActiveReports.Rendering.Text;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Holds only static entry points and private nested helper types; the attribute hides the
    /// class from editor completion lists.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class MapRenderer
    {
        /// <summary>
        /// Picks the renderer for a sub-item by its runtime interface, and the first matching case
        /// wins, so an item that implements several of these interfaces gets the earliest one.
        /// Unknown kinds yield null. RenderImpl dereferences the result with the null-forgiving
        /// operator, so every dockable kind that reaches layout must match one of these cases.
        /// </summary>
        private static IMapMeasurableElement? Decorate(IMapSubItem item, IMap map, IMapLicenseProvider licenseProvider)
        {
            // When the map has no language set, color scale values are formatted with the
            // invariant culture. An unknown culture name also falls back to the invariant culture.
            System.Globalization.CultureInfo culture;
            try
            {
                culture = string.IsNullOrEmpty(map.Style?.Language) ? System.Globalization.CultureInfo.InvariantCulture : new System.Globalization.CultureInfo(map.Style.Language);
            }
            catch (System.Globalization.CultureNotFoundException)
            {
                culture = System.Globalization.CultureInfo.InvariantCulture;
            }

            return item switch
            {
                IMapViewport viewport => new MapViewportRenderer(viewport, licenseProvider, map.Layers, map, (Extensibility.Rendering.Components.Map.IMapTileProviderFactory)map.GetService(typeof(Extensibility.Rendering.Components.Map.IMapTileProviderFactory))),
                IMapColorScale colorScale => new MapColorScaleRenderer(colorScale, culture),
                IMapDistanceScale distanceScale => new MapDistanceScaleRenderer(distanceScale),
                IMapLegend legend => new MapLegendComponent(legend),
                IMapTitle title => new MapTitleElement(title),
                _ => null
            };
        }

        /// <summary>
        /// Renders a <see cref="IMap"/> and intercepts interactivity areas.
        /// </summary>
        /// <param name="map">Map item.</param>
        /// <param name="mapLicenseBanner">License banner provided by the map renderer.</param>
        /// <param name="metricsProvider">Text metric provider.</param>
        /// <param name="canvas">Drawing canvas to render into.</param>
        /// <param name="resourceLocator">Resource locator provided by map renderer.</param>
        /// <param name="interactivityAreas">Interactive areas collection to be filled if any.</param>
        /// <param name="renderBounds">Bounds to render inside.</param>
        /// <param name="pageNumber">Target page number.</param>
        public static void Render(IMap map, string mapLicenseBanner, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ResourceLocator resourceLocator, System.Collections.Generic.IList<InteractiveArea>? interactivityAreas, System.Drawing.RectangleF renderBounds, int? pageNumber)
        {
            // Passing a null list turns tracking off entirely. The tracker then ignores every
            // scope, and no paths are built.
            var collectInteractivity = interactivityAreas != null;
            var device = new MapRenderDevice(map, mapLicenseBanner, metricsProvider, canvas, resourceLocator, collectInteractivity);

            // The backdrop is drawn on the caller's canvas rather than device.Canvas, so nothing
            // it draws is added to interactive paths. It is also drawn before the map's
            // anti-aliasing settings are applied by the other overload.
            canvas.RenderBackdrop(map.Style, renderBounds);
            Render(map, device, renderBounds);

            // Without a list to fill there is nothing more to do once drawing is finished.
            if (!collectInteractivity)
            {
                return;
            }

            // This is null when the caller's canvas is not a report canvas. In that case actions
            // are only added to the list and never rendered.
            var reportDrawingCanvas = canvas as IReportDrawingCanvas;
            // Elements are visited in reverse of the tracker's enumeration order, and the areas
            // list keeps that reversed order.
            foreach (var element in device.InteractiveElements.Reverse())
            {
                var name = element.Name;
                var action = Map.ResolveElementAction(element.Element);

                // Elements with an empty name or an action that resolves to empty are skipped, and
                // they produce no area.
                if (!string.IsNullOrEmpty(name) && !action.IsActionEmpty())
                {
                    var area = new InteractiveArea(name, action, element.Path.Clone());
                    interactivityAreas.Add(area);
                    // Only docked sub-items get their action rendered directly, and only when a
                    // page number was supplied. The action is placed at the bounding rectangle of
                    // the tracked path, so a non-rectangular outline is reduced to its bounds.
                    if (reportDrawingCanvas != null && element.Element is IMapDockableSubItem && pageNumber.HasValue)
                    {
                        reportDrawingCanvas.RenderAction(area.Action, area.Path.GetBounds(), pageNumber.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Renders a <see cref="IMap"/>.
        /// </summary>
        /// <param name="map">Map item.</param>
        /// <param name="device">Rendering device where map is rendered.</param>
        /// <param name="renderBounds">Area where map is rendered.</param>
        public static void Render(IMap map, IMapRenderDevice device, System.Drawing.RectangleF renderBounds)
        {
            // The hint and smoothing mode are saved before PushState and set back explicitly in
            // the finally block. As a result, they are restored whether or not the canvas's own
            // state stack covers them.
            var canvas = device.Canvas;
            var textRenderingHintStored = canvas.TextRenderingHint;
            var smoothingModeStored = canvas.SmoothingMode;

            try
            {
                canvas.PushState();

                // The quality settings are applied after PushState, so they last only for this
                // render.
                ConfigureOutputQuality(map, canvas);

                // RenderImpl throws on empty bounds, and the finally block below still restores
                // the canvas in that case.
                RenderImpl(map, device, renderBounds);
            }
            finally
            {
                canvas.TextRenderingHint = textRenderingHintStored;
                canvas.SmoothingMode = smoothingModeStored;
                canvas.PopState();
            }
        }

        private static void RenderImpl(IMap map, IMapRenderDevice device, System.Drawing.RectangleF renderBounds)
        {
            // RectangleF.IsEmpty is true when the width or the height is zero or negative. For
            // example, bounds of 0,0,100,0 throw here.
            if (renderBounds.IsEmpty)
            {
                throw new ArgumentOutOfRangeException(nameof(renderBounds), "Render bounds can not be empty.");
            }

            // The cache lives for one call, so each sub-item is decorated once. The same renderer
            // object then serves both the Measure call during layout and the Render call
            // afterwards. Null results are cached as well.
            var cache = new System.Collections.Generic.Dictionary<IMapSubItem, IMapMeasurableElement?>();

            IMapMeasurableElement? Lookup(IMapSubItem item)
            {
                if (!cache.TryGetValue(item, out var result))
                {
                    cache[item] = result = Decorate(item, map, device.LicenseProvider);
                }

                return result;
            }

            var viewport = map.Viewport;
            var dockableSubItems = GatherDockableSubItems(map);
            // The layouter asks for sizes through this callback. A sub-item whose Decorate result
            // is null makes the null-forgiving dereference throw NullReferenceException.
            var mapLayout = new MapLayouter((subItem, availableSize)
                 => Lookup(subItem)!.Measure(device.TextMetricsProvider, device.Canvas, availableSize));

            // Layout runs in the render bounds. The rectangles it returns therefore include the
            // offset of renderBounds.
            var layout = mapLayout.Layout(renderBounds, viewport, dockableSubItems);

            if (Lookup(viewport) is MapViewportRenderer viewportDecorator)
            {
                viewportDecorator.Render(device, layout[viewport]);
                viewportDecorator.RenderTileCopyrights(device);
            }

            // The docked items are drawn in the z-order produced by GatherDockableSubItems: lower
            // ZIndex first, so higher ones paint over lower ones and over the viewport.
            foreach (var subItem in dockableSubItems)
            {
                Lookup(subItem)!.Render(device, layout[subItem]);
            }

            // The same cached renderer instance is fetched again, so the errors it reports come
            // from the same object that drew the viewport.
            if (Lookup(viewport) is MapViewportRenderer viewportDecorator2)
            {
                viewportDecorator2.RenderErrors(device);
            }
        }

        /// <summary>
        /// Maps the anti-aliasing setting onto the canvas. All turns on both smoothing and the text
        /// hint chosen by quality. Graphics turns on smoothing only, and text becomes single-bit
        /// grid fit. Text leaves smoothing off and applies the quality hint. Any other value turns
        /// off smoothing and sets single-bit text. A quality value outside the three cases leaves
        /// the current hint unchanged.
        /// </summary>
        private static void ConfigureOutputQuality(IMap map, IDrawingCanvas canvas)
        {
            canvas.SmoothingMode = map.AntiAliasing == AntiAliasing.All || map.AntiAliasing == AntiAliasing.Graphics
                                       ? SmoothingModeEx.AntiAlias
                                       : SmoothingModeEx.None;
            if (map.AntiAliasing == AntiAliasing.All || map.AntiAliasing == AntiAliasing.Text)
            {
                switch (map.TextAntiAliasingQuality)
                {
                    case TextAntiAliasingQuality.Normal: canvas.TextRenderingHint = TextRenderingHintEx.AntiAlias;
                        break;
                    case TextAntiAliasingQuality.High: canvas.TextRenderingHint = TextRenderingHintEx.ClearTypeGridFit;
                        break;
                    case TextAntiAliasingQuality.SystemDefault: canvas.TextRenderingHint = TextRenderingHintEx.SystemDefault;
                        break;
                }
            }
            else
            {
                canvas.TextRenderingHint = TextRenderingHintEx.SingleBitPerPixelGridFit;
            }
        }

        /// <summary>
        /// Collects titles and legends first, then the color scale and the distance scale. Null and
        /// hidden items are dropped, and the rest are sorted by ZIndex, with ties broken by
        /// position in the unfiltered list. For example, with one title of ZIndex 2, one legend of
        /// ZIndex 0 and a color scale of ZIndex 0, the result is legend, color scale, title.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<IMapDockableSubItem> GatherDockableSubItems(IMap map)
        {
            var list = new System.Collections.Generic.List<IMapDockableSubItem>();
            list.AddRange(map.Titles.Cast<IMapDockableSubItem>());
            list.AddRange(map.Legends.Cast<IMapDockableSubItem>());
            list.Add(map.ColorScale);
            list.Add(map.DistanceScale);

            // The query is deferred, so each enumeration re-runs the filter and the sort over the
            // captured list.
            return list
                   .Where(item => item != null && !item.Hidden)
                   .OrderBy(item => item, new ZOrderSort(list));
        }

        /// <summary>
        /// The device handed to map renderers. It bundles the tracking canvas proxy, text metrics,
        /// culture, license provider and resource locator, and it exposes the tracker's scopes and
        /// collected elements.
        /// </summary>
        private sealed class MapRenderDevice : IMapRenderDevice
        {
            private readonly ReportDrawingCanvas _canvas;
            private readonly InteractiveElementTracker _tracker;

            public MapRenderDevice(IMap map, string? licenseBanner, ITextMetricsProvider metricsProvider, IDrawingCanvas canvas, ResourceLocator resourceLocator, bool trackInteractivity)
            {
                if (map == null) throw new System.ArgumentNullException(nameof(map));
                if (canvas == null) throw new System.ArgumentNullException(nameof(canvas));

                // The tracker is created before the canvas proxy because the proxy reports every
                // drawn shape to it.
                _tracker = new InteractiveElementTracker(trackInteractivity);
                _canvas = new ReportDrawingCanvas(canvas, _tracker);
                this.TextMetricsProvider = metricsProvider;
                // This culture comes from TextLayoutService and is separate from the CultureInfo
                // that Decorate builds for the color scale.
                this.Culture = TextLayoutService.CultureFromLanguage(map.Style.Language);

                // The license level is read from the report service when the map provides one;
                // otherwise a null level is passed together with the banner.
                LicenseProvider = new MapLicenseProvider2((map.GetService(typeof(Extensibility.Rendering.Components.IReport)) as Extensibility.Rendering.Components.IReport)?.LicenseLevel, licenseBanner);
                ResourceLocator = resourceLocator;
            }

            public ResourceLocator ResourceLocator { get; }

            public IDrawingCanvas Canvas => _canvas;

            public ITextMetricsProvider TextMetricsProvider { get; private set; }

            public IFormatProvider Culture { get; private set; }

            public IMapLicenseProvider LicenseProvider { get; private set; }

            /// <summary>
            /// The returned scope is open as soon as this call returns and closes on Dispose.
            /// Drawing calls made in between are added to the element's path.
            /// </summary>
            public IInteractiveScope TrackInteractiveArea(object element, bool transparent) => _tracker.TrackInteractiveArea(element, transparent);

            /// <summary>
            /// Same as the overload above, except that the given bounds are also added to the
            /// element's path when the scope opens.
            /// </summary>
            public IInteractiveScope TrackInteractiveArea(object element, bool transparent, System.Drawing.RectangleF bounds) => _tracker.TrackInteractiveArea(element, transparent, bounds);

            public System.Collections.Generic.IEnumerable<InteractiveElement> InteractiveElements => _tracker.InteractiveElements;

            #region Nested class: InteractiveElementTracker

            /// <summary>
            /// Keeps one InteractiveElement per tracked object, keyed by the object, together with
            /// a stack of open scopes. Every shape drawn while scopes are open is appended to the
            /// path of each open participating element, so an outer element's path also covers the
            /// shapes drawn inside nested scopes. When interaction is not needed, scopes do
            /// nothing.
            /// </summary>
            private class InteractiveElementTracker
            {
                private readonly bool _needInteraction;
                private readonly System.Collections.Generic.IDictionary<object, InteractiveElement> _interactiveElements = new System.Collections.Generic.Dictionary<object, InteractiveElement>();
                private readonly System.Collections.Generic.Stack<InteractiveElement> _stack = new System.Collections.Generic.Stack<InteractiveElement>();

                public InteractiveElementTracker(bool needInteraction)
                {
                    _needInteraction = needInteraction;
                }

                public System.Collections.Generic.IEnumerable<InteractiveElement> InteractiveElements => _interactiveElements.Values;

                public IInteractiveScope TrackInteractiveArea(object element, bool transparent)
                {
                    // The closures capture the element, so StartProcess and EndProcess always
                    // refer to the same object and the order check in EndProcess can compare it.
                    return new ElementScope(() => StartProcess(element, null, transparent), () => EndProcess(element));
                }

                public IInteractiveScope TrackInteractiveArea(object element, bool transparent, System.Drawing.RectangleF bounds)
                {
                    return new ElementScope(() => StartProcess(element, bounds, transparent), () => EndProcess(element));
                }

                private class ElementScope : IInteractiveScope
                {
                    /// <summary>
                    /// This is cleared after the first Dispose, so disposing the scope twice does
                    /// not pop the stack a second time.
                    /// </summary>
                    private System.Action _action;

                    public ElementScope(System.Action start, System.Action action)
                    {
                        // The start action runs inside the constructor, so the element is pushed
                        // before any drawing that follows the scope's creation.
                        start();
                        _action = action;
                    }

                    public void Dispose()
                    {
                        if (_action == null)
                        {
                            return;
                        }

                        _action();
                        _action = null;
                    }
                }

                /// <summary>
                /// Empty paths are ignored. A non-empty path is added to every participating
                /// element on the stack, not just the top one. Transparent elements are skipped
                /// here, but they stay on the stack.
                /// </summary>
                public void Track(PathEx path)
                {
                    if (path.IsEmpty)
                    {
                        return;
                    }

                    foreach (var element in from element in _stack where element.ParticipatesInTracking select element)
                    {
                        element.Path.AddPath(path);
                    }
                }

                private void StartProcess(object element, System.Drawing.RectangleF? bounds, bool transparent)
                {
                    if (!_needInteraction)
                    {
                        return;
                    }

                    // The name and path are created only the first time an object is seen. Later
                    // scopes for the same object reuse them, and their shapes accumulate into the
                    // same path.
                    if (!_interactiveElements.TryGetValue(element, out var interactiveElement))
                    {
                        // The name joins the names of the currently open scopes and this element's
                        // resolved name with dots. Aggregate has no seed, which is safe because
                        // the concatenated sequence always holds at least the element's own name.
                        var name = _stack.Select(e => e.Name).Concat(new[] { Map.ResolveElementName(element) }).Aggregate((a, b) => a + "." + b);
                        // A transparent element is registered with tracking turned off. It still
                        // gets a name and a stack entry, but no shapes are added to its path.
                        _interactiveElements.Add(element, interactiveElement = new InteractiveElement(element, name, new PathEx(), !transparent));
                    }

                    // Bounds count only for participating elements, so a transparent element's
                    // path stays empty even when bounds are given.
                    if (bounds.HasValue && interactiveElement.ParticipatesInTracking)
                    {
                        var value = bounds.Value;
                        interactiveElement.Path.AddRectangle(new System.Drawing.RectangleF(value.X, value.Y, value.Width, value.Height));
                    }

                    _stack.Push(interactiveElement);
                }

                private void EndProcess(object element)
                {
                    if (!_needInteraction)
                    {
                        return;
                    }

                    // Scopes must be disposed in reverse order of creation. Closing an outer scope
                    // while an inner one is still open throws InvalidOperationException.
                    if (_stack.Peek().Element != element)
                    {
                        throw new System.InvalidOperationException("The scope was resolved in incorrect order.");
                    }

                    _stack.Pop();
                }
            }

            #endregion

            #region Nested class: ReportDrawingCanvas

            /// <summary>
            /// A proxy over the caller's canvas. Brush, pen, image, clip, transform and state calls
            /// pass straight through. Image and shape drawing calls are forwarded and then reported
            /// to the tracker: stroked shapes are widened by the pen width, filled shapes are
            /// reported by their outline. DrawString is forwarded without tracking.
            /// </summary>
            private sealed class ReportDrawingCanvas : IReportDrawingCanvas, IDelayedContentRenderer
            {
                private readonly IDrawingCanvas _canvas;
                private readonly InteractiveElementTracker _tracker;

                public ReportDrawingCanvas(IDrawingCanvas canvas, InteractiveElementTracker tracker)
                {
                    if (canvas == null)
                    {
                        throw new System.ArgumentNullException(nameof(canvas));
                    }

                    if (tracker == null)
                    {
                        throw new System.ArgumentNullException(nameof(tracker));
                    }

                    _canvas = canvas;
                    _tracker = tracker;
                }

                private void TrackLine(System.Drawing.PointF[] points, float width)
                {
                    var path = new PathEx();
                    path.AddLines(points);
                    TrackPath(path, width);
                }

                private void TrackPolygon(System.Drawing.PointF[] points)
                {
                    var path = new PathEx();
                    path.AddLines(points);
                    path.CloseAllFigures();
                    TrackPath(path);
                }

                private void TrackPolygon(System.Drawing.PointF[] points, float borderWidth)
                {
                    var path = new PathEx();
                    path.AddLines(points);
                    path.CloseAllFigures();
                    TrackPath(path, borderWidth);
                }

                private void TrackRectangle(System.Drawing.RectangleF rect)
                {
                    var path = new PathEx();
                    path.AddRectangle(rect);
                    TrackPath(path);
                }

                private void TrackRectangle(System.Drawing.RectangleF rect, float borderWidth)
                {
                    var path = new PathEx();
                    path.AddRectangle(rect);
                    TrackPath(path, borderWidth);
                }

                private void TrackEllipse(System.Drawing.RectangleF rect)
                {
                    var path = new PathEx();
                    path.AddEllipse(rect.X, rect.Y, rect.Width, rect.Height);
                    TrackPath(path);
                }

                private void TrackEllipse(System.Drawing.RectangleF rect, float borderWidth)
                {
                    var path = new PathEx();
                    path.AddEllipse(rect.X, rect.Y, rect.Width, rect.Height);
                    TrackPath(path, borderWidth);
                }

                /// <summary>
                /// A border width widens the outline so the tracked area covers the stroke, not
                /// just its centre line. Without a width, the path is tracked as given.
                /// </summary>
                private void TrackPath(PathEx path, float? borderWidth = default)
                {
                    if (borderWidth != null)
                    {
                        path.Widen(borderWidth.Value);
                    }

                    _tracker.Track(path);
                }

                public TextRenderingHintEx TextRenderingHint { get => _canvas.TextRenderingHint; set => _canvas.TextRenderingHint = value; }

                public SmoothingModeEx SmoothingMode { get => _canvas.SmoothingMode; set => _canvas.SmoothingMode = value; }

                public BrushEx CreateSolidBrush(System.Drawing.Color color) => _canvas.CreateSolidBrush(color);

                public BrushEx CreateLinearGradientBrush(System.Drawing.PointF start, System.Drawing.PointF end, System.Drawing.Color colorStart, System.Drawing.Color colorEnd, BlendEx? blend = null) => _canvas.CreateLinearGradientBrush(start, end, colorStart, colorEnd, blend);

                public BrushEx CreateRadialGradientBrush(System.Drawing.PointF center, float minorRadius, float majorRadius, System.Drawing.Color centerColor, System.Drawing.Color surroundColor) => _canvas.CreateRadialGradientBrush(center, minorRadius, majorRadius, centerColor, surroundColor);

                public BrushEx CreateLinearGradientBrush(System.Drawing.PointF start, System.Drawing.PointF end, System.Drawing.Color colorStart, System.Drawing.Color colorEnd, System.Collections.Generic.IEnumerable<GradientStopColor> colorStops) => _canvas.CreateLinearGradientBrush(start, end, colorStart, colorEnd, colorStops);

                public BrushEx CreateRadialGradientBrush(System.Drawing.PointF center, System.Drawing.PointF innerCenter, System.Drawing.PointF outerCenter, System.Drawing.Color innerColor, System.Drawing.Color outerColor, System.Collections.Generic.IEnumerable<GradientStopColor> colorStops, System.Drawing.RectangleF? bounds, System.Numerics.Matrix3x2? transform) => _canvas.CreateRadialGradientBrush(center, innerCenter, outerCenter, innerColor, outerColor, colorStops, bounds, transform);

                public BrushEx CreateHatchBrush(HatchStyleEx style, System.Drawing.Color foreColor, System.Drawing.Color backColor) => _canvas.CreateHatchBrush(style, foreColor, backColor);

                public PenEx CreatePen(System.Drawing.Color color, float width) => _canvas.CreatePen(color, width);

                public PenEx CreatePen(System.Drawing.Color color) => _canvas.CreatePen(color);

                public ImageEx CreateImage(Extensibility.Rendering.ImageInfo imageInfo) => _canvas.CreateImage(imageInfo);

                public ImageEx CreateImage(Extensibility.Rendering.ImageInfo imageInfo, string altSvgSource) => _canvas.CreateImage(imageInfo, altSvgSource);

                public void IntersectClip(System.Drawing.RectangleF rect) => _canvas.IntersectClip(rect);

                public void IntersectClip(PathEx path) => _canvas.IntersectClip(path);

                public System.Numerics.Matrix3x2 Transform { get => _canvas.Transform; set => _canvas.Transform = value; }

                public void PushState() => _canvas.PushState();

                public void PopState() => _canvas.PopState();

                /// <summary>
                /// An image is tracked as its full destination rectangle, whatever its alpha
                /// percentage.
                /// </summary>
                public void DrawImage(ImageEx image, float x, float y, float width, float height, float alphaPercentage = 100)
                {
                    _canvas.DrawImage(image, x, y, width, height, alphaPercentage);
                    TrackRectangle(new System.Drawing.RectangleF(x, y, width, height));
                }

                /// <summary>
                /// Single lines go through DrawLines, so they are tracked the same way as
                /// polylines.
                /// </summary>
                public void DrawLine(PenEx pen, System.Drawing.PointF p1, System.Drawing.PointF p2) => DrawLines(pen, new[] { p1, p2 });

                public void DrawLines(PenEx pen, System.Drawing.PointF[] points)
                {
                    _canvas.DrawLines(pen, points);
                    TrackLine(points, pen.Width);
                }

                public void DrawRectangle(PenEx pen, System.Drawing.RectangleF rect)
                {
                    _canvas.DrawRectangle(pen, rect);
                    TrackRectangle(rect, pen.Width);
                }

                public void FillRectangle(BrushEx brush, System.Drawing.RectangleF rect)
                {
                    _canvas.FillRectangle(brush, rect);
                    TrackRectangle(rect);
                }

                public void DrawEllipse(PenEx pen, System.Drawing.RectangleF rect)
                {
                    _canvas.DrawEllipse(pen, rect);
                    TrackEllipse(rect, pen.Width);
                }

                public void FillEllipse(BrushEx brush, System.Drawing.RectangleF rect)
                {
                    _canvas.FillEllipse(brush, rect);
                    TrackEllipse(rect);
                }

                public void DrawPolygon(PenEx pen, System.Drawing.PointF[] points)
                {
                    _canvas.DrawPolygon(pen, points);
                    TrackPolygon(points, pen.Width);
                }

                public void FillPolygon(BrushEx brush, System.Drawing.PointF[] points)
                {
                    _canvas.FillPolygon(brush, points);
                    TrackPolygon(points);
                }

                /// <summary>
                /// The path is tracked without widening by the pen width.
                /// </summary>
                public void DrawAndFillPath(PenEx pen, BrushEx brush, PathEx path)
                {
                    _canvas.DrawAndFillPath(pen, brush, path);
                    TrackPath(path);
                }

                public void DrawString(string text, FontInfo font, BrushEx brush, System.Drawing.RectangleF rect, StringFormatEx format) => _canvas.DrawString(text, font, brush, rect, format);

                public void DrawStringWithDelayedContent(FontInfo font, BrushEx brush, System.Drawing.RectangleF layoutRectangle, StringFormatEx format, Extensibility.Rendering.Components.ITextItem textItem)
                {
                    return;
                }

                public void DrawDelayedString(string text, FontInfo font, BrushEx brush, System.Drawing.RectangleF layoutRectangle, StringFormatEx format, Extensibility.Rendering.Components.ITextItem textItem)
                {
                    return;
                }

                /// <summary>
                /// This is true only when the wrapped canvas is a report canvas that itself reports
                /// support.
                /// </summary>
                public bool IsDrawStringWithDelayedContentSupported => _canvas is IReportDrawingCanvas { IsDrawStringWithDelayedContentSupported: true };

                /// <summary>
                /// When the wrapped canvas cannot render delayed content, the stored text is drawn
                /// immediately with plain DrawString. This fallback goes to the wrapped canvas, so
                /// it is not tracked.
                /// </summary>
                public void RenderDelayedContent(Rendering.GraphicalRenderers.DelayedTextInfo di)
                {
                    if (_canvas is IDelayedContentRenderer canvasWithDelayedContent)
                        canvasWithDelayedContent.RenderDelayedContent(di);
                    else
                        _canvas.DrawString(di.Text, di.Font, di.Brush, di.LayoutRectangle, di.Format);
                }

                /// <summary>
                /// Delayed content is dropped when the wrapped canvas cannot hold it.
                /// </summary>
                public void AddDelayedContent(Rendering.GraphicalRenderers.DelayedTextInfo di)
                {
                    if (_canvas is IDelayedContentRenderer canvasWithDelayedContent)
                        canvasWithDelayedContent.AddDelayedContent(di);
                }

                public bool IsDelayedContentSupported => _canvas is IDelayedContentRenderer { IsDelayedContentSupported: true };

                /// <summary>
                /// Action rendering reaches the wrapped canvas only when it is a report canvas;
                /// otherwise the call has no effect.
                /// </summary>
                public void RenderAction(Extensibility.Rendering.Components.IAction action, System.Drawing.RectangleF rect, int page)
                {
                    if (_canvas is IReportDrawingCanvas { } canvas)
                    {
                        canvas.RenderAction(action, rect, page);
                    }
                }

                /// <summary>
                /// A canvas that is not a report canvas reports true, meaning rendering proceeds.
                /// </summary>
                public bool PreRender(Extensibility.Layout.ILayoutArea area)
                {
                    if (_canvas is IReportDrawingCanvas canvas)
                    {
                        return canvas.PreRender(area);
                    }

                    return true;
                }

                public void PostRender(Extensibility.Layout.ILayoutArea area)
                {
                    if (_canvas is IReportDrawingCanvas { } canvas)
                    {
                        canvas.PostRender(area);
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// One record per tracked object. It holds the dotted name built when the object was first
        /// seen, the path that accumulates drawn shapes while its scopes are open, and whether it
        /// takes part in tracking, which is false for transparent elements.
        /// </summary>
        private class InteractiveElement
        {
            public InteractiveElement(object element, string name, PathEx path, bool participatesInTracking)
            {
                this.Element = element;
                this.Name = name;
                this.Path = path;
                this.ParticipatesInTracking = participatesInTracking;
            }

            public object Element { get; private set; }

            public string Name { get; private set; }

            public PathEx Path { get; private set; }

            public bool ParticipatesInTracking { get; private set; }
        }

        /// <summary>
        /// Orders docked items by ZIndex. Ties are broken by each item's IndexOf position in the
        /// gathered list, which gives a stable order. For example, a title at index 0 and a legend
        /// at index 3, both with ZIndex 1, compare as -1, so the title is drawn first.
        /// </summary>
        private class ZOrderSort : System.Collections.Generic.IComparer<IMapDockableSubItem>
        {
            private readonly System.Collections.Generic.IList<IMapDockableSubItem> _collection;

            public ZOrderSort(System.Collections.Generic.IList<IMapDockableSubItem> collection)
            {
                _collection = collection;
            }

            int System.Collections.Generic.IComparer<IMapDockableSubItem>.Compare(IMapDockableSubItem x, IMapDockableSubItem y)
            {
                var a = x.ZIndex;
                var b = y.ZIndex;

                if (a == b) // Equal z-index: keep the original collection order
                {
                    // IndexOf looks in the unfiltered list that was passed in, so positions count
                    // hidden items too. Only the relative order matters.
                    a = _collection.IndexOf(x);
                    b = _collection.IndexOf(y);
                }

                if (a > b)
                {
                    return 1;
                }

                if (a < b)
                {
                    return -1;
                }

                return 0;
            }
        }
    }
}

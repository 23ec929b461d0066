/*
 * Records where interactive content lands while a page is drawn, so that a viewer can later find
 * the actions and tooltips under a pointer. Two canvases do the recording. The first wraps another
 * drawing canvas and forwards its drawing calls to it. The second extends a report meta canvas
 * that writes the drawing to a stream and measures SVG images. Both track the current target
 * device on a stack between PreRender and PostRender, and add ActionInfo entries to a shared
 * ActionRegistry; the registry answers hit tests by point until Reset clears it. A small stream
 * provider exposes one stream supplied by the caller as its only primary output.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Sits between the renderer and a wrapped canvas: drawing passes straight through, while area
    /// bounds, actions and tooltips are copied into the ActionRegistry. PreRender and PostRender
    /// must come in matched, nested pairs, or the device stack will not unwind to the right value.
    /// </summary>
    internal class InteractiveDrawingCanvas : GrapeCity.ActiveReports.Drawing.IDrawingCanvas, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IInteractiveAreaRenderer, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IActionRenderer
    {
        /// <summary>
        /// Supplied by the caller and only appended to here; clearing it is left to whoever calls
        /// Reset on the registry.
        /// </summary>
        private readonly ActionRegistry _actions;
        private readonly GrapeCity.ActiveReports.Drawing.IDrawingCanvas _drawingCanvas;
        /// <summary>
        /// Target device in effect for the area being rendered; it starts at the same value that
        /// PostRender restores when the stack becomes empty.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind _currentDevice = (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)7;
        /// <summary>
        /// Only areas that switch the device are pushed, so the depth counts device switches, not
        /// nesting. Example: a page whose item has device A (not the starting value) is pushed; a
        /// table inside it, also A, is not; a cell with device B is pushed; ending the cell
        /// restores A from the page.
        /// </summary>
        private readonly System.Collections.Generic.Stack<GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea> _areas = new System.Collections.Generic.Stack<GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea>();
        public InteractiveDrawingCanvas(GrapeCity.ActiveReports.Drawing.IDrawingCanvas drawingCanvas, ActionRegistry interactivity)
        {
            _drawingCanvas = drawingCanvas;
            _actions = interactivity;
        }
        /// <summary>
        /// Each area becomes its own entry whose hit box is the bounding box of the area's region,
        /// so HitTest filters by that box first and then by the exact region.
        /// </summary>
        void GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IInteractiveAreaRenderer.RenderInteractiveArea(GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area)
        {
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>() { area }, area.Region.GetBounds()));
        }

        bool GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.PreRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
        {
            // Areas with no content range or no owner leave the device unchanged and are never
            // pushed.
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem = layoutArea.ContentRange?.Owner;
            if (reportItem != null)
            {
                GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind targetDevice = reportItem.TargetDevice;
                // Pushing only on a change keeps the stack in step with PostRender, which pops
                // only when the area on top is the one ending.
                if (_currentDevice != targetDevice)
                {
                    _areas.Push(layoutArea);
                    _currentDevice = targetDevice;
                }
            }
            (_drawingCanvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas)?.PreRender(layoutArea);
            return true;
        }

        void GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.PostRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
        {
            // The wrapped canvas finishes the area before the device and interactivity bookkeeping
            // below runs.
            GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas component = _drawingCanvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas;
            if (component != null)
            {
                component.PostRender(layoutArea);
            }
            // Reference comparison: only the exact area that was pushed pops the stack, and ending
            // any other area keeps the device. The device then comes from the new top's item, or
            // the starting value when the stack is empty, so the bit test below sees the restored
            // device.
            if (_areas.Count > 0 && (object)_areas.Peek() == (object)layoutArea)
            {
                _areas.Pop();
                _currentDevice = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)7;
            }
            // Interactivity is recorded only when the lowest bit of the current device value is
            // set; otherwise this area adds nothing to the registry.
            if (((int)_currentDevice & 1) <= 0)
            {
                return;
            }

            // The area's own layout rectangle, not the union of its interactive regions, serves as
            // the coarse hit box.
            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
            System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> interactivityAreas = new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>();
            // Built as a new list, so the optional tooltip can be appended without touching the
            // area's own collection.
            if (layoutArea.InteractivityAreas != null)
            {
                interactivityAreas.AddRange((System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)layoutArea.InteractivityAreas);
            }
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem = layoutArea.ContentRange?.Owner;
            // A tooltip needs a non-empty text and the lowest bit set on the item's own device
            // value; it covers the whole rectangle and carries no action.
            if (!string.IsNullOrEmpty(reportItem?.ToolTip) && ((int)reportItem.TargetDevice & 1) > 0)
            {
                interactivityAreas.Add(new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(string.Empty, GrapeCity.ActiveReports.Drawing.RegionEx.CreateRegion(rect), (GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction)null, new GrapeCity.ActiveReports.Rendering.Components.Tooltip(".", layoutArea.ReportItem.ToolTip, string.Empty)));
            }
            // Areas with neither interactivity nor a tooltip are skipped, so the registry never
            // holds empty entries.
            if (interactivityAreas.Count <= 0)
            {
                return;
            }
            // One entry per area: the area's own interactive areas come first and the tooltip
            // last, which is the order HitTest yields them in.
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)interactivityAreas, rect));
        }

        // The report canvas members the engine calls: forwarded to the wrapped canvas where it is a report canvas.
        void GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.RenderAction(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction action, System.Drawing.RectangleF area, int pageNumber)
        {
            // Routes through the public RenderAction, which forwards to the wrapped canvas only if
            // that canvas is an action renderer, and then records the action.
            RenderAction(action, area, pageNumber);
        }

        /// <summary>
        /// Reports false when the wrapped canvas is not a report canvas.
        /// </summary>
        bool GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.IsDrawStringWithDelayedContentSupported => (_drawingCanvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas)?.IsDrawStringWithDelayedContentSupported ?? false;

        /// <summary>
        /// Does nothing at all when the wrapped canvas is not a report canvas.
        /// </summary>
        void GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.DrawStringWithDelayedContent(GrapeCity.ActiveReports.Drawing.FontInfo font, GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextItem textBox)
        {
            (_drawingCanvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas)?.DrawStringWithDelayedContent(font, brush, layoutRectangle, format, textBox);
        }

        void GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas.DrawDelayedString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format, GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextItem textBox)
        {
            // A plain canvas gets the value as an ordinary string, and the text item argument is
            // dropped.
            if (_drawingCanvas is GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas reportCanvas)
                reportCanvas.DrawDelayedString(value, font, brush, layoutRectangle, format, textBox);
            else
                _drawingCanvas.DrawString(value, font, brush, layoutRectangle, format);
        }

        /// <summary>
        /// This and the brush, pen, image, drawing and clip members below pass straight to the
        /// wrapped canvas and record nothing.
        /// </summary>
        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateRadialGradientBrush(System.Drawing.PointF centerPoint, System.Drawing.PointF focusPoint, System.Drawing.PointF centerRadius, System.Drawing.Color centerColor, System.Drawing.Color surroundingColor, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Drawing.GradientStopColor> stops, System.Drawing.RectangleF? brushBounds, System.Numerics.Matrix3x2? brushTransform)
        {
            return _drawingCanvas.CreateRadialGradientBrush(centerPoint, focusPoint, centerRadius, centerColor, surroundingColor, stops, brushBounds, brushTransform);
        }

        /// <summary>
        /// Public, so it also serves as the IActionRenderer member. The wrapped canvas draws the
        /// action first if it can; the action is then registered with the given rectangle as both
        /// its region and its hit box, and true is returned either way.
        /// </summary>
        public bool RenderAction(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction action, System.Drawing.RectangleF area, int pageNumber)
        {
            (_drawingCanvas as GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IActionRenderer)?.RenderAction(action, area, pageNumber);
            GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area1 = new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(string.Empty, GrapeCity.ActiveReports.Drawing.RegionEx.CreateRegion(area), action, (GrapeCity.ActiveReports.Rendering.Components.Tooltip)null);
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>() { area1 }, area));
            return true;
        }

        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateSolidBrush(System.Drawing.Color color)
        {
            return _drawingCanvas.CreateSolidBrush(color);
        }

        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateLinearGradientBrush(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.Color color1, System.Drawing.Color color2, GrapeCity.ActiveReports.Drawing.BlendEx blend)
        {
            return _drawingCanvas.CreateLinearGradientBrush(point1, point2, color1, color2, blend);
        }

        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateRadialGradientBrush(System.Drawing.PointF centerPoint, float radiusX, float radiusY, System.Drawing.Color centerColor, System.Drawing.Color surroundingColor)
        {
            return _drawingCanvas.CreateRadialGradientBrush(centerPoint, radiusX, radiusY, centerColor, surroundingColor);
        }

        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateLinearGradientBrush(System.Drawing.PointF point1, System.Drawing.PointF point2, System.Drawing.Color color1, System.Drawing.Color color2, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Drawing.GradientStopColor> stops)
        {
            return _drawingCanvas.CreateLinearGradientBrush(point1, point2, color1, color2, stops);
        }

        GrapeCity.ActiveReports.Drawing.BrushEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateHatchBrush(GrapeCity.ActiveReports.Drawing.HatchStyleEx hatchStyle, System.Drawing.Color foreColor, System.Drawing.Color backColor)
        {
            return _drawingCanvas.CreateHatchBrush(hatchStyle, foreColor, backColor);
        }

        GrapeCity.ActiveReports.Drawing.PenEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreatePen(System.Drawing.Color color, float width)
        {
            return _drawingCanvas.CreatePen(color, width);
        }

        GrapeCity.ActiveReports.Drawing.PenEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreatePen(System.Drawing.Color color)
        {
            return _drawingCanvas.CreatePen(color);
        }

        GrapeCity.ActiveReports.Drawing.ImageEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image)
        {
            return _drawingCanvas.CreateImage(image);
        }

        GrapeCity.ActiveReports.Drawing.ImageEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.CreateImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo image, string cacheID)
        {
            return _drawingCanvas.CreateImage(image, cacheID);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawImage(GrapeCity.ActiveReports.Drawing.ImageEx image, float x, float y, float width, float height, float opacity)
        {
            _drawingCanvas.DrawImage(image, x, y, width, height, opacity);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawLine(GrapeCity.ActiveReports.Drawing.PenEx pen, System.Drawing.PointF from, System.Drawing.PointF to)
        {
            _drawingCanvas.DrawLine(pen, from, to);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawString(string value, GrapeCity.ActiveReports.Drawing.FontInfo font, GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.RectangleF layoutRectangle, GrapeCity.ActiveReports.Drawing.StringFormatEx format)
        {
            _drawingCanvas.DrawString(value, font, brush, layoutRectangle, format);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawRectangle(GrapeCity.ActiveReports.Drawing.PenEx pen, System.Drawing.RectangleF rect)
        {
            _drawingCanvas.DrawRectangle(pen, rect);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.FillRectangle(GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.RectangleF rect)
        {
            _drawingCanvas.FillRectangle(brush, rect);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.IntersectClip(System.Drawing.RectangleF rect)
        {
            _drawingCanvas.IntersectClip(rect);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.IntersectClip(GrapeCity.ActiveReports.Drawing.PathEx path)
        {
            _drawingCanvas.IntersectClip(path);
        }

        /// <summary>
        /// Drawing state is kept by the wrapped canvas alone; it is separate from the layout area
        /// stack used for device tracking.
        /// </summary>
        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.PushState()
        {
            _drawingCanvas.PushState();
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.PopState()
        {
            _drawingCanvas.PopState();
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawEllipse(GrapeCity.ActiveReports.Drawing.PenEx pen, System.Drawing.RectangleF rect)
        {
            _drawingCanvas.DrawEllipse(pen, rect);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.FillEllipse(GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.RectangleF rect)
        {
            _drawingCanvas.FillEllipse(brush, rect);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawPolygon(GrapeCity.ActiveReports.Drawing.PenEx pen, System.Drawing.PointF[] polygon)
        {
            _drawingCanvas.DrawPolygon(pen, polygon);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.FillPolygon(GrapeCity.ActiveReports.Drawing.BrushEx brush, System.Drawing.PointF[] polygon)
        {
            _drawingCanvas.FillPolygon(brush, polygon);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawLines(GrapeCity.ActiveReports.Drawing.PenEx pen, System.Drawing.PointF[] polyLine)
        {
            _drawingCanvas.DrawLines(pen, polyLine);
        }

        void GrapeCity.ActiveReports.Drawing.IDrawingCanvas.DrawAndFillPath(GrapeCity.ActiveReports.Drawing.PenEx pen, GrapeCity.ActiveReports.Drawing.BrushEx brush, GrapeCity.ActiveReports.Drawing.PathEx path)
        {
            _drawingCanvas.DrawAndFillPath(pen, brush, path);
        }

        /// <summary>
        /// These properties read and write the wrapped canvas directly; no value is cached here.
        /// </summary>
        GrapeCity.ActiveReports.Drawing.TextRenderingHintEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.TextRenderingHint
        {
            get => _drawingCanvas.TextRenderingHint;
            set
            {
                _drawingCanvas.TextRenderingHint = value;
            }
        }

        GrapeCity.ActiveReports.Drawing.SmoothingModeEx GrapeCity.ActiveReports.Drawing.IDrawingCanvas.SmoothingMode
        {
            get => _drawingCanvas.SmoothingMode;
            set
            {
                _drawingCanvas.SmoothingMode = value;
            }
        }

        System.Numerics.Matrix3x2 GrapeCity.ActiveReports.Drawing.IDrawingCanvas.Transform
        {
            get => _drawingCanvas.Transform;
            set
            {
                _drawingCanvas.Transform = value;
            }
        }
    }
}
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Collects ActionInfo entries in insertion order and answers point queries against them;
    /// nothing is removed except by Reset.
    /// </summary>
    internal class ActionRegistry : IHitTester
    {
        /// <summary>
        /// Entries are appended without deduplication: the same rectangle registered twice gives
        /// two entries, and on an equal-area tie the later one is returned first.
        /// </summary>
        public void AddAction(ActionInfo actionInfo)
        {
            _actions.Add(actionInfo);
        }

        /// <summary>
        /// Keeps entries whose rectangle contains the point (left and top edges inclusive, right
        /// and bottom exclusive). It orders them by area ascending, later registration first on
        /// equal area, then yields each entry's areas whose region holds the point. Example: a
        /// 100x50 cell added first and a 20x10 link added later both contain the point; 200 &lt;
        /// 5000, so the link's areas come first. The query is lazy and runs against the list as it
        /// is when enumerated; adding an entry during enumeration throws.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> HitTest(System.Drawing.PointF point)
        {
            return System.Linq.Enumerable.Where<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>(System.Linq.Enumerable.SelectMany<System.ValueTuple<ActionInfo, int>, GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>(System.Linq.Enumerable.ThenByDescending<System.ValueTuple<ActionInfo, int>, int>(System.Linq.Enumerable.OrderBy<System.ValueTuple<ActionInfo, int>, float>(System.Linq.Enumerable.Where<System.ValueTuple<ActionInfo, int>>(System.Linq.Enumerable.Select<ActionInfo, System.ValueTuple<ActionInfo, int>>((System.Collections.Generic.IEnumerable<ActionInfo>)_actions, (System.Func<ActionInfo, int, System.ValueTuple<ActionInfo, int>>)((actionInfo, index) => new System.ValueTuple<ActionInfo, int>(actionInfo, index))), (System.Func<System.ValueTuple<ActionInfo, int>, bool>)(t => t.Item1.Rect.Contains(point))), (System.Func<System.ValueTuple<ActionInfo, int>, float>)(t => t.Item1.Rect.Width * t.Item1.Rect.Height)), (System.Func<System.ValueTuple<ActionInfo, int>, int>)(t => t.Item2)), (System.Func<System.ValueTuple<ActionInfo, int>, System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>>)(t => t.Item1.Actions)), (System.Func<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea, bool>)(x => x.Region.IsVisible(point)));
        }

        /// <summary>
        /// After Reset, every hit test returns nothing until new entries are added.
        /// </summary>
        public void Reset()
        {
            _actions.Clear();
        }

        /// <summary>
        /// A position in this list is the tie-breaker that HitTest uses between rectangles of equal
        /// area.
        /// </summary>
        private readonly System.Collections.Generic.List<ActionInfo> _actions = new System.Collections.Generic.List<ActionInfo>();
    }
}
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Pairs a coarse rectangle with the interactive areas that are tested precisely inside it.
    /// </summary>
    internal class ActionInfo
    {
        public System.Collections.Generic.IReadOnlyList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> Actions { get; }
        public System.Drawing.RectangleF Rect { get; }
        public ActionInfo(System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> layoutAreaInteractivityAreas, System.Drawing.RectangleF rect)
        {
            // The incoming list is copied, so later changes to it do not alter this entry; a null
            // list throws ArgumentNullException.
            Actions = new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>(layoutAreaInteractivityAreas).AsReadOnly();
            Rect = rect;
        }
    }
}
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// A report meta canvas that records interactivity into an ActionRegistry under the same
    /// device-stack rules as InteractiveDrawingCanvas, while the base class writes the drawing to a
    /// stream. Instances come only from Create, because the constructor is private.
    /// </summary>
    internal class InteractiveMetaCanvas : GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IReportDrawingCanvas, GrapeCity.ActiveReports.Drawing.IDrawingCanvas, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IInteractiveAreaRenderer, GrapeCity.ActiveReports.Rendering.GraphicalRenderers.IActionRenderer
    {
        private readonly ActionRegistry _actions;
        /// <summary>
        /// Wraps the output stream in a FilteredBinaryCanvasSerializer and returns the new canvas
        /// typed as its base class.
        /// </summary>
        public static GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas Create(System.IO.Stream outStream, GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas.DelayedContent delayedContent, GrapeCity.ActiveReports.Drawing.Serialization.IImageWriter images, ActionRegistry interactivity, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
        {
            return (GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas)new InteractiveMetaCanvas((GrapeCity.ActiveReports.Drawing.Serialization.IMetaCanvasItemWriter)new GrapeCity.ActiveReports.Drawing.Serialization.FilteredBinaryCanvasSerializer(outStream), delayedContent, images, interactivity, fonts);
        }

        private GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind _currentDevice = (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)7;
        private readonly System.Collections.Generic.Stack<GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea> _areas = new System.Collections.Generic.Stack<GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea>();
        /// <summary>
        /// The measurement delegate captures the fonts, so the base class can size vector images
        /// without holding the font source itself.
        /// </summary>
        private InteractiveMetaCanvas(GrapeCity.ActiveReports.Drawing.Serialization.IMetaCanvasItemWriter canvasSerializer, GrapeCity.ActiveReports.Drawing.Serialization.ReportMetaCanvas.DelayedContent delayedContent, GrapeCity.ActiveReports.Drawing.Serialization.IImageWriter images, ActionRegistry interactivity, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
            : base(canvasSerializer, delayedContent, images, (System.Func<System.IO.Stream, System.Drawing.SizeF>)(stream => InteractiveMetaCanvas.MeasureVector(stream, fonts)))
        {
            _actions = interactivity;
        }

        /// <summary>
        /// Detects the format from the stream header and rewinds. Only SVG is measured; any other
        /// format yields SizeF.Empty with the stream back at the start.
        /// </summary>
        private static System.Drawing.SizeF MeasureVector(System.IO.Stream vectorStream, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
        {
            GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat imageFormat = GrapeCity.ActiveReports.Core.Document.Utility.ImageHelper.GetImageFormat(new System.IO.BinaryReader(vectorStream));
            vectorStream.Position = 0L;
            if (imageFormat.Guid == GrapeCity.ActiveReports.Document.Drawing.Imaging.ImageFormat.Svg.Guid)
            {
                return InteractiveMetaCanvas.MeasureSvg(vectorStream, fonts);
            }
            vectorStream.Position = 0L;
            return System.Drawing.SizeF.Empty;
        }

        private static System.Drawing.SizeF MeasureSvg(System.IO.Stream svgStream, GrapeCity.ActiveReports.Drawing.Core.IFontsFactory fonts)
        {
            GrapeCity.Documents.Svg.GcSvgDocument document = GrapeCity.Documents.Svg.GcSvgDocument.FromStream(GrapeCity.ActiveReports.Rendering.Tools.StreamExtension.MakeUndisposable(svgStream));
            // Loading reads the stream, so it is rewound for whoever reads the image bytes next.
            svgStream.Position = 0L;
            // Fonts are applied only when the factory is also a global fonts provider holding at
            // least one font; otherwise the document keeps its default font lookup.
            GrapeCity.Documents.Text.FontCollection fonts1 = (fonts as GrapeCity.ActiveReports.Drawing.Core.IGlobalFontsProvider)?.GetFonts();
            if ((object)fonts1 != null && ((System.Collections.ObjectModel.Collection<GrapeCity.Documents.Text.Font>)fonts1).Count > 0)
            {
                document.FontCollection = fonts1;
                document.FontFallbackScope = (GrapeCity.Documents.Text.FontFallbackScope)1;
                document.RestrictedFontLookup = true;
            }
            // The size is taken from measuring the document placed at the origin.
            return document.Measure(System.Drawing.PointF.Empty, 1440f).Size;
        }

        /// <summary>
        /// Same device push rule as InteractiveDrawingCanvas.PreRender, but the base result is
        /// returned instead of a fixed true.
        /// </summary>
        public override bool PreRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
        {
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem = layoutArea.ContentRange?.Owner;
            if (reportItem != null)
            {
                GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind targetDevice = reportItem.TargetDevice;
                if (_currentDevice != targetDevice)
                {
                    _areas.Push(layoutArea);
                    _currentDevice = targetDevice;
                }
            }
            return base.PreRender(layoutArea);
        }

        public override void PostRender(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea)
        {
            // The base class finishes writing the area before the device is restored.
            base.PostRender(layoutArea);
            if (_areas.Count > 0 && (object)_areas.Peek() == (object)layoutArea)
            {
                _areas.Pop();
                GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind deviceKind = _areas.Count > 0 ? _areas.Peek().ReportItem.TargetDevice : (GrapeCity.ActiveReports.PageReportModel.TargetDeviceKind)7;
                // Unlike the wrapping canvas, the restored device is also passed to the base class
                // through SetTargetDevice, and only on a pop; PreRender never calls it.
                base.SetTargetDevice(deviceKind);
                _currentDevice = deviceKind;
            }
            // Same lowest-bit test as in the wrapping canvas; when the bit is clear, nothing is
            // registered for this area.
            if (((int)_currentDevice & 1) <= 0)
            {
                return;
            }

            System.Drawing.RectangleF rect = new System.Drawing.RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
            System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea> interactivityAreas = new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>();
            if (layoutArea.InteractivityAreas != null)
            {
                interactivityAreas.AddRange((System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)layoutArea.InteractivityAreas);
            }
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem = layoutArea.ContentRange?.Owner;
            // A tooltip-only area spanning the whole rectangle, added under the same two
            // conditions as in the wrapping canvas.
            if (!string.IsNullOrEmpty(reportItem?.ToolTip) && ((int)reportItem.TargetDevice & 1) > 0)
            {
                interactivityAreas.Add(new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(string.Empty, GrapeCity.ActiveReports.Drawing.RegionEx.CreateRegion(rect), (GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction)null, new GrapeCity.ActiveReports.Rendering.Components.Tooltip(".", layoutArea.ReportItem.ToolTip, string.Empty)));
            }
            if (interactivityAreas.Count <= 0)
            {
                return;
            }
            // One entry per area: interactivity first, tooltip last, with the layout rectangle as
            // the hit box.
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)interactivityAreas, rect));
        }

        /// <summary>
        /// The action is only registered, not passed to the base class, with the given rectangle as
        /// both its region and its hit box.
        /// </summary>
        public bool RenderAction(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IAction action, System.Drawing.RectangleF area, int pageNumber)
        {
            GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area1 = new GrapeCity.ActiveReports.Rendering.Components.InteractiveArea(string.Empty, GrapeCity.ActiveReports.Drawing.RegionEx.CreateRegion(area), action, (GrapeCity.ActiveReports.Rendering.Components.Tooltip)null);
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>() { area1 }, area));
            return true;
        }

        /// <summary>
        /// The hit box is the bounding box of the region, as in the wrapping canvas.
        /// </summary>
        public void RenderInteractiveArea(GrapeCity.ActiveReports.Rendering.Components.InteractiveArea area)
        {
            _actions.AddAction(new ActionInfo((System.Collections.Generic.IList<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>)new System.Collections.Generic.List<GrapeCity.ActiveReports.Rendering.Components.InteractiveArea>() { area }, area.Region.GetBounds()));
        }

        /// <summary>
        /// An in-memory image table: ids are list positions handed out by WriteImage and read back
        /// by Get.
        /// </summary>
        public class Images : GrapeCity.ActiveReports.Drawing.Serialization.IImageWriter, GrapeCity.ActiveReports.Drawing.Serialization.IImageStore
        {
            /// <summary>
            /// Each call appends, even for an image already stored, so the first image gets id 0
            /// and the third gets id 2.
            /// </summary>
            public int WriteImage(GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo imageInfo)
            {
                _images.Add(imageInfo);
                return _images.Count - 1;
            }

            /// <summary>
            /// An id that WriteImage did not return, including a negative one, throws
            /// ArgumentOutOfRangeException from the list indexer.
            /// </summary>
            public GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo Get(int imageId)
            {
                return _images[imageId];
            }

            private readonly System.Collections.Generic.List<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo> _images = new System.Collections.Generic.List<GrapeCity.ActiveReports.Extensibility.Rendering.ImageInfo>();
        }
    }
}
namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
    /// <summary>
    /// Stream provider that exposes one stream, owned by the caller, as its only output; secondary
    /// streams are never created.
    /// </summary>
    internal sealed class SingleStreamProvider : GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamProvider
    {
        private readonly System.IO.Stream _stream;
        /// <summary>
        /// Null until CreatePrimaryStream runs; each later call replaces it.
        /// </summary>
        private GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo _primaryStream;
        public SingleStreamProvider(System.IO.Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Every call makes a new info backed by the same underlying stream; the mime type is kept,
        /// and the extension only shapes the uri.
        /// </summary>
        public override GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo CreatePrimaryStream(string mimeType, string suggestedFileExtension)
        {
            return (GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo)(_primaryStream = (GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo)new SingleStreamProvider.PrimaryStreamInfo(GetStreamUri(suggestedFileExtension), mimeType, this));
        }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo CreateSecondaryStream(string relativeName, string mimeType, string suggestedFileExtension)
        {
            // Secondary content has nowhere to go, so callers get null instead of a stream.
            return (GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo)null;
        }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo GetPrimaryStream()
        {
            return this._primaryStream;
        }

        public override GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo[] GetSecondaryStreams()
        {
            // Always empty, because CreateSecondaryStream never creates anything.
            return new GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo[0];
        }

        private System.Uri GetStreamUri(string extension)
        {
            // The name is the provider's hash code, an underscore and the extension: hash 4211
            // with "pdf" gives "4211_.pdf", and ".png" is kept as given, giving "4211_.png". A
            // null extension throws.
            string uriString = this.GetHashCode().ToString() + "_";
            if (!extension.StartsWith("."))
            {
                extension = "." + extension;
            }
            return new System.Uri(uriString + extension, System.UriKind.Relative);
        }

        /// <summary>
        /// Stream info whose OpenStream hands out wrappers over the owner's stream.
        /// </summary>
        private sealed class PrimaryStreamInfo : GrapeCity.ActiveReports.Extensibility.Rendering.IO.StreamInfo
        {
            public PrimaryStreamInfo(System.Uri uri, string mimeType, SingleStreamProvider owner)
                : base(uri, mimeType)
            {
                this.Owner = owner;
            }

            private SingleStreamProvider Owner { get; set; }

            public override System.IO.Stream OpenStream()
            {
                // Each open returns a new wrapper over the one stream, so every wrapper shares its
                // position and contents.
                return new SingleStreamProvider.PrimaryStreamInfo.ForwardingStream(this.Owner._stream);
            }

            /// <summary>
            /// Passes every operation to the inner stream except closing.
            /// </summary>
            internal class ForwardingStream : System.IO.Stream
            {
                private readonly System.IO.Stream _stream;
                public ForwardingStream(System.IO.Stream stream)
                {
                    this._stream = stream;
                }

                /// <summary>
                /// Closing or disposing the wrapper only flushes; the inner stream stays open for
                /// its owner and for later wrappers.
                /// </summary>
                public override void Close()
                {
                    _stream.Flush();
                }

                public override void Flush()
                {
                    _stream.Flush();
                }

                public override System.Int64 Seek(System.Int64 offset, System.IO.SeekOrigin origin)
                {
                    return _stream.Seek(offset, origin);
                }

                public override void SetLength(System.Int64 value)
                {
                    _stream.SetLength(value);
                }

                public override int Read(byte[] buffer, int offset, int count)
                {
                    return _stream.Read(buffer, offset, count);
                }

                public override void Write(byte[] buffer, int offset, int count)
                {
                    _stream.Write(buffer, offset, count);
                }

                public override bool CanRead => _stream.CanRead;

                public override bool CanSeek => _stream.CanSeek;

                public override bool CanWrite => _stream.CanWrite;

                public override System.Int64 Length => _stream.Length;

                /// <summary>
                /// The position belongs to the inner stream, so setting it here also moves it for
                /// every other wrapper.
                /// </summary>
                public override System.Int64 Position
                {
                    get => _stream.Position;
                    set
                    {
                        _stream.Position = value;
                    }
                }
            }
        }
    }
}

/*
 * Wraps an inner drawing canvas so that drawing goes through the base class, and records
 * interactive hotspots. PostRender sends toggle, sorting and chart data-point areas to an optional
 * sink. Report, patch, action and accessibility calls reach the inner canvas only when it
 * implements the matching interface. PreRender has to run before DrawPatchableString, because it
 * stores the text bounds of the current layout area that are then handed to the delayed renderer.
 * Action areas are mapped through the inner canvas's current transform before the sink receives
 * them.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Serialization;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Interactivity;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Export;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class InteractiveReportCanvas : DrawingCanvasBase, IReportDrawingCanvas, IInteractiveAreaRenderer, IAccessibleCanvas, IPatchableCanvas, IActionRenderer
    {
        private readonly IDrawingCanvas _innerCanvas;
        private readonly DelayedContentRenderer _delayedContentRenderer = null;
        private readonly IInteractiveAreaSink _actionsRenderer;
        private RectangleF _textBounds;

        public InteractiveReportCanvas(IDrawingCanvas graphics, DelayedContentRenderer delayedContentRenderer = null, IInteractiveAreaSink actionsRenderer = null)
            : base(graphics)
        {
            _innerCanvas = graphics;
            _delayedContentRenderer = delayedContentRenderer;
            _actionsRenderer = actionsRenderer;
        }

        public bool PreRender(ILayoutArea layoutArea)
        {
            // For a text content range the bounds are moved right by its horizontal offset: Left
            // 10 with offset 5 gives X 15. A null area or non-text content leaves the bounds
            // empty.
            _textBounds = (layoutArea?.ContentRange as ITextContentRange) is ITextContentRange txtContent ? new RectangleF(layoutArea.Left + txtContent.HorizontalOffset, layoutArea.Top, layoutArea.Width, layoutArea.Height) : RectangleF.Empty;
            // Returns true when the inner canvas is not a report canvas; otherwise it returns the
            // inner canvas's own answer.
            return !(_innerCanvas is IReportDrawingCanvas reportDrawingCanvas) || reportDrawingCanvas.PreRender(layoutArea);
        }
        public void PostRender(ILayoutArea layoutArea)
        {
            if (_innerCanvas is IReportDrawingCanvas reportDrawingCanvas)
            {
                reportDrawingCanvas.PostRender(layoutArea);
            }
            // Hotspots carry a page number, so an area without a page records none, although the
            // inner canvas has already been post-rendered.
            if (layoutArea.Page == null)
                return;
            var pageNumber = layoutArea.Page.PageNumber;
            var layoutRectangle = new RectangleF(layoutArea.Left, layoutArea.Top, layoutArea.Width, layoutArea.Height);
            if (_actionsRenderer != null)
            {
                // Chart hotspots go through this canvas's RenderAction, so the inner canvas gets
                // the first chance to handle each one before the sink does.
                RenderChartActions(this, layoutArea);
                if (layoutArea.ReportItem is IToggleController toggleController && !string.IsNullOrEmpty(toggleController.ActionKey))
                {
                    // When the item also has an action of its own, the toggle hotspot is narrowed
                    // to the toggle image width plus its left offset, measured from the item's
                    // left edge; otherwise it covers the whole layout rectangle.
                    var btnRect = layoutArea.ReportItem != null && !layoutArea.ReportItem.Action.IsActionEmpty()
                        ? layoutRectangle with { Width = GraphicalUtils.ToggleImageWidth + GraphicalUtils.ToggleImageLeftOffset }
                        : layoutRectangle;
                    _actionsRenderer.AddToggle(toggleController.ActionKey, pageNumber, btnRect);
                }
                if (layoutArea.ReportItem is ISortingController sortingController && !string.IsNullOrEmpty(sortingController.ActionKey))
                {
                    _actionsRenderer.AddSorting(sortingController.ActionKey, pageNumber, layoutRectangle);
                }
            }
        }
        public void DrawPatchableString(PatchTargetId id, string text, FontInfo font, BrushEx brush, RectangleF bounds, StringFormatEx format)
        {
            if (_innerCanvas is IPatchableCanvas pc)
                pc.DrawPatchableString(id, text, font, brush, bounds, format);
            // Records the current transform, the text bounds stored by PreRender, the font and the
            // brush, so the delayed renderer can redraw this string when a patch arrives.
            _delayedContentRenderer?.KeepInfoForPatch(new DelayedContentRenderer.DelayedContext(this, Transform, _textBounds, id, font, brush));
        }
        public void ApplyPatchToString(PatchTargetId id, StringPatch patch)
        {
            if (_innerCanvas is IPatchableCanvas pc)
                pc.ApplyPatchToString(id, patch);
        }

        public bool RenderAction(IAction action, RectangleF area, int pageNumber)
        {
            // An inner canvas that handles the action itself wins, and nothing is added to the
            // sink.
            if (_innerCanvas is IActionRenderer r && r.RenderAction(action, area, pageNumber))
                return true;
            if (_actionsRenderer == null)
                return false;
            // The sink receives the area in transformed coordinates along with the transform
            // itself; the action must be an ActionBase, or the cast throws.
            var r2 = _innerCanvas.Transform.Apply(area);
            return _actionsRenderer.AddAction((ActionBase)action, r2, pageNumber, _innerCanvas.Transform);
        }
        public void RenderInteractiveArea(InteractiveArea area)
        {
            if (_actionsRenderer == null)
                return;

            // transforms the interactive area with the passed transform matrix
            _actionsRenderer.RenderInteractiveArea(area, _innerCanvas.Transform);
        }
        /// <summary>
        /// For each series, categories are visited from last to first. Each map area's coordinates
        /// are read as x,y pairs and reduced to a bounding box, which is offset by the layout
        /// area's top-left corner. For example, coordinates 2,3, 8,3, 8,9 give left 2, right 8, top
        /// 3 and bottom 9, which becomes a 6×6 rectangle at (Left+2, Top+3).
        /// </summary>
        private static void RenderChartActions(IActionRenderer a, ILayoutArea b)
        {
            if (!(b.ReportItem is IChart chart))
                return;
            if (b.Page == null)
                return;

            // number of series in the chart
            int length = chart.DataPointCollection.SeriesCount;

            // number of data categories in each series
            int num = chart.DataPointCollection.CategoryCount;
            for (int i = 0; i < length; ++i)
            {
                for (int j = num - 1; j >= 0; j--)
                {
                    var dataPoint = chart.DataPointCollection[i, j];
                    if (dataPoint != null && dataPoint.Action != null && dataPoint.MapAreas != null && dataPoint.MapAreas.Count != 0)
                    {
                        // create the map area for each data category's chart map area in chart
                        foreach (ImageMapArea mapArea in dataPoint.MapAreas)
                        {
                            // start the bounds from the first point
                            float leftBound = mapArea.Coordinates[0];
                            float topBound = mapArea.Coordinates[1];

                            float rightBound = mapArea.Coordinates[0];
                            float bottomBound = mapArea.Coordinates[1];
                            for (int num1 = 0; num1 < mapArea.Coordinates.Length; ++num1)
                            {
                                var coord = mapArea.Coordinates[num1];
                                leftBound = Math.Min(leftBound, coord);
                                rightBound = Math.Max(rightBound, coord);

                                // The second increment steps onto the Y value of the pair, so each
                                // pass of the loop consumes one point.
                                ++num1;
                                coord = mapArea.Coordinates[num1];
                                topBound = Math.Min(topBound, coord);
                                bottomBound = Math.Max(bottomBound, coord);
                            }

                            // Boxes with zero width or zero height, such as points that all lie on
                            // one line, are skipped.
                            if (leftBound != rightBound && topBound != bottomBound)
                            {
                                a.RenderAction(dataPoint.Action, new RectangleF(b.Left + leftBound, b.Top + topBound, rightBound - leftBound, bottomBound - topBound), b.Page.PageNumber);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accessibility markers are silently dropped when the inner canvas does not support them.
        /// </summary>
        void IAccessibleCanvas.StartElement(AccessibleElement element)
        {
            if (_innerCanvas is IAccessibleCanvas r)
                r.StartElement(element);
        }

        void IAccessibleCanvas.EndElement()
        {
            if (_innerCanvas is IAccessibleCanvas r)
                r.EndElement();
        }
    }
}

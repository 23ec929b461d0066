/*
 * Draws a chart element onto a drawing canvas and, when a layout area is supplied, turns the drawn
 * shapes into clickable and tooltip regions for its data points. RenderChart sets up a projected
 * renderer, prepares the element once if it has no bounds yet, and draws it while holding a lock
 * on the chart. The shapes the renderer recorded then go to CollectInteractiveAreas, which builds
 * one InteractiveArea per point. For whole-series shapes, AddSeriesRegionAreas slices the series
 * outline into per-point strips along the axis. SeriesRegion carries one series shape between
 * these steps, and ChartSeriesAdapter exposes a report model series through the chart series
 * interface.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Drawing;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using Vector3d = GrapeCity.ActiveReports.Chart.Internal.Vector3d;
using DrawingSizeF = System.Drawing.SizeF;
using DrawingPoint = System.Drawing.Point;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ChartInteractivity
    {
        /// <summary>
        /// The canvas smoothing mode is switched to high quality for the drawing and put back in
        /// the finally block, even if drawing throws.
        /// </summary>
        internal static void RenderChart(ChartElement chartElement, ITextMetricsProvider textMetrics, IDrawingCanvas canvas, GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea, RectangleF bounds)
        {
            var smoothingMode = canvas.SmoothingMode;
            try
            {
                canvas.SmoothingMode = SmoothingModeEx.HighQuality;
                // Shapes are only recorded when a layout area is given; without one the chart is
                // just drawn.
                var collectAreas = layoutArea != null;
                var renderer = new Projected3dRenderer(new CanvasRenderer(canvas, textMetrics));
                // The depth of 100 gives the renderer a z range; the width and height are
                // truncated, while the output rectangle is rounded outward by Ceiling.
                renderer.InputRegion = new Size3D((int)bounds.Width, (int)bounds.Height, 100);
                renderer.OutputRegion = System.Drawing.Rectangle.Ceiling(bounds);
                renderer.Projection = ProjectionType.Identical;
                if (collectAreas)
                {
                    renderer.Areas = new ShapeCollection();
                }

                // The plane origin sits at the bottom-left with y pointing down the vector -UnitY,
                // so y-up chart coordinates land on the y-down canvas.
                renderer.SetPlane(new Vector3d(0, bounds.Height, 0), Vector3d.UnitX, -Vector3d.UnitY);
                // Preparing, drawing and reading chart data happen under one lock on the chart, so
                // concurrent renders of the same chart don't interleave.
                lock (chartElement.Chart)
                {
                    // Layout runs only the first time: once a bound rect is set, later renders
                    // reuse it and skip Prepare.
                    if (chartElement.BoundRect.IsEmpty)
                    {
                        var context = new IRenderContext2(textMetrics, chartElement.Chart);
                        context.InputRegion = renderer.InputRegion;
                        context.OutputRegion = renderer.OutputRegion;
                        context.Projection = renderer.Projection;
                        context.SetPlane(new Vector3d(0, bounds.Height, 0), Vector3d.UnitX, -Vector3d.UnitY);

                        chartElement.Prepare(context);
                        // The bound rect starts at the origin because the plane set above already
                        // maps the chart into the output region.
                        chartElement.SetBoundRect(context, new RectangleF(0, 0, bounds.Width, bounds.Height));
                    }

                    chartElement.Draw(renderer, null);
                    if (collectAreas)
                    {
                        // The layout area is passed on as IBoundedContent; if it isn't one, the
                        // collector gets null and returns without adding anything.
                        CollectInteractiveAreas(chartElement.Chart, renderer.Areas, layoutArea as IBoundedContent);
                    }
                }
            }
            finally
            {
                canvas.SmoothingMode = smoothingMode;
            }
        }

        /// <summary>
        /// Builds the interactive areas of a chart from the shapes the renderer recorded and stores
        /// them in the content's InteractivityAreas list.
        /// </summary>
        private static void CollectInteractiveAreas(
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart,
            ShapeCollection shapeCollection,
            IBoundedContent content)
        {
            if (shapeCollection == null) return;
            if (content == null) return;
            if (chart.DataPointCollection == null || chart.DataPointCollection.Count == 0) return;

            var areas = content.InteractivityAreas;
            // A list that already holds entries is left unchanged, so areas are filled in only
            // once per content.
            if (areas == null || areas.Count > 0)
            {
                return;
            }

            var allAreas = new List<InteractiveArea>();
            SeriesRegion region = null;
            // A fresh GUID in the prefix keeps tooltip ids from different renders of the same
            // chart apart.
            var tooltipPrefix = $"{chart.Name}_{Guid.NewGuid().ToString("N")}";

            var shapeIndex = shapeCollection.Shapes.Count;
            // Shapes are walked from last drawn to first, so the topmost shapes come first in
            // allAreas; the overlap pass below relies on that order.
            while (--shapeIndex >= 0)
            {
                var shape = shapeCollection.Shapes[shapeIndex];
                if (shape.Region == null || shape.DrawParams == null || !(shape.Handler is SeriesView)) continue;

                var seriesIndex = ((SeriesView)shape.Handler).DataSeriesIndex;
                // A shape with no item index but with a transform and a coordinate reverser covers
                // a whole series, such as a line or area; consecutive such shapes of one series
                // are merged before being split into points.
                if (shape.DrawParams.ItemIndex < 0 && shape.InvertedTransform != null && shape.DrawParams.CoordReverser != null)
                {
                    if (region != null)
                    {
                        if (region.SeriesIndex == seriesIndex)
                        {
                            region.Region.Union(shape.Region);
                        }
                        else
                        {
                            // When a series shape of a different series follows, the pending
                            // merged region is split into point areas and a new region is started
                            // from the current shape.
                            AddSeriesRegionAreas(chart, region, content, areas, allAreas);
                            region = null;
                        }
                    }

                    if (region == null)
                    {
                        region = new SeriesRegion(shape, seriesIndex);
                    }
                }
                else if (shape.DrawParams.ItemIndex >= 0)
                {
                    var itemIndex = shape.DrawParams.ItemIndex;
                    // Data points are addressed by series index and category index, using the item
                    // index from the shape's draw parameters.
                    var dataPoint = chart.DataPointCollection[seriesIndex, itemIndex];

                    if (region != null)
                    {
                        // A pending series region is flushed when a single-point shape follows;
                        // this call passes no allAreas, so those point areas are left out of the
                        // overlap pass.
                        AddSeriesRegionAreas(chart, region, content, areas);
                        region = null;
                    }

                    // The id is the flat point index from GetPointIndex, written with invariant
                    // digits.
                    var id = GetPointIndex(chart, seriesIndex, itemIndex).ToString(CultureInfo.InvariantCulture);
                    Tooltip tooltip = null;
                    if (!string.IsNullOrEmpty(dataPoint.ToolTip))
                    {
                        var categories = chart.PlainCategoryMembers;
                        // The category label comes from the flat category list at the item index,
                        // when that list is non-empty and the entry is not null.
                        var category = categories.Length > 0 && categories[itemIndex] != null
                            ? GetCategoryLabel(categories[itemIndex], chart)
                            : null;
                        tooltip = new Tooltip($"{tooltipPrefix}-{itemIndex}-{seriesIndex}", category, dataPoint.ToolTip);
                    }

                    var area = new InteractiveArea(id, shape.Region.Clone(), dataPoint.Action, tooltip);
                    // Only points with a navigation action or a tooltip become live areas, but
                    // every point still goes into allAreas for the overlap pass.
                    if (HasNavigation(dataPoint) || !string.IsNullOrEmpty(dataPoint.ToolTip))
                    {
                        areas.Add(area);
                    }

                    allAreas.Add(area);
                }
            }

            // The last pending series region is flushed after the loop.
            if (region != null)
            {
                AddSeriesRegionAreas(chart, region, content, areas, allAreas);
            }

            // With no live areas, the overlap pass is skipped.
            if (areas.Count == 0) return;

            var activeIds = new HashSet<string>(areas.Select(area => area.Id));
            // Each non-live area cuts its shape out of every live area after it in allAreas, which
            // lies beneath it in drawing order. For example, a plain marker drawn over a linked
            // bar removes the covered part from the bar's area, so clicks there don't reach the
            // bar.
            for (var areaIndex = 0; areaIndex < allAreas.Count; areaIndex++)
            {
                InteractiveArea current = allAreas[areaIndex];
                if (activeIds.Contains(current.Id)) continue;

                // The region is compiled into entities that are either rectangles or polygons,
                // because Exclude takes one of these at a time.
                var entities = current.Region.Compile().Entities;
                foreach (var other in allAreas.Skip(areaIndex + 1).Where(area => activeIds.Contains(area.Id)))
                {
                    if (other.Region == null || current.Region == null) continue;
                    foreach (var entity in entities)
                    {
                        if (entity.IsRect)
                        {
                            other.Region.Exclude(entity.Rectangle);
                        }
                        else
                        {
                            // Polygon entities are turned into a path so they can be excluded.
                            var path = new PathEx();
                            path.AddPolygon(entity.Points);
                            other.Region.Exclude(path);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Splits a merged series region into one area per data point. Each point gets the axis
        /// slot between its start and end, clipped to the series outline.
        /// </summary>
        private static void AddSeriesRegionAreas(
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart,
            SeriesRegion seriesRegion,
            GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea layoutArea,
            IList<InteractiveArea> areas,
            IList<InteractiveArea> allAreas = null)
        {
            var region = seriesRegion;
            if (region == null) return;

            // InvertedMatrix maps device space to axis space; inverting it gives the forward
            // transform that places point strips back on the canvas.
            Matrix3x2.Invert(region.InvertedMatrix, out var transform);
            // The axis reports which points are in range as a first index and a count.
            region.Axis.GetPointsRange(out var first, out var count);
            // The shape's bounds corners are mapped into axis space, and their x extremes give the
            // span of the axis that the shape covers.
            var corners = new[]
            {
                new Vector2(region.Bounds.Left, region.Bounds.Top),
                new Vector2(region.Bounds.Left, region.Bounds.Bottom),
                new Vector2(region.Bounds.Right, region.Bounds.Bottom),
                new Vector2(region.Bounds.Right, region.Bounds.Top)
            }.Select(corner => Vector2.Transform(corner, region.InvertedMatrix)).ToArray();
            var minX = corners[0].X;
            var maxX = corners[0].X;
            foreach (var corner in corners)
            {
                minX = Math.Min(minX, corner.X);
                maxX = Math.Max(maxX, corner.X);
            }

            var tooltipPrefix = $"{chart.Name}_{Guid.NewGuid().ToString("N")}";
            // The outline is compiled once into rectangles and paths, and each point strip is
            // clipped against all of them.
            var clipShapes = new List<object>(
                region.Region.Compile().Entities.Select(entity =>
                {
                    if (entity.IsRect)
                    {
                        return (object)entity.Rectangle;
                    }

                    var path = new PathEx();
                    path.AddPolygon(entity.Points);
                    return path;
                }));
            {
                for (var offset = 0; offset < count; offset++)
                {
                    var seriesIndex = region.SeriesIndex;
                    var pointIndex = first + offset;
                    var dataPoint = chart.DataPointCollection[seriesIndex, pointIndex];

                    region.Axis.GetPointBounds(first + offset, out var start, out var end);

                    // Points whose slot lies fully outside the shape's axis span are skipped; a
                    // slot that only touches an edge is skipped as well.
                    if (start >= maxX || end <= minX) continue;

                    // The strip covers the point's slot along the axis and the layout area's
                    // height across it. For example, start 40 and end 60 give a strip 20 wide at x
                    // 40.
                    var pointRegion = RegionEx.CreateRegion(new RectangleF(start, 0, end - start, layoutArea.Height));
                    pointRegion.Transform(transform);
                    // The strip is intersected with each compiled entity in turn, so it keeps only
                    // the part inside every one of them.
                    foreach (var clipShape in clipShapes)
                    {
                        if (clipShape is RectangleF)
                        {
                            var rectangle = (RectangleF)clipShape;
                            pointRegion.Intersect(rectangle);
                        }
                        else
                        {
                            pointRegion.Intersect((PathEx)clipShape);
                        }
                    }
                        
                    var id = GetPointIndex(chart, seriesIndex, pointIndex).ToString(CultureInfo.InvariantCulture);
                    Tooltip tooltip = null;
                    if (!string.IsNullOrEmpty(dataPoint.ToolTip))
                    {
                        var categories = chart.PlainCategoryMembers;
                        var category = categories.Length > 0 && categories[pointIndex] != null
                            ? GetCategoryLabel(categories[pointIndex], chart)
                            : null;
                        tooltip = new Tooltip($"{tooltipPrefix}-{pointIndex}-{seriesIndex}", category, dataPoint.ToolTip);
                    }

                    var area = new InteractiveArea(id, pointRegion, dataPoint.Action, tooltip);
                    if (HasNavigation(dataPoint) || !string.IsNullOrEmpty(dataPoint.ToolTip))
                    {
                        areas.Add(area);
                    }
                    
                    // Callers that skip the overlap pass pass no allAreas list, and then nothing
                    // is added here.
                    if (allAreas != null)
                    {
                        allAreas.Add(area);
                    }
                }
            }
        }
        /// <summary>
        /// Flattens a series and category pair into one number by laying series out one after
        /// another. With 5 categories, series 2 and category 3 give 2 * 5 + 3 = 13.
        /// </summary>
        internal static int GetPointIndex(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart, int seriesIndex, int categoryIndex)
        {
            var categoryCount = chart.DataPointCollection.CategoryCount;
            return seriesIndex * categoryCount + categoryIndex;
        }

        /// <summary>
        /// A point counts as navigable if its action has a bookmark link, a hyperlink, or a
        /// drillthrough with a report name; a null action means none.
        /// </summary>
        internal static bool HasNavigation(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChartDataPoint dataPoint)
        {
            var action = dataPoint.Action;

            if (action == null) return false;
            if (string.IsNullOrEmpty(action.BookmarkLink))
            {
                if (string.IsNullOrEmpty(action.HyperLink))
                {
                    if (action.Drillthrough == null || string.IsNullOrEmpty(action.Drillthrough.ReportName))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        internal static bool HasTooltip(
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChartDataPoint dataPoint) =>
            !string.IsNullOrEmpty(dataPoint.ToolTip);

         /// <summary>
         /// For pie, doughnut, funnel and pyramid charts with nested category members, the label
         /// comes from the level given by the grouping count; any other chart or member returns its
         /// own label.
         /// </summary>
         private static string GetCategoryLabel(GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChartMember member, GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart chart)
        {
            var label = member.Label;
            if (chart.Type == ChartType.Pie || chart.Type == ChartType.Doughnut ||
                chart.Type == ChartType.Funnel || chart.Type == ChartType.Pyramid)
            {
                if (chart.CategoryGroupingsCount >= 1)
                {
                    if (member.Parent != null)
                    {
                        List<string> labels = new List<string>();
                        for (; member != null; member = member.Parent)
                        {
                            labels.Add(member.Label);
                        }

                        // After reversing, the root label comes first. For example, a chain Year,
                        // Quarter, Month with a grouping count of 2 returns Quarter, the label at
                        // index 1.
                        labels.Reverse();
                        return labels[chart.CategoryGroupingsCount - 1];
                    }
                }
            }

            return label;
        }
    }

    /// <summary>
    /// Holds one whole-series shape while further shapes of the same series are merged into its
    /// region.
    /// </summary>
    internal sealed class SeriesRegion
    {
        public readonly RegionEx Region;
        public readonly Matrix3x2 InvertedMatrix;
        public readonly Axis2 Axis;
        public readonly int SeriesIndex;
        public readonly RectangleF Bounds;
        public SeriesRegion(ShapeArea2 shape, int seriesIndex)
        {
            Region = shape.Region;
            // Reading Value presumes the caller already checked that InvertedTransform is not
            // null.
            InvertedMatrix = shape.InvertedTransform.Value;
            // The axis is null when the coordinate reverser is not an Axis2.
            Axis = shape.DrawParams.CoordReverser as Axis2;
            Bounds = shape.Bounds;
            SeriesIndex = seriesIndex;
        }
    }
        /// <summary>
        /// Presents a report model chart series through the rendering IChartSeries interface,
        /// reading the model on each access.
        /// </summary>
        internal class ChartSeriesAdapter : IChartSeries
        {
            private readonly IChart chart;
            private readonly PageReportModel.ChartSeries series;
            private IAxis valueAxis;
            
            public ChartSeriesAdapter(IChart chart, PageReportModel.ChartSeries series)
            {
                this.chart = chart;
                this.series = series;
            }
            
            public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType Type
            {
                get
                {
                    // Line and DotPlot series are told apart by plot type: Line plots map to Line
                    // and Point plots to DotPlot.
                    switch (series.Type)
                    {
                        case PageReportModel.ChartType.Line:
                        case PageReportModel.ChartType.DotPlot:
                            switch (series.PlotType)
                            {
                                case PageReportModel.ChartSeriesPlotType.Line:
                                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.Line;
                                case PageReportModel.ChartSeriesPlotType.Point:
                                    return GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType.DotPlot;
                            };

                            break;
                    }
                    // Any other case casts the model value by number, so the two ChartType enums
                    // must share underlying values.
                    return (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType)series.Type;
                }
            }

            public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype Subtype
            {
                get { return (GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype)series.Subtype; }
            }

            public IAxis ValueAxis
            {
                // The value axis is found by name and cached; if no axis matches, null is returned
                // and the search runs again on the next access.
                get { return this.valueAxis ?? (this.valueAxis = chart.ChartValueAxes.FirstOrDefault(axis => axis.Name == series.ValueAxisName)); }
            }
        }
    }



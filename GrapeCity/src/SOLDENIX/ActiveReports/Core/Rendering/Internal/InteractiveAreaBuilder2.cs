/*
 * Builds the clickable and tooltip regions for a rendered data-visualization chart. Each data
 * point that has an action or tooltip gets one, and so does each legend item whose encoding
 * carries an action. Fill is the entry point: it pairs each plot model of a plot area with the
 * chart plot of the same name, walks the points through AddInteractiveArea, and then passes the
 * plot area's legends to the AddInteractiveLegendArea overloads. Each point or legend item finds
 * its row in the caller's data list through the "#" entry of its first item, and that row becomes
 * the scope of the action built by the chart's rendering context. Shape geometry arrives in pixels
 * and becomes twip paths offset by the chart bounds, and each action is also stored by area name
 * in the chart's Actions map, which Fill clears first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.ActiveReports.PageReportModel.DV;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using IShape = GrapeCity.DataVisualization.Chart.IShape;
    /// <summary>
    /// Every member is static and the class keeps no state besides the pixel-to-twip factor.
    /// </summary>
    internal class InteractiveAreaBuilder2
    {
        /// <summary>
        /// Twips per screen pixel: 1440 twips per inch over 96 pixels per inch. The legend and
        /// donut helpers use the same factor as a literal 15f.
        /// </summary>
        internal const float TwipsPerPx = 15f;

        /// <summary>
        /// data is indexed by the "#" value stored on each point, so it must hold every index those
        /// points carry. When penetrateInfo is false no geometry is computed and the areas get a
        /// null region, but actions and tooltips are still built.
        /// </summary>
        public static IEnumerable<InteractiveArea> Fill(IChart chart, IDvModel dataSource, RectangleF bounds, IReadOnlyList<GroupMemberScope> data, bool penetrateInfo = true)
        {
            // Clearing first keeps names from an earlier render out of the map that the new
            // actions are stored in.
            chart.Actions?.Clear();
            // A chart that isn't a ChartComponent, or has no plots, gets no areas; its Actions map
            // is already cleared by then.
            if (!(chart is ChartComponent chart2) || chart2.Plots.Count == 0)
            {
                return Enumerable.Empty<InteractiveArea>();
            }
            var list = new List<InteractiveArea>();
            for (int i = 0; i < dataSource.plotAreas.Count; i++)
            {
                IPlotAreaModel plotAreaModel = dataSource.plotAreas[i];
                Dictionary<IPlotModel, IPlot> dictionary = new Dictionary<IPlotModel, IPlot>();
                // Only the first pane of each plot area is read. Plots, and the points below, are
                // walked from last to first, so the list holds later-drawn items first, while j
                // and num keep the original indexes used in the names.
                for (int j = plotAreaModel.plotsPanes[0].plots.Count - 1; j >= 0; j--)
                {
                    IPlotModel plotModel = plotAreaModel.plotsPanes[0].plots[j];
                    // Plot models are matched to configured plots by option name, and with
                    // duplicate names the first configured plot wins. A model with no match is
                    // skipped and left out of the dictionary the legend pass uses.
                    IPlot plot = chart2.Plots.FirstOrDefault((IPlot x) => x.Name == plotModel.option.name);
                    // flag is true when any rule of the plot can set a tooltip template, so points
                    // may need a tooltip area even when the plot's own template is empty.
                    bool flag = plot?.Config.Rules.Any((IRule a) => a.Properties.Any((IRuleProperty p) => p.TargetProperty == TargetProperty.TooltipTemplate)) ?? false;
                    if (plot == null)
                    {
                        continue;
                    }
                    Action action = plot.Config.Action;
                    string text = plot.Config.Tooltip.Template;
                    dictionary.Add(plotModel, plot);
                    // With no template, one placeholder is appended per tooltip text encoding,
                    // built from the caption of its first field item; a caption Sales gives
                    // {Sales.value};. A non-empty result counts below as the plot having a
                    // tooltip.
                    if (string.IsNullOrEmpty(text))
                    {
                        foreach (ValueAggregateEncoding.TextAggregateEncoding item in from a in plot.Encodings.Texts
                                                               where a.Target == TextEncodingTarget.ToolTip
                                                               select a)
                        {
                            text += "{" + item.Field.Items[0].Caption + ".value};";
                        }
                    }
                    int count = plotModel.points.Count;
                    for (int num = count - 1; num >= 0; num--)
                    {
                        IPointModel pointModel = plotModel.points[num];
                        // Points whose first item isn't a dictionary with a "#" entry can't be
                        // tied to a data row and get no area. The value is unboxed as int, so it
                        // must be stored as a boxed int.
                        if (!(pointModel.items.FirstOrDefault() is Dictionary<string, object> dictionary2) || !dictionary2.TryGetValue("#", out object value))
                        {
                            continue;
                        }
                        GroupMemberScope data2 = data[(int)value];
                        // Points are passed on only when the plot has an action, a tooltip
                        // template or a tooltip rule; AddInteractiveArea still decides per point
                        // whether an area is added.
                        if (!action.IsEmpty() || !string.IsNullOrEmpty(text) || flag)
                        {
                            // For plot area 0, plot 2 and point 5 the name is id_0_2_5 and the
                            // tooltip id is 2-5-0. The name is also the key under which the action
                            // is stored in chart.Actions.
                            string getName = $"id_{i}_{j}_{num}";
                            string getCustomData = $"{j}-{num}-0";
                            AddInteractiveArea(chart2, bounds, list, action, pointModel, data2, getName, getCustomData, count == 1, penetrateInfo);
                        }
                    }
                }
                // Legends run after every plot of the area, so the dictionary holds all the
                // matched plots.
                AddInteractiveLegendArea(chart2, dictionary, plotAreaModel, bounds, data, list, i, penetrateInfo);
            }
            return list;
        }

        /// <summary>
        /// Stores the point's action under getName and adds at most one area: one with a tooltip
        /// when the point model has a tooltip template, otherwise one without a tooltip when the
        /// plot action is non-empty. If neither holds, the action stays stored in Actions but no
        /// area is added.
        /// </summary>
        private static void AddInteractiveArea(ChartComponent dvChart, RectangleF bounds, IList<InteractiveArea> areas, Action action, IPointModel pointModel, GroupMemberScope item, string getName, string getCustomData, bool isSinglePoint, bool penetrateInfo)
        {
            RegionEx region = null;
            if (penetrateInfo)
            {
                region = RegionEx.CreateRegion(GetPathFromPoint(pointModel, bounds));
                _CartesianPointView obj = (_CartesianPointView)pointModel.queryInterface("IShapeModel");
                // When the plot has a single donut point, the region is rebuilt as the outer arc's
                // area with the inner arc's area excluded, replacing the path from
                // GetPathFromPoint.
                if (isSinglePoint && obj._shape() is _DonutShape)
                {
                    region = new RegionEx();
                    region.Union(GetDonutPath(pointModel, bounds));
                    region.Exclude(GetDonutInnerPath(pointModel, bounds));
                }
            }
            // The action is scoped to the point's data row, and it is created even when the plot
            // action is empty.
            IAction negotiationAction = dvChart.RenderingContext.CreateAction(dvChart, action, item, null);
            if (dvChart.Actions != null)
            {
                dvChart.Actions[getName] = negotiationAction;
            }
            // The point model's own template decides here. The tooltip text is the model's
            // rendered HTML reduced by GetITranslater, and its id is getCustomData.
            if (!string.IsNullOrEmpty(pointModel.tooltip.template))
            {
                string s = ((ITooltipInfo)pointModel.queryInterface("ITooltipInfo")).html();
                Tooltip toolTip = new Tooltip(getCustomData, string.Empty, GetITranslater(s));
                InteractiveArea item2 = new InteractiveArea(getName, region, negotiationAction, toolTip);
                areas.Add(item2);
            }
            else if (!action.IsEmpty())
            {
                InteractiveArea item3 = new InteractiveArea(getName, region, negotiationAction, null);
                areas.Add(item3);
            }
        }

        /// <summary>
        /// Only legends of type Color, Size or Shape are numbered, so for plot area 1 the second
        /// such legend is named 1_1.
        /// </summary>
        private static void AddInteractiveLegendArea(ChartComponent dvChart, IDictionary<IPlotModel, IPlot> plots, IPlotAreaModel plotAreaModel, RectangleF bounds, IReadOnlyList<GroupMemberScope> data, IList<InteractiveArea> areas, int plotAreaIndex, bool penetrateInfo)
        {
            int num = 0;
            foreach (ILegendModel item in plotAreaModel.legends)
            {
                if (TryGetItemType(item, out GrapeCity.DataVisualization.Options.LegendType? type))
                {
                    string name = $"{plotAreaIndex}_{num++}";
                    AddInteractiveLegendArea(dvChart, plots, item, name, type.Value, bounds, data, areas, penetrateInfo);
                }
            }
        }

        /// <summary>
        /// Each distinct plot related to the legend's items is taken in turn, and every item is
        /// tried against it. TryGetPoint's plot check keeps items backed by a point to their own
        /// plot, and num counts only the areas actually added.
        /// </summary>
        private static void AddInteractiveLegendArea(ChartComponent dvChart, IDictionary<IPlotModel, IPlot> plots, ILegendModel legend, string name, GrapeCity.DataVisualization.Options.LegendType type, RectangleF bounds, IReadOnlyList<GroupMemberScope> data, IList<InteractiveArea> areas, bool penetrateInfo)
        {
            if (legend == null)
            {
                return;
            }

            int num = 0;
            IItemizedLegendModel obj = (IItemizedLegendModel)legend.queryInterface("IItemizedLegendModel");
            List<ILegendItemModel> items = obj.items;
            // Items with no related plot model are dropped, and Distinct makes each plot visited
            // once.
            foreach (IPlotModel item in items.Select((ILegendItemModel a) => FirstPlot(a)).Where((IPlotModel a) => a != null).Distinct())
            {
                if (item == null)
                {
                    continue;
                }
                foreach (ILegendItemModel item2 in obj.items)
                {
                    // The action comes from the encoding that matches the legend type, so a color
                    // legend uses the plot's color encoding action. plots must contain the plot,
                    // and plots that Fill couldn't match by name are absent from it.
                    Action action = GetAction(plots[item], type);
                    if (action != null && !action.IsEmpty() && TryGetPoint(item2, item, action, dvChart, data, out GroupMemberScope item3))
                    {
                        IAction negotiationAction = dvChart.RenderingContext.CreateAction(dvChart, action, item3, null);
                        string text = $"legend_id_{name}_{num++}";
                        if (dvChart.Actions != null)
                        {
                            dvChart.Actions[text] = negotiationAction;
                        }
                        RegionEx region = null;
                        if (penetrateInfo)
                        {
                            // The region is the bounding box of the item's first shape, turned
                            // from pixels into twips and offset by bounds. A shape at (10, 4)
                            // sized 8 by 8 gives a 120 by 120 twip box at bounds.Left + 150,
                            // bounds.Top + 60.
                            IShape shape = ((IShapeModel)item2.queryInterface("IShapeModel")).shapes.FirstOrDefault();
                            RectangleF shapeBounds = ChartModel.GetShapeBounds(shape);
                            region = RegionEx.CreateRegion(new RectangleF(bounds.Left + shapeBounds.X * 15f, bounds.Top + shapeBounds.Y * 15f, shapeBounds.Width * 15f, shapeBounds.Height * 15f));
                        }
                        InteractiveArea item4 = new InteractiveArea(text, region, negotiationAction, null);
                        areas.Add(item4);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the data row for a legend item. The lookup fails for an item tied to a point of
        /// another plot, and for a point without a "#" entry.
        /// </summary>
        private static bool TryGetPoint(ILegendItemModel legendItem, IPlotModel plot, Action action, ChartComponent chart, IReadOnlyList<GroupMemberScope> data, out GroupMemberScope item)
        {
            item = null;
            IPointModel pointModel = FirstPoint(legendItem);
            // An item with no point has no row to scope the action to. It is kept only when the
            // action needs no data, and then gets a chart-level scope with empty content.
            if (pointModel == null)
            {
                if (!IsConstantAction(action))
                {
                    return false;
                }
                item = new GroupMemberScope(chart.Name, Content.Empty, DataTree<object>.Scope.Null, chart, null, null, null);
                return true;
            }
            if (pointModel.plot != plot)
            {
                return false;
            }
            if (!(pointModel.items.FirstOrDefault() is Dictionary<string, object> dictionary) || !dictionary.TryGetValue("#", out object value))
            {
                return false;
            }
            item = data[(int)value];
            return true;
        }

        /// <summary>
        /// Only the first kind of link present is checked, in the order hyperlink, bookmark,
        /// drillthrough, slice, apply parameters. A drillthrough needs a constant report name and
        /// constant parameters. All over an empty list is true, so an action with no link and no
        /// apply parameters counts as constant.
        /// </summary>
        private static bool IsConstantAction(Action action)
        {
            if (!action.Hyperlink.IsEmptyString)
            {
                return action.Hyperlink.IsConstant;
            }
            if (!action.BookmarkLink.IsEmptyString)
            {
                return action.BookmarkLink.IsConstant;
            }
            if (!action.Drillthrough.ReportName.IsEmptyString)
            {
                if (!action.Drillthrough.ReportName.IsConstant)
                {
                    return false;
                }
                return action.Drillthrough.Parameters.All((a) => a.Value.IsConstant);
            }
            if (action.Slice != null)
            {
                return action.Slice.Slicers.All((a) => a.Value.IsConstant);
            }
            return action.ApplyParameters.Parameters.All((a) => a.Value.IsConstant);
        }

        /// <summary>
        /// Only the first related model is checked; if it isn't a point, the item has no point.
        /// </summary>
        private static IPointModel FirstPoint(ILegendItemModel legendItem)
        {
            return legendItem.relatedModels().FirstOrDefault() as IPointModel;
        }

        /// <summary>
        /// Returns the plot that encloses the first related model having one, or null.
        /// </summary>
        private static IPlotModel FirstPlot(ILegendItemModel legendItem)
        {
            foreach (IViewModel item in legendItem.relatedModels())
            {
                IPlotModel iPlotModel = FindPlot(item);
                if (iPlotModel != null)
                {
                    return iPlotModel;
                }
            }
            return null;
        }

        private static IPlotModel FindPlot(IViewModel model)
        {
            // The model itself is never returned, even if it is a plot; only its ancestors are
            // checked.
            for (IViewModel viewModel = model.parent; viewModel != null; viewModel = viewModel.parent)
            {
                if (viewModel.ElementKind == ElementType.Plot)
                {
                    return (IPlotModel)viewModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for other legend types, or when the plot has no such encoding, and callers
        /// treat null as no action.
        /// </summary>
        private static Action GetAction(IPlot plot, GrapeCity.DataVisualization.Options.LegendType type)
        {
            switch (type)
            {
                case GrapeCity.DataVisualization.Options.LegendType.Color:
                    return plot.Encodings.Color?.Action;
                case GrapeCity.DataVisualization.Options.LegendType.Shape:
                    return plot.Encodings.Shape?.Action;
                case GrapeCity.DataVisualization.Options.LegendType.Size:
                    return plot.Encodings.Size?.Action;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Succeeds only for _ItemizedLegendView legends whose option type is Color, Size or Shape.
        /// A null type or any other value returns false with type left null.
        /// </summary>
        private static bool TryGetItemType(ILegendModel legend, out GrapeCity.DataVisualization.Options.LegendType? type)
        {
            type = null;
            if (!(legend is _ItemizedLegendView itemizedLegendView))
            {
                return false;
            }
            GrapeCity.DataVisualization.Options.LegendType? type2 = itemizedLegendView._option.type;
            if (type2.HasValue)
            {
                switch (type2.GetValueOrDefault())
                {
                    case GrapeCity.DataVisualization.Options.LegendType.Color:
                        type = GrapeCity.DataVisualization.Options.LegendType.Color;
                        return true;
                    case GrapeCity.DataVisualization.Options.LegendType.Size:
                        type = GrapeCity.DataVisualization.Options.LegendType.Size;
                        return true;
                    case GrapeCity.DataVisualization.Options.LegendType.Shape:
                        type = GrapeCity.DataVisualization.Options.LegendType.Shape;
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Turns tooltip HTML into plain text lines. Each match of a div closed by two &lt;/div&gt;
        /// tags loses its first 5 characters (&lt;div&gt;) and 17 in all (adding the 12 of
        /// &lt;/div&gt;&lt;/div&gt;), is trimmed, and is joined with CRLF, so &lt;div&gt;Sales:
        /// 5&lt;/div&gt;&lt;/div&gt; becomes Sales: 5. Without RegexOptions.Singleline a match
        /// can't span a newline. Null or empty input gives null, and with no matches the HTML is
        /// returned unchanged.
        /// </summary>
        private static string GetITranslater(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return null;
            }
            Regex regex = new Regex("<div>(.*?)</div></div>");
            MatchCollection matchCollection = regex.Matches(txt);
            string text = "";
            for (int i = 0; i < matchCollection.Count; i++)
            {
                text = text + matchCollection[i].Value?.Substring(5, matchCollection[i].Value.Length - 17).Trim('\r', '\n').Trim() + "\r\n";
            }
            text = text.Trim('\r', '\n');
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            return txt;
        }

        private static PathEx GetDonutPath(IPointModel pointModel, RectangleF area)
        {
            PathEx pathEx = new PathEx();
            _DonutShape obj = (_DonutShape)((_CartesianPointView)pointModel.queryInterface("IShapeModel"))._shape();
            // Angles go from radians to degrees. Center x 100 and radius 40 give a left edge of 60
            // px, which is 900 twips past area.Left, and a width of 1200 twips.
            pathEx.AddArc((float)(obj.center.x - obj.radius) * 15f + area.Left, (float)(obj.center.y - obj.radius) * 15f + area.Top, (float)obj.radius * 2f * 15f, (float)obj.radius * 2f * 15f, (float)(obj.startAngle * 180.0 / Math.PI), (float)(obj.sweepAngle * 180.0 / Math.PI));
            pathEx.CloseFigure();
            return pathEx;
        }

        private static PathEx GetDonutInnerPath(IPointModel pointModel, RectangleF area)
        {
            PathEx pathEx = new PathEx();
            _DonutShape obj = (_DonutShape)((_CartesianPointView)pointModel.queryInterface("IShapeModel"))._shape();
            // The inner arc starts at the end angle and sweeps back over the same angle. Its
            // closed area is what the caller excludes from the outer one.
            pathEx.AddArc((float)(obj.center.x - obj.innerRadius) * 15f + area.Left, (float)(obj.center.y - obj.innerRadius) * 15f + area.Top, (float)obj.innerRadius * 2f * 15f, (float)obj.innerRadius * 2f * 15f, (float)((obj.startAngle + obj.sweepAngle) * 180.0 / Math.PI), (float)(-obj.sweepAngle * 180.0 / Math.PI));
            pathEx.CloseFigure();
            return pathEx;
        }

        /// <summary>
        /// Turns the point's shape into a twip path for rectangles, polygons, polylines and donut
        /// sectors. Any other shape leaves the path empty apart from stock wicks. The shape query
        /// is cast to _CartesianPointView, so the point must provide that view.
        /// </summary>
        private static PathEx GetPathFromPoint(IPointModel pointModel, RectangleF boundPath)
        {
            PathEx pathEx = new PathEx();
            _CartesianPointView cartesianPointView = (_CartesianPointView)pointModel.queryInterface("IShapeModel");
            _RectangleShape rectangleShape;
            if ((rectangleShape = (cartesianPointView._shape() as _RectangleShape)) != null)
            {
                pathEx.AddRectangle(new RectangleF((float)rectangleShape.leftTop.x * TwipsPerPx + boundPath.Left, (float)rectangleShape.leftTop.y * TwipsPerPx + boundPath.Top, (float)rectangleShape.size.width * TwipsPerPx, (float)rectangleShape.size.height * TwipsPerPx));
            }
            else if (cartesianPointView._shape() is _PolygonShape polygonShape)
            {
                pathEx.AddPolygon(polygonShape.points.Select((IPoint pos) => new PointF((float)pos.x * TwipsPerPx + boundPath.Left, (float)pos.y * TwipsPerPx + boundPath.Top)).ToArray());
            }
            else if (cartesianPointView._shape() is _PolylineShape polylineShape)
            {
                pathEx.AddLines(polylineShape.points.Select((IPoint pos) => new Vector2((float)pos.x * TwipsPerPx + boundPath.Left, (float)pos.y * TwipsPerPx + boundPath.Top)).ToArray());
            }
            else if (cartesianPointView._shape() is _DonutShape donutShape)
            {
                pathEx.AddArc((float)(donutShape.center.x - donutShape.radius) * TwipsPerPx + boundPath.Left, (float)(donutShape.center.y - donutShape.radius) * TwipsPerPx + boundPath.Top, (float)donutShape.radius * 2f * TwipsPerPx, (float)donutShape.radius * 2f * TwipsPerPx, (float)(donutShape.startAngle * 180.0 / Math.PI), (float)(donutShape.sweepAngle * 180.0 / Math.PI));
                // An inner radius under 1 px is drawn as a pie slice, with the arc joined to the
                // center unless the sweep is a full turn. Otherwise the inner arc runs back from
                // the end angle, so the closed figure is the ring segment.
                if (donutShape.innerRadius < 1.0)
                {
                    if (donutShape.sweepAngle < Math.PI * 2.0)
                    {
                        pathEx.AddLineTo(new Vector2((float)donutShape.center.x * TwipsPerPx + boundPath.Left, (float)donutShape.center.y * TwipsPerPx + boundPath.Top));
                    }
                }
                else
                {
                    pathEx.AddArc((float)(donutShape.center.x - donutShape.innerRadius) * TwipsPerPx + boundPath.Left, (float)(donutShape.center.y - donutShape.innerRadius) * TwipsPerPx + boundPath.Top, (float)donutShape.innerRadius * 2f * TwipsPerPx, (float)donutShape.innerRadius * 2f * TwipsPerPx, (float)((donutShape.startAngle + donutShape.sweepAngle) * 180.0 / Math.PI), (float)(-donutShape.sweepAngle * 180.0 / Math.PI));
                }
                pathEx.CloseFigure();
            }
            // Stock points get their wick strips added to the body path, so the high-low lines are
            // part of the region too.
            if (pointModel is IStockValuePointModel)
            {
                pathEx.AddPath(CalculateStockLinePath(pointModel, boundPath));
            }
            return pathEx;
        }

        /// <summary>
        /// Builds the wick rectangles above and below a candle body from its open, close, high and
        /// low values; a missing open or close counts as 0.
        /// </summary>
        private static PathEx CalculateStockLinePath(IPointModel pointModel, RectangleF area)
        {
            IStockValuePointModel stockValuePointModel = (IStockValuePointModel)pointModel;
            PathEx pathEx = new PathEx();
            _CartesianPointView cartesianPointView = (_CartesianPointView)pointModel.queryInterface("IShapeModel");
            if (stockValuePointModel != null)
            {
                _RectangleShape rectangleShape = (_RectangleShape)cartesianPointView._shape();
                double open = stockValuePointModel.open ?? 0.0;
                double close = stockValuePointModel.close ?? 0.0;
                double? high = stockValuePointModel.high;
                double? low = stockValuePointModel.low;
                // wickX is one pixel left of the body's horizontal center, so with the 3 px width
                // the strip spans from center - 1 to center + 2 px.
                float wickX = (float)(rectangleShape.leftTop.x + (rectangleShape.rightTop.x - rectangleShape.leftTop.x) / 2.0) - 1f;
                // A null high makes this comparison false, so no upper wick is drawn; a null low
                // below works the same way.
                if (Math.Max(open, close) < high && open != close)
                {
                    double y = rectangleShape.leftTop.y;
                    double bodyHeight = Math.Abs(rectangleShape.leftTop.y - rectangleShape.rightBottom.y);
                    double? highAboveBody = high - Math.Max(open, close);
                    double? scaledHigh = bodyHeight * highAboveBody;
                    double bodyRange = Math.Abs(open - close);
                    double? wickHeight = scaledHigh / bodyRange;
                    double? wickTop = y - wickHeight;
                    float wickY = (float)wickTop.Value;
                    // The wick is a 45-twip (3 px) wide strip. It runs from the high-value y up to
                    // the body's top edge. Example: body 20 px tall, open 10, close 20, high 25
                    // gives 20 * 5 / 10 = 10 px above leftTop.y.
                    pathEx.AddRectangle(new RectangleF(wickX * 15f + area.Left, wickY * 15f + area.Top, 45f, ((float)rectangleShape.leftTop.y - wickY) * 15f));
                }
                if (Math.Min(open, close) > low && open != close)
                {
                    // The lower wick starts at the body's bottom edge and runs down bodyHeight *
                    // (min(open, close) - low) / |open - close|. A body 20 px tall with open 10,
                    // close 20 and low 5 gives 10 px.
                    double y2 = rectangleShape.rightBottom.y;
                    double bodyHeight = Math.Abs(rectangleShape.leftTop.y - rectangleShape.rightBottom.y);
                    double? lowBelowBody = Math.Min(open, close) - low;
                    double? scaledLow = bodyHeight * lowBelowBody;
                    double bodyRange = Math.Abs(open - close);
                    // Dividing by |open - close| scales the body height to the wick length. When
                    // open equals close, no wick strip is added, since the divisor would be 0.
                    double? wickHeight = scaledLow / bodyRange;
                    double? wickBottom = y2 + wickHeight;
                    float wickY = (float)wickBottom.Value;
                    pathEx.AddRectangle(new RectangleF(wickX * 15f + area.Left, (float)rectangleShape.rightBottom.y * 15f + area.Top, 45f, (wickY - (float)rectangleShape.rightBottom.y) * 15f));
                }
            }
            return pathEx;
        }
    }
}

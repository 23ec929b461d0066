/*
 * Gathers every expression-valued property that a map report item depends on, by walking
 * sub-items, viewports, views, grid lines, vector layers, spatial data and point rules into flat
 * sequences of ExpressionInfo. Each walker returns an empty sequence for a null part and otherwise
 * joins the pieces with Concat, so callers can chain walkers without null checks. MapOrDefault
 * pairs with as-casts so that a branch depends on the runtime kind of an item, layer, view or
 * spatial source. The layer walker removes duplicate expressions across all layers with Uniq.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        private static partial class Map
        {
            /// <summary>
            /// Starts with the members every sub-item has: margins, size, location and style. It
            /// then adds the members of each specific kind, such as dockable items, titles, color
            /// and distance scales, legends and viewports.
            /// </summary>
            private static IEnumerable<ExpressionInfo> ItemFields(MapSubItem item)
            {
                if (item == null) return Enumerable.Empty<ExpressionInfo>();
                // Each as-cast yields null unless the item is of that kind, and MapOrDefault
                // receives that value. As a result, a MapLegend item adds the legend block, while
                // the color-scale and viewport blocks get a null source.
                return Concat(new[]
                    {
                        Fields(item.ZIndex, item.BottomMargin, item.TopMargin, item.RightMargin, item.LeftMargin, item.BottomMargin),
                        MapOrDefault(item.MapSize, size => Fields(size.Width, size.Height, size.Unit)),
                        MapOrDefault(item.MapLocation, location => Fields(location.Left, location.Top, location.Unit)),
                        Fields(item.Style),
                        MapOrDefault(item as MapDockableSubItem, t => Concat(
                            Fields(t.ActionInfo),
                            Fields(t.Position, t.DockOutsideViewport, t.Hidden, t.ToolTip)
                        )),
                        MapOrDefault(item as MapTitle, t => Fields(t.Text, t.Angle, t.TextShadowOffset)),
                        MapOrDefault(item as MapColorScale, t => Concat(
                                MapOrDefault(t.MapColorScaleTitle, tt =>
                                    Concat(
                                        Fields(tt.Style),
                                        Fields(tt.Caption)
                                    )
                                ),
                                Fields(t.NoDataText, t.RangeGapColor, t.HideEndLabels, t.LabelBehavior, t.LabelPlacement, t.LabelFormat, t.LabelInterval, t.ColorBarBorderColor, t.TickMarkLength)
                            )
                        ),
                        MapOrDefault(item as MapDistanceScale, t => Fields(t.ScaleColor, t.ScaleBorderColor)),
                        MapOrDefault(item as MapLegend, l => Concat(
                                MapOrDefault(l.MapLegendTitle, t =>
                                    Concat(
                                        Fields(t.Style),
                                        Fields(t.Caption, t.TitleSeparator, t.TitleSeparatorColor)
                                    )
                                ),
                                Fields(l.TextWrapThreshold, l.EquallySpacedItems, l.InterlacedRowsColor, l.InterlacedRows, l.AutoFitTextDisabled, l.Layout)
                            )
                        ),
                        MapOrDefault(item as MapViewport, p => Concat(
                            GridLinesFields(p.MapParallels),
                            GridLinesFields(p.MapMeridians),
                            ViewFields(p.MapView),
                            MapOrDefault(p.MapLimits, t => Fields(t.MinimumX, t.MinimumY, t.MaximumX, t.MaximumY)),
                            Fields(p.GridUnderContent, p.ContentMargin, p.SimplificationResolution, p.MinimumZoom, p.MaximumZoom, p.ProjectionCenterY, p.ProjectionCenterX, p.MapProjection, p.MapCoordinateSystem)
                        ))
                    }
                );
            }

            /// <summary>
            /// Used for both parallels and meridians of a viewport. The line style is collected
            /// separately from the label and interval settings.
            /// </summary>
            private static IEnumerable<ExpressionInfo> GridLinesFields(MapGridLines lines)
            {
                if (lines == null) return Enumerable.Empty<ExpressionInfo>();
                return Concat(
                    Fields(lines.Style),
                    Fields(lines.LabelPosition, lines.ShowLabels, lines.Interval, lines.Hidden)
                );
            }

            /// <summary>
            /// Zoom is collected for any view. Center coordinates are added only for a custom view.
            /// For an element view, the layer name and each binding pair's field name and binding
            /// expression are added.
            /// </summary>
            private static IEnumerable<ExpressionInfo> ViewFields(MapView view)
            {
                if (view == null) return Enumerable.Empty<ExpressionInfo>();
                return
                    Concat(
                        Fields(view.Zoom),
                        MapOrDefault(view as MapCustomView, t => Fields(t.CenterX, t.CenterY)),
                        MapOrDefault(view as MapElementView, t => Concat(Fields(t.LayerName),
                            t.MapBindingFieldPairs.SelectMany(p => Fields(p.FieldName, p.BindingExpression))))
                    );
            }

            /// <summary>
            /// Flattens the per-layer sequences of all layers into one array. Uniq removes repeated
            /// expressions, for example when two layers bind the same field name.
            /// </summary>
            private static ExpressionInfo[] LayerFields(IEnumerable<MapVectorLayer> layers)
            {
                return layers.SelectMany(layer => Fields(LayerFields(layer))).Uniq();
            }

            /// <summary>
            /// Collects a vector layer's common settings, spatial source and binding pairs. It then
            /// adds what its kind adds: templates, rules and elements for points, lines or
            /// polygons. Polygon layers also contribute a center-point template and center-point
            /// rules.
            /// </summary>
            private static IEnumerable<ExpressionInfo> LayerFields(MapVectorLayer layer)
            {
                return Concat(
                    Fields(layer.VisibilityMode, layer.MinimumZoom, layer.MaximumZoom, layer.Transparency),
                    SpatialDataFields(layer.MapSpatialData),
                    layer.MapBindingFieldPairs.SelectMany(a => Fields(a.FieldName, a.BindingExpression)),
                    MapOrDefault(layer as MapPointLayer, t => Concat(
                        TemplateFields(t.MapPointTemplate),
                        PointRulesFields(t.MapPointRules),
                        t.MapPoints.SelectMany(ElementFields)
                    )),
                    MapOrDefault(layer as MapLineLayer, t => Concat(
                        TemplateFields(t.MapLineTemplate),
                        MapOrDefault(t.MapLineRules, r => Concat(
                            AppearanceRuleFields(r.MapSizeRule),
                            AppearanceRuleFields(r.MapColorRule)
                        )),
                        Fields(t.MapLines.SelectMany(ElementFields))
                    )),
                    MapOrDefault(layer as MapPolygonLayer, t => Concat(
                        MapOrDefault(t.MapPolygonRules, r => AppearanceRuleFields(r.MapColorRule)),
                        TemplateFields(t.MapPolygonTemplate),
                        TemplateFields(t.MapCenterPointTemplate),
                        PointRulesFields(t.MapCenterPointRules),
                        t.MapPolygons.SelectMany(ElementFields)
                    ))
                );
            }

            /// <summary>
            /// Called from the layer walker without a context, so ctx stays null there. A shapefile
            /// source adds its field names, and a data-region source adds its vector data. A
            /// data-set source adds the spatial field together with the data-set fields that ctx
            /// returns.
            /// </summary>
            private static IEnumerable<ExpressionInfo> SpatialDataFields(MapSpatialData data, Context ctx = null)
            {
                if (data == null) return Enumerable.Empty<ExpressionInfo>();
                return Concat(
                       MapOrDefault(data as MapShapefile, shapefile => Fields(shapefile.MapFieldNames)),
                       MapOrDefault(data as MapSpatialDataRegion, dataRegion => Fields(dataRegion.VectorData)),
                       MapOrDefault(data as MapSpatialDataSet, dataSet =>
                       {
                           // A spatial field that is a plain name, not an expression, is rewritten
                           // into a field reference. A name such as Geo becomes
                           // "=Fields!Geo.Value". A null field or an existing expression is kept
                           // as it is.
                           var field = dataSet.SpatialField == null || dataSet.SpatialField.IsExpression
                               ? dataSet.SpatialField
                               : ExpressionInfo.FromString($"=Fields!{dataSet.SpatialField.Expression}.Value");
                           // When ctx is null, the null-conditional call passes null as the
                           // data-set fields. The spatial field is appended after them, and Uniq
                           // drops it if the data set already lists the same expression.
                           return Concat(
                               ctx?.GetDataSetFields(dataSet.DataSetName),
                               new[] { field }
                           ).Uniq();
                       })
                   );
            }

            /// <summary>
            /// Point rules can carry size, color and marker rules. Each rule is handed to
            /// AppearanceRuleFields, and the results are joined in that order.
            /// </summary>
            private static IEnumerable<ExpressionInfo> PointRulesFields(MapPointRules rules)
            {
                if (rules == null) return Enumerable.Empty<ExpressionInfo>();
                return Concat(
                        AppearanceRuleFields(rules.MapSizeRule),
                        AppearanceRuleFields(rules.MapColorRule),
                        AppearanceRuleFields(rules.MapMarkerRule)
                    );
            }
        }
    }
}

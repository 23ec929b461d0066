/*
 * Turns a DV chart and a fixed page from the page-report model into data-engine List region
 * definitions. Each Build gathers the expressions its item will evaluate and removes duplicates
 * with Uniq. It then places them in an inner Content and an outer Content, which sit around the
 * item's filters and group. The chart builder only reads the chart model. The fixed-page builder
 * first registers toggles and sorts on the shared Context, then resolves each page's visibility
 * toggle, and only after that collects fields and nested regions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    public static partial class ReportBuilder
    {
        private static class DVChart
        {
            /// <summary>
            /// Reads only rdlChart and never uses ctx. The chart becomes a List named after the
            /// chart, and both Content arguments are deduplicated arrays.
            /// </summary>
            public static Region Build(Context ctx, GrapeCity.ActiveReports.PageReportModel.DV.Chart rdlChart)
            {
                // Collects expressions from the chart's appearance: palette, header, footer,
                // legend, plot area, axes, legend options, plot overlays, rule property values,
                // plot styles, pointer ends, custom labels and encoding captions.
                IEnumerable<ExpressionInfo> innerContent()
                {
                    // Four sequences are flattened by the outer Concat. Where MapOrDefault yields
                    // null for the header, footer or legend, the ?? substitutes an empty sequence
                    // so that part adds nothing.
                    return new[]
                    {
                        Fields(rdlChart),
                        Fields(rdlChart.NoRows),
                        Fields(rdlChart.AccessibleDescription),

                        rdlChart.CustomPalette.SelectMany(Fields)
                            .Concat(MapOrDefault(rdlChart.Header, header => new IEnumerable<ExpressionInfo>[]
                            {
                                Fields(header.Style),
                                Fields(header.TextStyle),
                                Fields(header.Title)
                            }.Concat()) ?? Enumerable.Empty<ExpressionInfo>())
                            .Concat(MapOrDefault(rdlChart.Footer, footer => new[] {Fields(footer.Style), Fields(footer.TextStyle), Fields(footer.Title)}.Concat())
                                    ?? Enumerable.Empty<ExpressionInfo>())
                            .Concat(MapOrDefault(rdlChart.Legend, legend => new[] {Fields(legend.Style), Fields(legend.TextStyle), Fields(legend.TitleStyle)}.Concat())
                                    ?? Enumerable.Empty<ExpressionInfo>())
                            .Concat(Fields(rdlChart.PlotArea.Style))
                            .Concat(rdlChart.PlotArea.Axes.SelectMany(axis => new[]
                            {
                                Fields(axis.Format),
                                Fields(axis.LabelStyle),
                                Fields(axis.LineStyle),
                                Fields(axis.MajorGridStyle),
                                Fields(axis.MinorGridStyle),
                                Fields(axis.MajorTickSize),
                                Fields(axis.MinorTickSize),
                                Fields(axis.MajorTickStyle),
                                Fields(axis.MinorTickStyle),
                                Fields(axis.Title),
                                Fields(axis.TitleStyle),
                                Fields(axis.TextStyle),
                                Fields(axis.Style),
                                Fields(axis.Min),
                                Fields(axis.Max),
                                Fields(axis.MinorUnit),
                                Fields(axis.MajorUnit),
                                Fields(axis.Origin)
                            }.Concat()))
                            .Concat(rdlChart.PlotArea.Legends.SelectMany(legendOption => new[]
                            {
                                Fields(legendOption.Style),
                                Fields(legendOption.TextStyle),
                                Fields(legendOption.TitleStyle),
                                Fields(legendOption.Title)
                            }.Concat()))
                            .Concat(rdlChart.Plots.SelectMany(plot => plot.Config.Overlays.SelectMany(overlay => Fields(overlay.Style))))
                            .Concat(rdlChart.Plots.SelectMany(plot => plot.Config.Rules.SelectMany(rule => rule.RuleProperties.Select(property => property.Value))))
                            .Concat(rdlChart.Plots.SelectMany(plot => new[]
                            {
                                Fields(plot.Config.Style),
                                Fields(plot.Config.SymbolStyle),
                                Fields(plot.Config.BarLineStyle),
                                Fields(plot.Config.Text.ConnectingLine),
                                Fields(plot.Config.Text.Style)
                            }.Concat())),

                        rdlChart.Plots.SelectMany(plot => plot.Config.Pointers.Select(pointer => pointer.End)
                            .Concat(plot.Config.CustomLabels.Select(label => label.Text)).Uniq())
                            ,
                        rdlChart.Plots.SelectMany(plot => plot.Encodings.GetFieldItems())
                                .Where(item => !string.IsNullOrEmpty(item.Caption) && ExpressionInfo.Parse(item.Caption).IsExpression)
                                .Select(item => ExpressionInfo.Parse(item.Caption))
                    }.Concat();
                }

                // Collects data-bound expressions for each plot: encoding field values, the
                // actions on the color, shape and size encodings and on the plot config, and the
                // expressions referenced by the text and tooltip templates. Axis label fields are
                // added only when they are not empty strings.
                IEnumerable<ExpressionInfo> outerContent() =>
                    rdlChart.Plots.SelectMany(plot => plot.Encodings.GetFieldItems().Select(item => item.Value)
                            .Concat(Fields(plot.Encodings.Color.Action))
                            .Concat(Fields(plot.Encodings.Shape.Action))
                            .Concat(Fields(plot.Encodings.Size.Action))
                            .Concat(Fields(plot.Config.Action))
                            .Concat(ChartRenderer.TemplateExpressions(plot.Config.Text.Template, plot.Encodings))
                            .Concat(ChartRenderer.TemplateExpressions(plot.Config.Tooltip.Template, plot.Encodings))
                        )
                        .Concat(rdlChart.PlotArea.Axes.Where(axis => !axis.LabelField.IsEmptyString).Select(axis => axis.LabelField));

                // Arguments in order: name, inner content, filters, a group carrying the chart
                // name with its other two arguments null, null in the slot where FixedPage passes
                // its Sort, and outer content.
                return new GrapeCity.Enterprise.Data.DataEngine.Definitions.List
                (
                    rdlChart.Name,
                    new Content
                    (
                        innerContent().Uniq().ToArray()
                    ),
                    Filters(rdlChart.Filters),
                    new Group(rdlChart.Name, null, null),
                    null,
                    new Content
                    (
                        outerContent().Uniq().ToArray()
                    )
                );
            }
        }
        private static class FixedPage
        {
            /// <summary>
            /// useXmlDataSource is forwarded to the List and also decides which grouping is used
            /// when the page defines no group expressions.
            /// </summary>
            public static Region Build(Context ctx, GrapeCity.ActiveReports.PageReportModel.FixedPage rdlFixedPage, bool useXmlDataSource = true)
            {
                // Materialized with ToArray because the scope items are used three times: for
                // toggle and sort registration, for field collection and for building regions.
                // This avoids enumerating GetScopeItems more than once.
                var reportItemTypesScope = GetScopeItems(ctx, rdlFixedPage.ReportItems).ToArray();

                ctx.RegisterToggleAndSort(reportItemTypesScope);

                // Runs after RegisterToggleAndSort, so each page's visibility is resolved against
                // toggles already registered from the scope items.
                foreach (PageReportModel.Page page in rdlFixedPage.Pages)
                    ctx.ResolveToggle(page, page.Visibility);

                // Gathers the outer expressions from the grouping fields, the page fields and the
                // report item fields. Each expression appears only once.
                var expressionsOuter =
                        GroupFields(rdlFixedPage.Grouping)
                            .Concat(Fields(PageFields(rdlFixedPage.Pages)))
                            .Concat(Fields(reportItemTypesScope))
                            .Uniq().ToArray()
                    ;
                // Builds the nested regions for the scoped report items; they are placed in the
                // outer Content beside expressionsOuter.
                var regionsInner =
                    Regions(ctx, reportItemTypesScope);


                // A Grouping with zero group expressions counts as absent. For example, a Grouping
                // with Count 0 yields null here, and the fallback below is used.
                var grouping = (rdlFixedPage.Grouping != null && rdlFixedPage.Grouping.GroupExpressions.Count > 0)
                    ? rdlFixedPage.Grouping
                    : null;

                // A null page name becomes "$fixedPage". The inner Content holds only page style
                // fields and no regions. When there is no grouping, an XML data source gets an
                // empty Grouping. Otherwise the fallback groups on the constant "=1", which puts
                // every row into one group.
                return new GrapeCity.Enterprise.Data.DataEngine.Definitions.List
                (
                    rdlFixedPage.Name ?? "$fixedPage",
                    new Content
                    (
                        rdlFixedPage.Pages.SelectMany(page => Fields(page.Style)),
                        Empty<Region>()
                    ),
                    Filters(rdlFixedPage.Filters),
                    Group(grouping ??
                          (useXmlDataSource
                              ? new Grouping()
                              : new Grouping().With(e => e.GroupExpressions.Add((ExpressionInfo)"=1")))),
                    Sort(rdlFixedPage.Sorting),
                    new Content
                    (
                        expressionsOuter,
                        regionsInner
                    ),
                    useXmlDataSource
                );
            }
        }
    }
}

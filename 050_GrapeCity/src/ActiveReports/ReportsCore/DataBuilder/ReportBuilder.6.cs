/*
 * Turns a page-report chart into a data-engine Tablix region by collecting every expression the
 * chart uses, and defines the build context passed down the report item tree. Chart.Build gathers
 * chart-level expressions into one Content, turns each series into a row of per-point contents,
 * and turns the category and series member definitions into nested TablixMembers. Context objects
 * form a chain through _parent. A child made by MakeChildContext shares the report, store,
 * services and the DataSetRefs dictionary with its parent, but starts with its own text box list
 * and item-context map, and a filtered copy of the parent's user sorts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Subreports;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using IExpressionEvaluatorService = GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
using Region = GrapeCity.Enterprise.Data.DataEngine.Definitions.Region;
using Tablix = GrapeCity.Enterprise.Data.DataEngine.Definitions.Tablix;
using TablixMember = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixMember;
using TablixRow = GrapeCity.Enterprise.Data.DataEngine.Definitions.TablixRow;

namespace GrapeCity.ActiveReports.ReportsCore.DataBuilder
{
    using System.ComponentModel;

    public static partial class ReportBuilder
    {
        private static class Chart
        {
            /// <summary>
            /// Builds the region in three parts: chart-wide expression fields, one TablixRow per
            /// series, and two member hierarchies from ChartMemberDefinition, all wrapped in a
            /// Tablix named after the chart with its filters.
            /// </summary>
            public static Region Build(Context ctx, GrapeCity.ActiveReports.PageReportModel.Chart chart)
            {
                IEnumerable<TablixRow> rows;
                // Expressions from the title, legend, axes, reference line, custom properties and
                // extra value axes are joined into one sequence and passed through
                // EnumerableExtensions2.Uniq before being wrapped in the chart's Content.
                var fields = EnumerableExtensions2.Uniq(
                    Concat(
                        Fields(chart, ctx),
                        Fields(chart.NoRows),
                        Fields(chart.AccessibleDescription),
                        MapOrDefault(chart.Title, t => Concat(Fields(t.Style), Fields(t.Caption))),
                        MapOrDefault(chart.Legend, l => Fields(l.Style)),
                        Fields(chart.PlotArea.Style),
                        AxisFields(chart.ValueAxis.Axis),
                        AxisFields(chart.CategoryAxis.Axis),
                        MapOrDefault(chart.ReferenceLine, line =>
                            Concat(Fields(line.Style), Fields(line.Value))),
                        chart.Properties.Cast<Property>()
                            .SelectMany(p => Fields(p.Value), (p, f) => f),
                        chart.ChartValueAxes.SelectMany(def => AxisFields(def.Axis))));
                // Each series becomes one TablixRow holding one Content per data point, built from
                // that point's style, values, label, action, tooltip and marker expressions. An
                // empty collection instead yields a single row with one Content(null), so the
                // tablix always receives at least one row.
                Func<ChartSeriesCollection, IEnumerable<TablixRow>> renderRows = data =>
                {
                    return data.Any() ? data.Select(s => new TablixRow(s.DataPoints.Select(p => new Content(
                            EnumerableExtensions2.Uniq(Concat(
                                Fields(p.Style),
                                p.DataValues.SelectMany(v => Fields(v.Name).Concat(Fields(v.Value)), (v, f) => f),
                                MapOrDefault(p.DataLabel, l => Concat(Fields(l.Style), Fields(l.Value))),
                                Fields(p.Action),
                                Fields(p.ToolTip),
                                MapOrDefault(p.Marker, pm => Fields(pm.Style))))))))
                        : new[] { new TablixRow(new[] { new Content(null) }) };
                };
                // A one-figure chart has all points of all series merged into one series. For
                // example, series of 3 and 2 points produce a single row of 5 contents instead of
                // two rows.
                if (chart.IsOneFigureChart())
                {
                    var series = new ChartSeriesCollection();
                    var newSeries = new ChartSeries();
                    foreach (var dataPoint in chart.ChartData.SelectMany(dataPoints => dataPoints.DataPoints))
                    {
                        newSeries.DataPoints.Add(dataPoint);
                    }
                    // The merged series is added only when it has points, so a chart with no
                    // points reaches the placeholder-row branch of renderRows.
                    if (newSeries.DataPoints.Any())
                        series.Add(newSeries);
                    rows = renderRows(series);
                }
                else
                    rows = renderRows(chart.ChartData);

                // Category members and series members are passed to the Tablix constructor in that
                // order, after the name and filters.
                var definition = ChartMemberDefinition.MakeDefinition(chart);
                return new Tablix(chart.Name, Filters(chart.Filters),
                    Members(definition.CategoryMembers),
                    Members(definition.SeriesMembers),
                    new Content(fields), rows);
            }

            /// <summary>
            /// Recursively maps member definitions to TablixMembers, treating a null collection as
            /// empty. Each member carries its group, its sort, a Content of its label fields with
            /// no nested regions, and its mapped Children.
            /// </summary>
            private static IEnumerable<TablixMember> Members(IEnumerable<ChartMemberDefinition> members)
            {
                return (members ?? Enumerable.Empty<ChartMemberDefinition>())
                    .Select(m => new { m, g = Group(m.Grouping) })
                    .Select(a => new { a, sort = Sort(a.m.Sorting) })
                    .Select(a => new { a, content = new Content(EnumerableExtensions2.Uniq(Fields(a.a.m.Label)), Enumerable.Empty<Region>()) })
                    .Select(a => new TablixMember(a.a.a.g, a.a.sort, a.content,
                        Members(a.a.a.m.Children)));
            }

            /// <summary>
            /// Collects the data expressions of one axis. Title and grid lines go through
            /// MapOrDefault, but the reference line is passed straight to ReferenceLineFields,
            /// which reads its members directly and so needs a non-null value.
            /// </summary>
            private static IEnumerable<ExpressionInfo> AxisFields(GrapeCity.ActiveReports.PageReportModel.Axis axis)
            {
                return Concat(
                    Fields(axis.Style),
                    MapOrDefault(axis.Title, t => Fields(t.Style).Concat(Fields(t.Caption))),
                    MapOrDefault(axis.MajorGridLines, t => Fields(t.Style)),
                    MapOrDefault(axis.MinorGridLines, t => Fields(t.Style)),
                    Fields(axis.MinorInterval),
                    Fields(axis.MajorInterval),
                    Fields(axis.CrossAt),
                    Fields(axis.Min),
                    Fields(axis.Max),
                    Fields(axis.EndCap),
                    ReferenceLineFields(axis.ReferenceLine));
            }

            private static IEnumerable<ExpressionInfo> ReferenceLineFields(ReferenceLine referenceLine)
            {
                return Concat(
                    Fields(referenceLine.LegendLabel),
                    Fields(referenceLine.Style),
                    Fields(referenceLine.Value));
            }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public sealed partial class Context
        {
            /// <summary>
            /// Depth ceiling for SubreportsDeep. MakeChildContext copies the parent's depth
            /// unchanged, so an ordinary child item does not add a level.
            /// </summary>
            internal const int MaxSubreportsDeep = 10;
            internal int SubreportsDeep;

            internal readonly SubreportService SubreportService;
            internal readonly ReportStore ReportStore;
            internal readonly IStyleSheetService StyleSheetService;
            private readonly DataSetCollection _dataSets;
            /// <summary>
            /// _parent links a context to the one it was made from. _name is the name matched
            /// against user sort targets in HasSortTargetInParents.
            /// </summary>
            private Context _parent;
            /// <summary>
            /// Set by MakeChildContext from its optional second argument. The parent walks in this
            /// class follow only _parent, never this field.
            /// </summary>
            private Context _secondParent;
            private string _name;

            /// <summary>
            /// Keys are data set names compared case-insensitively. Child constructors reuse this
            /// same dictionary, so every context derived from one root adds to a single shared map.
            /// </summary>
            internal readonly IDictionary<string, IList<Region>> DataSetRefs;
            internal readonly List<TextBox> TextBoxes = new List<TextBox>();
            internal readonly List<UserSort> UserSorts = new List<UserSort>();
            /// <summary>
            /// Not copied by the child constructors, so each child context starts with an empty
            /// map, as it does for TextBoxes and UserSorts.
            /// </summary>
            internal Dictionary<ReportItem, Context> PartItemContexts = new Dictionary<ReportItem, Context>();

            internal readonly GrapeCity.ActiveReports.PageReportModel.Report Report;
            internal readonly ResourceLocator ResourceLocator;
            internal IExpressionEvaluatorService ExpressionEvaluator { get; private set; }
            internal string ReportInternalName { get; set; }

            /// <summary>
            /// Throws on a null report, resource locator or report store. The subreport service,
            /// style sheet service and evaluator may be null.
            /// </summary>
            public Context(GrapeCity.ActiveReports.PageReportModel.Report report, ResourceLocator resourceLocator,
                ReportStore reportStore,
                SubreportService subreportService, IStyleSheetService styleSheetService, IExpressionEvaluatorService evaluator)
            {
                Report = report ?? throw new ArgumentNullException(nameof(report));
                ResourceLocator = resourceLocator ?? throw new ArgumentNullException(nameof(resourceLocator));
                _dataSets = Report.DataSets;
                SubreportService = subreportService;
                StyleSheetService = styleSheetService;
                ReportStore = reportStore ?? throw new ArgumentNullException(nameof(reportStore));
                DataSetRefs = new Dictionary<string, IList<Region>>(StringComparer.InvariantCultureIgnoreCase);
                ExpressionEvaluator = evaluator;
            }
            public Context(GrapeCity.ActiveReports.PageReportModel.Report report, ResourceLocator resourceLocator,
                ReportStore reportStore,
                SubreportService subreportService = null, IStyleSheetService styleSheetService = null) :
                this(report, resourceLocator, reportStore, subreportService, styleSheetService, null)
            {
            }

            /// <summary>
            /// Copies everything from the parent, then replaces the inherited resource locator with
            /// the one given.
            /// </summary>
            private Context(Context parent, ResourceLocator resourceLocator) : this(parent)
            {
                ResourceLocator = resourceLocator;
            }

            /// <summary>
            /// Copies the shared report-wide state and the current data set, section and subreport
            /// depth. _parent, _name and _secondParent stay unset here and are filled in by
            /// MakeChildContext's object initializer.
            /// </summary>
            private Context(Context parent)
            {
                Report = parent.Report;
                ReportInternalName = parent.ReportInternalName;
                _dataSets = parent._dataSets;
                ReportStore = parent.ReportStore;
                SubreportService = parent.SubreportService;
                DataSetRefs = parent.DataSetRefs;
                CurrentDataSet = parent.CurrentDataSet;
                ResourceLocator = parent.ResourceLocator;
                SubreportsDeep = parent.SubreportsDeep;
                CurrentSection = parent.CurrentSection;
                StyleSheetService = parent.StyleSheetService;
                ExpressionEvaluator = parent.ExpressionEvaluator;
            }

            /// <summary>
            /// The walk starts at the given context itself and climbs through _parent, matching
            /// names case-insensitively. For example, a sort target "table1" matches a context
            /// named "Table1". A null or empty target never matches.
            /// </summary>
            private static bool HasSortTargetInParents(Context context, string sortTarget)
            {
                if (string.IsNullOrEmpty(sortTarget))
                    return false;
                for (var item = context; item != null; item = item._parent)
                {
                    if (string.Equals(sortTarget, item._name, StringComparison.InvariantCultureIgnoreCase))
                        return true;
                }
                return false;
            }

            internal int DataSetsCount => _dataSets.Count;

            private bool _isTablixDataScope;

            /// <summary>
            /// Same as MakeChildContext, but marks the result as a tablix data scope so
            /// ScopeContext can find it.
            /// </summary>
            internal Context MakeScopeChildContext(string name, Context secondCtx = null)
            {
                var result = MakeChildContext(name, secondCtx);
                result._isTablixDataScope = true;
                return result;
            }

            /// <summary>
            /// Walks the _parent chain via Flatten and returns the first context marked as a tablix
            /// scope, or null when none is marked.
            /// </summary>
            internal Context ScopeContext => this.Flatten(c => c._parent).FirstOrDefault(c => c._isTablixDataScope);

            internal string CurrentDataSet;

            public ReportSection CurrentSection { get; set; }

            /// <summary>
            /// _parent and _name are set before filtering, so the target check includes the new
            /// child's own name. For example, a parent holding sorts with targets "" and "Matrix1"
            /// gives both to a child named "Matrix1", but only the untargeted one to a child named
            /// "List2" whose ancestors have no such name.
            /// </summary>
            internal Context MakeChildContext(string name, Context secondCtx = null)
            {
                var result = new Context(this) { _parent = this, _name = name, _secondParent = secondCtx };
                result.UserSorts.AddRange(UserSorts.Where(t => string.IsNullOrEmpty(t.SortTarget) || HasSortTargetInParents(result, t.SortTarget)));
                return result;
            }

            /// <summary>
            /// Tablix items get a scope context and other items a plain child. In both cases
            /// ResolveToggle is then called on the new context with the item.
            /// </summary>
            internal Context MakeChildContext(ReportItem item)
            {
                var result = item is GrapeCity.ActiveReports.PageReportModel.Tablix ? MakeScopeChildContext(item.Name) : MakeChildContext(item.Name);
                result.ResolveToggle(item);
                return result;
            }
        }
    }
}

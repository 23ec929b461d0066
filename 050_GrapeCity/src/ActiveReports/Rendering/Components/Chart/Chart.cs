/*
 * Represents a chart data region at render time. Construction pairs the chart definition's
 * category and series member definitions with the tablix data's column and row members, builds
 * member trees from them, flattens each tree to its leaf members and then creates the data point
 * collection; the counts and the plain member arrays read those results. Axes, title, legend,
 * palette, plot area, reference line, 3D settings and series are wrapped from the definition on
 * first access and cached. NoRows checks the data body for any row with cells, and OnClick
 * resolves an image-map id to a data point's action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Extensibility.Rendering.Extensibility;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ColorRgb = GrapeCity.ActiveReports.PageReportModel.ColorRgb;
using DataPointValueSet = GrapeCity.ActiveReports.PageReportModel.DataPointValueSet;
using ITitle = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ITitle;
using IColumn = GrapeCity.ActiveReports.Extensibility.Rendering.Components.IColumn;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;
using Utility = GrapeCity.ActiveReports.Core.Rendering.Extensions.Utility.Utility;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
    internal sealed class Chart : DataRegion, IChart
    {
        private IPalette _palette;
        private ITitle _title;
        private ILegend _legend;
        private IPlotArea _plotArea;
        private IAxis _categoryAxis;
        private IThreeDProperties _threeDProperties;
        private IReferenceLine _referenceLine;
        private ChartDataPointCollection _dataPointCollection;
        private bool? _noRows;
        private IAxis[] _chartValueAxes;
        private IChartSeries[] _chartSeries;

        public Chart(IReportItemProgram<ReportItem> program, TablixData data)
            : base(program, data)
        {
            Init(data);
        }

        /// <summary>
        /// Without an action definition a shared null action is returned instead of null; otherwise
        /// the action is created against this region's data scope.
        /// </summary>
        public override IAction Action
        {
            get
            {
                if (Program.Action == null)
                    return NullAction.Instance;

                return Program.Action.Create(DataScope, null);
            }
        }

        /// <summary>
        /// Prefers the list of value axes, falls back to the single ValueAxis, and otherwise caches
        /// an empty array, so callers get an array rather than null; e.g. a definition with two
        /// entries in ChartValueAxes yields two axes and ignores ValueAxis.
        /// </summary>
        public IAxis[] ChartValueAxes
        {
            get
            {
                if (_chartValueAxes == null)
                {
                    if (Definition.ChartValueAxes != null && Definition.ChartValueAxes.Count > 0)
                        _chartValueAxes = Definition.ChartValueAxes.Select(x => new AxisImpl(x.Axis, ExpressionEvaluator, RenderingContext)).ToArray();
                    else
                        if (Definition.ValueAxis != null && Definition.ValueAxis.Axis != null)
                        _chartValueAxes = new IAxis[] { new AxisImpl(Definition.ValueAxis.Axis, ExpressionEvaluator, RenderingContext) };
                    else
                        _chartValueAxes = new IAxis[0];
                }

                return _chartValueAxes;
            }
        }

        /// <summary>
        /// One adapter per entry in the definition's ChartData, in definition order, built on first
        /// access.
        /// </summary>
        public IChartSeries[] ChartSeries => _chartSeries ?? (_chartSeries = Definition.ChartData.Select(x => (IChartSeries)new ChartSeriesAdapter(this, x)).ToArray());

        public override object GetService(Type serviceType)
        {
            if (serviceType == typeof(PageReportModel.Chart))
                return Definition;
            return base.GetService(serviceType);
        }

        public PageReportModel.Chart Definition => ReportItemDefinition as PageReportModel.Chart;

        internal TablixData Data => (TablixData) DataScope;

        /// <summary>
        /// Missing data counts as empty and is checked before the cache, so that answer is never
        /// stored; otherwise the result of the body scan is cached.
        /// </summary>
        public override bool NoRows
        {
            get
            {
                if (Data == null || Data.Data == null)
                    return true;

                if (_noRows != null)
                    return _noRows.Value;

                // A body with no rows, or whose rows all have zero cells, counts as having no
                // rows.
                _noRows = !Data.Data.Body.Any(r => r.Cells.Length > 0);

                return _noRows.Value;
            }
        }

        public ChartType Type => Definition.Type;

        public ChartSubtype Subtype => Definition.Subtype;

        IPalette IChart.Palette
            => _palette ?? (_palette = new Palette(RenderingContext.CreateColorPalette(Definition.ChartPalette, Definition.ChartCustomPaletteColors, ExpressionEvaluator)));

        ITitle IChart.Title => _title ?? (_title = new TitleImpl(this, Definition.Title, ExpressionEvaluator, RenderingContext));

        IPlotArea IChart.PlotArea => _plotArea ?? (_plotArea = new PlotAreaImpl(Definition.PlotArea, ExpressionEvaluator, RenderingContext));

        ILegend IChart.Legend =>
            Definition.Legend == null ? null : _legend ?? (_legend = new LegendImpl(Definition.Legend, ExpressionEvaluator, RenderingContext));

        IAxis IChart.CategoryAxis
            => Definition.CategoryAxis == null || Definition.CategoryAxis.Axis == null
                ? null
                : _categoryAxis ?? (_categoryAxis = new AxisImpl(Definition.CategoryAxis.Axis, ExpressionEvaluator, RenderingContext));

        IReferenceLine IChart.ReferenceLine => Definition.ReferenceLine == null
                                                   ? null
                                                   : _referenceLine ?? (_referenceLine = new ReferenceLineImpl(Definition.ReferenceLine, ExpressionEvaluator, RenderingContext));

        IThreeDProperties IChart.ThreeDProperties => Definition.ThreeDProperties == null
                                                         ? null
                                                         : _threeDProperties ?? (_threeDProperties = new ThreeDPropertiesImpl(Definition.ThreeDProperties));

        int? IChart.PointWidth => Definition.PointWidth;

        int IChart.DefinitionSeriesCount => Definition.ChartData.Count;

        int IChart.CategoryGroupingsCount => Definition.CategoryGroupings.Count;

        public IItemCollection<IChartMember> CategoryMemberCollection { get; private set; }

        /// <summary>
        /// Category and series counts are the leaf member counts, not the definition counts;
        /// SeriesCount and CategoriesCount are aliases of these.
        /// </summary>
        public int DataPointCategoryCount => PlainCategoryMembers.Length;

        IChartDataPointCollection IChart.DataPointCollection => _dataPointCollection;

        public int DataPointSeriesCount => PlainSeriesMembers.Length;

        public IItemCollection<IChartMember> SeriesMemberCollection { get; private set; }

        public int SeriesCount => DataPointSeriesCount;

        public int CategoriesCount => DataPointCategoryCount;

        /// <summary>
        /// Leaf members in traversal order, filled once by Init; PlainChartBuilder indexes
        /// categories and series by position in these arrays.
        /// </summary>
        public IChartMember[] PlainCategoryMembers { get; private set; }

        public IChartMember[] PlainSeriesMembers { get; private set; }

        public string AccessibleDescription => ExpressionEvaluator.Evaluate(Definition.AccessibleDescription)?.ToString();

        /// <summary>
        /// When the program services report more than one theme, clicks are ignored before the
        /// image-map id is even checked.
        /// </summary>
        public override ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button)
        {
            if (Program?.Services is IProgramServices services && services.ThemeCount > 1)
                return ChangeResult.None;

            if (imageMapId == null)
                throw new ArgumentNullException("imageMapId");

            // The image-map id is expected to be a decimal data point index; e.g. "12" looks up
            // point 12, while "abc" fails to parse, becomes -1 and yields no change.
            int dataPointIndex;
            try
            {
                dataPointIndex = Convert.ToInt32(imageMapId, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                dataPointIndex = -1;
            }

            IChartDataPoint target;
            if (dataPointIndex < 0 || (target = _dataPointCollection.FindDataPoint(dataPointIndex)) == null)
                return ChangeResult.None;

            // A found point without an action also yields no change; only a point with an action
            // produces an Action result.
            if (target.Action == null)
                return ChangeResult.None;

            return new ChangeResult(target.Action, ChangeType.Action);
        }

        private void Init(TablixData data)
        {
            // The derived member definitions supply categories as columns and series as rows,
            // matching the tablix column and row members they are paired with below.
            var d = ChartMemberDefinition.MakeDefinition(Definition);

            var columns = d.CategoryMembers;
            var rows = d.SeriesMembers;

            CategoryMemberCollection = CreateMembers(columns, data.ColumnMembers).ToItemCollection();
            SeriesMemberCollection = CreateMembers(rows, data.RowMembers).ToItemCollection();

            // The leaf arrays can only be collected once the member collections exist, and the
            // data point collection is created last, after both arrays are set.
            PlainCategoryMembers = CollectLeafs(CategoryMemberCollection);
            PlainSeriesMembers = CollectLeafs(SeriesMemberCollection);

            _dataPointCollection = new ChartDataPointCollection(this);
        }

        /// <summary>
        /// A leaf is a member with no children; the search descends through Children.
        /// </summary>
        private static IChartMember[] CollectLeafs(IEnumerable<IChartMember> members)
            => members.CollectLeafNodes(t => t.Children.Count == 0, t => t.Children, false).ToArray();

        /// <summary>
        /// Pairs member definitions with data members via ZipEx; each pair can expand into several
        /// members, which are flattened into one sequence. parent is null at the top level and set
        /// for nested members.
        /// </summary>
        private IEnumerable<IChartMember> CreateMembers(
            IEnumerable<ChartMemberDefinition> members,
            IEnumerable<TablixDataMember> data,
            IChartMember parent = null)
        {
            return members
                .ZipEx(data, (d, m) =>
                    CreateMember(d, m, parent).ToArray())
                .SelectMany(a => a);
        }

        /// <summary>
        /// A collection data member yields one chart member per instance, all sharing the same
        /// definition, e.g. a group with three instances gives three members; otherwise one member
        /// is made. Each member gets a callback that builds its children from the definition's
        /// children and that instance's nested data members, with itself as parent.
        /// </summary>
        private IEnumerable<IChartMember> CreateMember(ChartMemberDefinition def, TablixDataMember data, IChartMember parent)
        {
            if (data.IsCollection)
                return data.Members.Select(m =>
                    (IChartMember)new ChartMember(this, def, m, parent, member => CreateMembers(def.Children, m.Members, member)));

            return new IChartMember[]
            {
                new ChartMember(this, def, data, parent, member => CreateMembers(def.Children, data.Members, member))
            };
        }
    }
}

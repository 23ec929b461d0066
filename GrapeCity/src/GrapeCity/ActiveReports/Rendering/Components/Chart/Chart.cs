/*
 * Turns a chart report item definition and its processed tablix data into the IChart model used
 * for rendering. The constructor runs Init, which builds category members from the data's column
 * members and series members from its row members. Init also flattens both member trees into leaf
 * arrays and creates the data point collection over the chart. Title, palette, plot area, legend,
 * axes, 3D properties, reference line and series wrappers are each built on first access and
 * cached in a private field. OnClick maps an image map id to a cached data point and returns that
 * point's action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ChartType = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType;
using ChartSubtype = GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartSubtype;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart
{
	internal sealed class Chart : DataRegionBase2, IChart
	{
		public Chart(IReportItemProgram<ReportItem> program, TablixScope data) : base(program, data)
		{
			// Init runs in the constructor, so the member collections, leaf arrays and
			// _dataPointCollection exist before any property or OnClick reads them.
			Init(data);
		}

		/// <summary>
		/// Returns Action object of the chart, if it is specified.
		/// If no action is specified <see cref="EmptyAction">EmptyAction</see> instance is returned.
		/// </summary>
		/// <returns>Action</returns>
		public override IAction Action
		{
			get
			{
				if (Program.Action == null)
					return EmptyAction.Instance;
				return Program.Action.Create(DataScope, null);
			}
		}

		public override object GetService(Type serviceType)
		{
			// Only a request for the page report Chart type returns Definition itself; every other
			// service type is passed to the base class.
			return serviceType == typeof(GrapeCity.ActiveReports.PageReportModel.Chart) ? Definition : base.GetService(serviceType);
		}

		public GrapeCity.ActiveReports.PageReportModel.Chart Definition => ReportItemDefinition as GrapeCity.ActiveReports.PageReportModel.Chart;

		private IPalette _palette;

		/// <summary>
		/// The palette is built once, from the palette kind and custom colors through the chart's
		/// expression evaluator, and later reads reuse it.
		/// </summary>
		IPalette IChart.Palette => _palette ?? (_palette = new Palette(RenderingContext.CreateColorPalette(Definition.ChartPalette,
			Definition.ChartCustomPaletteColors, ExpressionEvaluator)));

		/// <summary>
		/// Returns TablixScope object that represents report data actually used by the chart.
		/// All internal Data engine operations like grouping and sorting are already applied for this data.
		/// </summary>
		internal TablixScope Data => (TablixScope)DataScope;

		private ITitle _title;

		ITitle IChart.Title => _title ??
			(_title = new TitleImpl(this, Definition.Title, ExpressionEvaluator, RenderingContext));

		private IPlotArea _plotArea;

		IPlotArea IChart.PlotArea => _plotArea ??
			(_plotArea = new PlotAreaImpl(Definition.PlotArea, ExpressionEvaluator, RenderingContext));

		private ILegend _legend;

		/// <summary>
		/// A null Legend in the definition gives null without touching the cache; otherwise the
		/// wrapper is built once and reused.
		/// </summary>
		ILegend IChart.Legend => Definition.Legend == null ? null :
			_legend ?? (_legend = new LegendImpl(Definition.Legend, ExpressionEvaluator, RenderingContext));

		private IAxis _categoryAxis;

		IAxis IChart.CategoryAxis => Definition.CategoryAxis == null || Definition.CategoryAxis.Axis == null ? null :
			_categoryAxis ?? (_categoryAxis = new AxisImpl(Definition.CategoryAxis.Axis, ExpressionEvaluator, RenderingContext));

		private IAxis[] _chartValueAxes;
		/// <summary>
		/// A non-empty ChartValueAxes list wins over the single ValueAxis. For example, two list
		/// entries give two AxisImpl objects, while an empty list with a ValueAxis that has an Axis
		/// gives a one-element array. If neither is usable, the result is an empty array rather
		/// than null.
		/// </summary>
		public IAxis[] ChartValueAxes =>
			_chartValueAxes ?? (_chartValueAxes = (
				Definition.ChartValueAxes != null && Definition.ChartValueAxes.Count > 0 ? Definition.ChartValueAxes.Select(
					a => new AxisImpl(a.Axis, ExpressionEvaluator, RenderingContext)).ToArray<IAxis>() : (Definition.ValueAxis != null && Definition.ValueAxis.Axis != null ? new IAxis[] { new AxisImpl(Definition.ValueAxis.Axis, ExpressionEvaluator, RenderingContext) } : new IAxis[0])));

		private IThreeDProperties _threeDProperties;

		IThreeDProperties IChart.ThreeDProperties => Definition.ThreeDProperties == null ? null :
			_threeDProperties ?? (_threeDProperties = new ThreeDPropertiesImpl(Definition.ThreeDProperties));

		private IReferenceLine _referenceLine;

		IReferenceLine IChart.ReferenceLine => Definition.ReferenceLine == null ? null :
			_referenceLine ?? (_referenceLine = new ReferenceLineImpl(Definition.ReferenceLine, ExpressionEvaluator, RenderingContext));

		int? IChart.PointWidth => Definition.PointWidth;

		int IChart.DefinitionSeriesCount => Definition.ChartData.Count;

		int IChart.CategoryGroupingsCount => Definition.CategoryGroupings.Count;

		private bool? _noRows;

		public override bool NoRows
		{
			get
			{
				if (Data == null || Data.Data == null)
					return true;
				// The null checks run on every read; the cached row scan runs only once. The
				// result is true when no body row has a cell, so a body of three rows with zero
				// cells each counts as no rows.
				return _noRows ?? (_noRows = !Data.Data.Body.Any(a => a.Cells.Length > 0)).Value;
			}
		}

		public ChartType Type => (ChartType)Definition.Type;

		public ChartSubtype Subtype => (ChartSubtype)Definition.Subtype;

		public IItemCollection<IChartMember> CategoryMemberCollection { get; private set; }

		/// <summary>
		/// This counts leaf category members, not the top-level members in
		/// CategoryMemberCollection.
		/// </summary>
		public int DataPointCategoryCount => PlainCategoryMembers.Length;

		private ChartDataPointCollection _dataPointCollection;
		IChartDataPointCollection IChart.DataPointCollection => _dataPointCollection;

		public int DataPointSeriesCount => PlainSeriesMembers.Length;

		public IItemCollection<IChartMember> SeriesMemberCollection { get; private set; }

		private IChartSeries[] _chartSeries;
		/// <summary>
		/// There is one adapter per ChartData entry in definition order, so this length can differ
		/// from SeriesCount, which counts leaf series members.
		/// </summary>
		public IChartSeries[] ChartSeries => _chartSeries ?? (_chartSeries = Definition.ChartData.Select(a => (IChartSeries)new ChartSeriesAdapter(this, a)).ToArray());

		public int SeriesCount => DataPointSeriesCount;

		public int CategoriesCount => DataPointCategoryCount;

		public IChartMember[] PlainCategoryMembers { get; private set; }

		public IChartMember[] PlainSeriesMembers { get; private set; }

		public string AccessibleDescription => ExpressionEvaluator.Evaluate(Definition.AccessibleDescription)?.ToString();

		public override ChangeResult OnClick(IReportItem reportItem, int x, int y, string imageMapId, MouseButton button)
		{
			var services = Program?.Services;
			// This return comes before the imageMapId check, so a null id raises no exception when
			// there is more than one theme.
			if (services != null && services.ThemeCount > 1)
			{
				// clicking on data points of multi-theme run-time chart doesn't cause monochrome to get applied
				return ChangeResult.None;
			}

			if (imageMapId == null)
				throw new ArgumentNullException(nameof(imageMapId));

			int index;
			try
			{
				// The image map id is read as an invariant-culture integer index; non-numeric text
				// becomes -1, so the click is ignored.
				index = Convert.ToInt32(imageMapId, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				index = -1;
			}

			// A negative index, or an index that has no cached data point, produces no change.
			if (index < 0 || !(_dataPointCollection.GetCachedDataPoint(index) is IChartDataPoint dataPoint))
				return ChangeResult.None;

			if (dataPoint.Action == null)
				return ChangeResult.None;

			return new ChangeResult(dataPoint.Action, ChangeType.Action);
		}

		private void Init(TablixScope data)
		{
			var definition = ChartNode.MakeDefinition(Definition);
			var categoryMembers = definition.CategoryMembers;
			var seriesMembers = definition.SeriesMembers;

			// Categories pair with the tablix column members and series with the row members, so
			// the chart's axes follow the data's column and row layout.
			CategoryMemberCollection = CreateMembers(categoryMembers, data.ColumnMembers).ToItemCollection();
			SeriesMemberCollection = CreateMembers(seriesMembers, data.RowMembers).ToItemCollection();

			PlainCategoryMembers = CollectLeafs(CategoryMemberCollection);
			PlainSeriesMembers = CollectLeafs(SeriesMemberCollection);

			_dataPointCollection = new ChartDataPointCollection(this);
		}

		private static IChartMember[] CollectLeafs(IEnumerable<IChartMember> members)
		{
			// A member with no children counts as a leaf, and the leaves from every level are
			// gathered into one flat array.
			return members.CollectLeafNodes(a => a.Children.Count == 0, b => b.Children, false).ToArray();
		}

		private IEnumerable<IChartMember> CreateMembers(IEnumerable<ChartNode> defs, IEnumerable<TablixMemberScope> members, IChartMember parent = null)
		{
			// ZipEx pairs definition nodes with member scopes by position; each pair expands to an
			// array of members, and the arrays are then joined.
			return defs.ZipEx(members, (def, m) => CreateMember(def, m, parent).ToArray())
				.SelectMany(a => a);
		}

		private IEnumerable<IChartMember> CreateMember(ChartNode def, TablixMemberScope m, IChartMember parent)
		{
			// A collection scope yields one ChartMember per instance, all sharing the same
			// definition node; a group with three instances gives three sibling members. Each
			// member gets a factory that builds its children from def.Children zipped with that
			// instance's own members, passing the new member in as their parent.
			return m.IsCollection ?
				m.Members.Select(mm => new ChartMember(this, def, mm, parent, a => CreateMembers(def.Children, mm.Members, a))) :
				new[]
				{
					new ChartMember(this, def, m, parent, a => CreateMembers(def.Children, m.Members, a)),
				};
		}
	}
}

/*
 * Designs a chart report item on the design surface. It exposes chart properties through shadow
 * property descriptors and lazily wraps the chart's data, series groupings and category groupings
 * in design-time collections, which it edits inside designer transactions. Context-menu and type
 * commands arrive through the nested action list, which reads the selected chart part or series
 * from the chart UI object and calls the designer's add, insert, delete and type-change methods.
 * Smart panel verbs and commands store a target page in SmartPanelTarget and then show the action
 * UI, and CreateWizard builds the panel for that page. Component-change notifications keep the
 * cached design-time chart, the series types and the part glyphs in step with the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Commands;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.Enterprise.Data.Expressions;
using DrawingColor = System.Drawing.Color;
using DrawingPoint = System.Drawing.Point;
using DrawingSize = System.Drawing.Size;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using ArdlChart = GrapeCity.ActiveReports.PageReportModel.Chart;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.DataBinding;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Defines a designer for charts
	/// </summary>
	[ToolboxItem(false)]
	public sealed partial class ChartDesigner : ReportItemDesigner, IWizardProvider
	{
		#region Variables

		/// <summary>
		/// Created in Initialize. ControlGlyph checks it for null, but OnComponentChanged,
		/// OpenSmartPanel, IsPartSelected and the action list commands dereference it directly, so
		/// they expect Initialize to have run first.
		/// </summary>
		private ChartItemUI chartUI;

		/// <summary>
		/// Verbs returns a copy of one of these two collections, chosen by IsPartSelected;
		/// CreateVerbs fills both once during Initialize.
		/// </summary>
		private readonly DesignerVerbCollection _chartPartVerbs; //Stores verbs when some part is selected
		private readonly DesignerVerbCollection _chartVerbs; //Stores verbs when no part is selected

		/// <summary>
		/// Built on first read from the report item, the component's site and the site's expression
		/// evaluator service. Initialize clears the cache, and OnComponentChanged clears it when
		/// its chart definition is no longer the current report item, so the next read rebuilds it
		/// against the current chart.
		/// </summary>
		internal DesignTimeChart DesignTimeChart
		{
			get
			{
				if (_designTimeChart == null)
				{
					var expressionEvaluator = Component.Site.GetService<IExpressionEvaluatorService>();
					_designTimeChart = new DesignTimeChart(ReportItem, Component.Site, expressionEvaluator);
				}
				return _designTimeChart;
			}
		}

		/// <summary>
		/// Numbers the default labels of added static series. The constructor starts it at 1 and it
		/// only grows, so numbers are never reused: the first two added values are labeled Value1
		/// and Value2, and after deleting both the next one is Value3.
		/// </summary>
		private int nextDataLabel;

		#endregion

		#region Designer general

		/// <summary>
		/// Internal selector for property editors used by the designer
		/// </summary>
		internal SmartPanelPage SmartPanelTarget
		{
			// Set by the verbs, the action list commands and OpenSmartPanel just before the action
			// UI is shown; CreateWizard reads the stored page to decide which panel to build.
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		/// <summary>
		/// Several pages share one builder. PlotArea and Title open the appearance panel, the three
		/// X-axis pages open the X-axis panel, and the Y-axis pages and ReferenceLine open the
		/// Y-axis panel. HomePage and any page not listed here fall through to the main panel.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			switch (_smartPanelTarget)
			{
				case SmartPanelPage.Legend:
					return SmartPanel.ChartSmartPanelBuilder.BuildLegendChildSmartPanel(this);
				case SmartPanelPage.Data:
					return SmartPanel.ChartSmartPanelBuilder.BuildDataChildSmartPanel(this);
				case SmartPanelPage.PlotArea:
				case SmartPanelPage.Title:
				case SmartPanelPage.Appearance:
					return SmartPanel.ChartSmartPanelBuilder.BuildAppearanceChildSmartPanel(this);
				case SmartPanelPage.SeriesGrouping:
					return SmartPanel.ChartSmartPanelBuilder.BuildSeriesGroupingSmartPanel(this);
				case SmartPanelPage.CategoryGrouping:
					return SmartPanel.ChartSmartPanelBuilder.BuildCategoryGroupingSmartPanel(this);
				case SmartPanelPage.DataValues:
					return SmartPanel.ChartSmartPanelBuilder.BuildDataValuesSmartPanel(this);
				case SmartPanelPage.Filters:
					return SmartPanel.ChartSmartPanelBuilder.BuildFiltersSmartPanel(this);
				case SmartPanelPage.CustomPaletteColors:
					return SmartPanel.ChartSmartPanelBuilder.BuildCustomPaletteColorsPanel(this);
				case SmartPanelPage.AxisXLine:
				case SmartPanelPage.AxisXLabel:
				case SmartPanelPage.AxisXTitle:
					return SmartPanel.ChartSmartPanelBuilder.BuildXAxisChildSmartPanel(this);
				case SmartPanelPage.AxisYLine:
				case SmartPanelPage.AxisYLabel:
				case SmartPanelPage.AxisYTitle:
				case SmartPanelPage.ReferenceLine:
					return SmartPanel.ChartSmartPanelBuilder.BuildYAxisChildSmartPanel(this);
				default:
					return SmartPanel.ChartSmartPanelBuilder.BuildMainSmartPanel(this);
			}
		}

		public override void CopyReportItemProperties(PageReportModel.ReportItem fromItem)
		{
			var chart = fromItem as ArdlChart;
			if (ReportItem != null)
			{
			}
		}

		/// <summary>
		/// Hides the base property with a typed view. It is null when the base report item is not a
		/// chart, and the action list constructor throws in that case.
		/// </summary>
		internal new ArdlChart ReportItem => base.ReportItem as ArdlChart;

		public override Glyph ControlGlyph
		{
			// Returns null until Initialize has created the chart UI object; afterwards the glyph
			// comes from that object.
			get
			{
				if (chartUI == null)
				{
					return null;
				}
				return chartUI.ControlGlyph;
			}
		}

		/// <summary>
		/// Style properties offered for charts, returned unchanged by StyleProperties. All designer
		/// instances share this one static array.
		/// </summary>
		private static readonly Styles[] StylesArray =
		{
			Styles.BackgroundImage,
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
			Styles.BackgroundColor, Styles.BackgroundGradientType, Styles.BackgroundGradientEndColor,
			Styles.Color, Styles.Font,
			Styles.Format,
			Styles.Padding, Styles.TextAlign, Styles.TextDecoration, Styles.VerticalAlign, Styles.Direction, Styles.WritingMode,
			Styles.Language, Styles.UnicodeBiDi, Styles.Calendar, Styles.NumeralLanguage, Styles.NumeralVariant
		};

		/// <summary>
		/// Two-way table between chart type/subtype pairs and command IDs, searched linearly by
		/// GetChartTypeFromCommand and GetCommandForChartType. Each ID and each pair appears once,
		/// and the IDs are the same set listed on OnChartType's command attributes, so a pair that
		/// is missing here has no type command. For example, ID 325 resolves to Line with the
		/// Smooth subtype.
		/// </summary>
		private static readonly ChartTypeCommand[] typeCommandMap =
		{
			new ChartTypeCommand(ChartType.Area, ChartSubtype.Plain, 332),
			new ChartTypeCommand(ChartType.Area, ChartSubtype.Stacked, 333),
			new ChartTypeCommand(ChartType.Area, ChartSubtype.PercentStacked, 334),
			new ChartTypeCommand(ChartType.Bar, ChartSubtype.Plain, 321),
			new ChartTypeCommand(ChartType.Bar, ChartSubtype.Stacked, 322),
			new ChartTypeCommand(ChartType.Bar, ChartSubtype.PercentStacked, 323),
			new ChartTypeCommand(ChartType.Radar, ChartSubtype.Plain, 365),
			new ChartTypeCommand(ChartType.Bubble, ChartSubtype.Plain, 331),
			new ChartTypeCommand(ChartType.Column, ChartSubtype.Plain, 318),
			new ChartTypeCommand(ChartType.Column, ChartSubtype.Stacked, 319),
			new ChartTypeCommand(ChartType.Column, ChartSubtype.PercentStacked, 320),
			new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Plain, 335),
			new ChartTypeCommand(ChartType.Doughnut, ChartSubtype.Exploded, 336),
			new ChartTypeCommand(ChartType.Polar, ChartSubtype.Plain, 340),
			new ChartTypeCommand(ChartType.Waterfall, ChartSubtype.Plain, 347),
			new ChartTypeCommand(ChartType.Pareto, ChartSubtype.Plain, 343),
			new ChartTypeCommand(ChartType.Line, ChartSubtype.Plain, 324),
			new ChartTypeCommand(ChartType.Line, ChartSubtype.Smooth, 325),
			new ChartTypeCommand(ChartType.Pie, ChartSubtype.Plain, 326),
			new ChartTypeCommand(ChartType.Pie, ChartSubtype.Exploded, 327),
			new ChartTypeCommand(ChartType.Funnel, ChartSubtype.Plain, 346),
			new ChartTypeCommand(ChartType.Pyramid, ChartSubtype.Plain, 341),
			new ChartTypeCommand(ChartType.RangeColumn, ChartSubtype.Plain, 345),
			new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Plain, 328),
			new ChartTypeCommand(ChartType.Scatter, ChartSubtype.Line, 329),
			new ChartTypeCommand(ChartType.Scatter, ChartSubtype.SmoothLine, 330),
			new ChartTypeCommand(ChartType.Stock, ChartSubtype.HighLowClose, 337),
			new ChartTypeCommand(ChartType.Stock, ChartSubtype.OpenHighLowClose, 338),
			new ChartTypeCommand(ChartType.Stock, ChartSubtype.Candlestick, 339),
			new ChartTypeCommand(ChartType.Gantt, ChartSubtype.Plain, 342)
		};

		/// <summary>
		/// Runs once for the type, before the first designer is created. When the global culture
		/// service exists, it registers the service's default chart width and height as the
		/// preferred size for new chart components; otherwise no size is registered.
		/// </summary>
		static ChartDesigner()
		{
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
			{
				cultureService.AddPreferableComponentSize(typeof(ChartDesigner), new DesignSize(cultureService.ChartDefaultWidth, cultureService.ChartDefaultHeight));
			}
		}

		/// <summary>
		/// Initialize all available shadow properties into this.Component.ShadowProperties.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			// Dashboard reports are registered without the two page-break properties.
			bool hideDashboardProperties = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.IsDashboardReport(component);
			// A new, unsited chart is the source for the property expressions below. Its Filters
			// collection is copied into a new list that becomes the designer's Filters, so that
			// list does not share storage with the template chart.
			var ardlChart = new ArdlChart();
			Filters = ardlChart.Filters.ToList();

			// Title, both axes, the plot area and the legend are registered with
			// BrowsableAttribute.No, which keeps them out of the property grid while still making
			// them available as shadow properties.
			AddProperty(ardlChart, c => c.Title,
				Categories.Appearance,
				BrowsableAttribute.No,
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyChartTitleDescription),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyChartTitle));

			AddProperty(ardlChart, c => c.CategoryAxis,
				Categories.Appearance,
				BrowsableAttribute.No,
				new DescriptionAttribute(CommonResources.PropertyXAxisDescription),
				new DisplayNameAttribute(CommonResources.PropertyXAxis));

			AddProperty(ardlChart, c => c.ValueAxis,
				Categories.Appearance,
				BrowsableAttribute.No,
				new DescriptionAttribute(CommonResources.PropertyYAxisDescription),
				new DisplayNameAttribute(CommonResources.PropertyYAxis));

			AddProperty(ardlChart, c => c.PlotArea,
				Categories.Appearance,
				BrowsableAttribute.No,
				new DescriptionAttribute(CommonResources.PropertyPlotAreaDescription),
				new DisplayNameAttribute(CommonResources.PropertyPlotArea));

			AddProperty(ardlChart, c => c.Legend,
				Categories.Data,
				BrowsableAttribute.No,
				new DescriptionAttribute(CommonResources.PropertyLegendDescription),
				new DisplayNameAttribute(CommonResources.PropertyLegend));

			// Type and Subtype use ResourceEnumConverter, so their enum values go through that
			// converter when shown in the property grid.
			AddProperty(ardlChart, c => c.Type,
				true,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyChartTypeDescription),
				new DisplayNameAttribute(CommonResources.PropertyChartType),
				new TypeConverterAttribute(typeof(ResourceEnumConverter)));

			AddProperty(ardlChart, c => c.Subtype,
				true,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyChartSubtypeDescription),
				new DisplayNameAttribute(CommonResources.PropertyChartSubtype),
				new TypeConverterAttribute(typeof(ResourceEnumConverter)));

			AddProperty(ardlChart, c => c.ChartCustomPaletteColors,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyChartCustomPaletteColorsDescription),
				new DisplayNameAttribute(CommonResources.PropertyChartCustomPaletteColors));

			AddProperty(ardlChart, c => c.PointWidth,
				Categories.Appearance,
				new DescriptionAttribute(CommonResources.PropertyPointWidthDescription),
				new DisplayNameAttribute(CommonResources.PropertyPointWidth));

			AddProperty(ardlChart, c => c.DataSetName,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyDataSetNameDescription),
				new DisplayNameAttribute(CommonResources.PropertyDataSetName));

			AddProperty(ardlChart, c => c.NoRows,
				Categories.Data,
				new DescriptionAttribute(CommonResources.PropertyNoRowsDescription),
				new DisplayNameAttribute(CommonResources.PropertyNoRows));

			// Filters is registered on the designer itself rather than on the template chart,
			// pairing the designer's Filters list with the filters editor attribute.
			AddProperty(this, c => c.Filters,
				Categories.Data,
				new EditorAttribute(typeof(FiltersUiTypeEditor<PageReportModel.ReportItem>), typeof(UITypeEditor)),
				new DescriptionAttribute(CommonResources.PropertyFiltersDescription),
				new DisplayNameAttribute(CommonResources.PropertyFilters));

			// Page break at start and end are skipped for dashboard reports, as detected by
			// IsDashboardReport at the top of this method.
			if (!hideDashboardProperties)
			{
				AddProperty(ardlChart, c => c.PageBreakAtStart,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartStartDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtStart));

				AddProperty(ardlChart,
					c => c.PageBreakAtEnd,
					Categories.Layout,
					new DescriptionAttribute(CommonResources.PropertyPageBreakAtChartEndDescription),
					new DisplayNameAttribute(CommonResources.PropertyPageBreakAtEnd));
			}

			// NewPage declares StartNewPage.None as its default value.
			AddProperty(ardlChart,
				c => c.NewPage,
				Categories.Layout,
				new DefaultValueAttribute(StartNewPage.None),
				new DisplayNameAttribute(Resources.Ddr.Resources.PropertyNewPage),
				new DescriptionAttribute(Resources.Ddr.Resources.PropertyNewPageDescription));

			// ChartValueAxes is hidden but still registered; OnComponentChanged watches for
			// changes to a member of that name to rebuild the part glyphs.
			AddProperty(ardlChart, c => c.ChartValueAxes,
				new BrowsableAttribute(false));
		}

		public List<Filter> Filters { get; private set; }

		/// <summary>
		/// True while any lazy wrapper getter is constructing its wrapper. The level is a counter
		/// rather than a flag, so nested constructions unwind correctly.
		/// </summary>
		private bool IsInitializingProperties => initializingPropertiesLevel > 0;

		/// <summary>
		/// Meant for a using block: the returned object raises the level when created and lowers it
		/// when disposed, so the level is restored even if the wrapper constructor throws.
		/// </summary>
		private IDisposable BeginInitializingProperties()
		{
			return new InitializingPropertiesTransaction(this);
		}

		/// <summary>
		/// Scoped guard that raises and lowers the designer's initialization level; the null checks
		/// let it be created without a designer, in which case it does nothing.
		/// </summary>
		private sealed class InitializingPropertiesTransaction : IDisposable
		{
			private readonly ChartDesigner chartDesigner;

			public InitializingPropertiesTransaction(ChartDesigner chartDesigner)
			{
				this.chartDesigner = chartDesigner;
				if (this.chartDesigner != null)
					chartDesigner.initializingPropertiesLevel++;
			}
			void IDisposable.Dispose()
			{
				if (chartDesigner != null)
					chartDesigner.initializingPropertiesLevel--;
			}
		}

		/// <summary>
		/// One row of the type/command table. Its fields are readonly, so the static table entries
		/// cannot change after the type is initialized.
		/// </summary>
		private struct ChartTypeCommand
		{
			public readonly ChartType Type;
			public readonly ChartSubtype SubType;
			public readonly int ID;

			public ChartTypeCommand(ChartType type, ChartSubtype subType, int id)
			{
				Type = type;
				SubType = subType;
				ID = id;
			}
		}

		// True if the specified series grouping name exists
		private bool SeriesGroupingNameExixts(SeriesGroupingCollection d, int i)
		{
			// Builds the candidate name from SeriesNameFormat, the chart name and the number, then
			// compares it case-insensitively with each series grouping's dynamic grouping name.
			string name = string.Format(SeriesNameFormat, ReportItem.Name, i);
			foreach (SeriesGrouping acs in (Collection<SeriesGrouping>)d)
			{
				string s = acs.DynamicSeries.Grouping.Name;
				if (string.Compare(s, name, true) == 0)
					return true;
			}
			return false;
		}

		// True if the specified categories grouping name exists
		private bool CategoryGroupingNameExists(CategoryGroupingCollection d, int i)
		{
			// Same check as for series, but against the grouping names of the dynamic categories,
			// using CategoryNameFormat.
			string name = string.Format(CategoryNameFormat, ReportItem.Name, i);
			foreach (CategoryGrouping acc in (Collection<CategoryGrouping>)d)
			{
				string s = acc.DynamicCategories.Grouping.Name;
				if (string.Compare(name, s, true) == 0)
					return true;
			}
			return false;
		}

		public string GetNewSeriesGroupingName()
		{
			// Tries 1, 2, 3 and so on until a name is free, so gaps are filled: with the names for
			// 1 and 3 taken, the name for 2 is returned. Because the comparison ignores case, a
			// name differing only in case counts as taken.
			int i = 1;
			while (SeriesGroupingNameExixts(ReportItem.SeriesGroupings, i))
			{
				i++;
			}

			return string.Format(SeriesNameFormat, ReportItem.Name, i);
		}

		public string GetNewCategoriesGroupingName()
		{
			// Same search as GetNewSeriesGroupingName, over the category groupings.
			int i = 1;
			while (CategoryGroupingNameExists(ReportItem.CategoryGroupings, i))
			{
				i++;
			}

			return string.Format(CategoryNameFormat, ReportItem.Name, i);
		}

		private void AddStaticSeries(int index)
		{
			// Default static series: a ValueN label taken from the counter, an empty value
			// expression and an empty dataset name, so the chart's DataSetName is left as it is.
			AddStaticSeries(index, ExpressionInfo.FromString($"Value{nextDataLabel++}"), ExpressionInfo.FromString(string.Empty), string.Empty);
		}

		private void AddStaticSeries(int index, ExpressionInfo dsLabel, ExpressionInfo dsValue, string dataSetName)
		{
			// The edits run between StartTransaction and EndTransaction. EndTransaction sits in
			// the finally block, so the transaction is closed even if one of the edits throws.
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				// A dataset name is adopted only while the chart has none; a chart already bound
				// to a dataset keeps its binding.
				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
					ReportItem.DataSetName = dataSetName;
				DesignSeriesGroupings sg = SeriesGroupings;
				DesignSeriesGrouping dsg = null;

				//Look for the last declared static series - there should be one
				foreach (DesignSeriesGrouping ds in sg)
				{
					if (ds.StaticSeries != null && ds.StaticSeries.Count > 0)
						dsg = ds;
				}

				StaticMember sm = new StaticMember();
				sm.Label = dsLabel;

				// When no grouping holds static series, an empty grouping is appended and used.
				if (dsg == null) //Shouldn't be the case...
				{
					SeriesGrouping newSeriesGrouping = new SeriesGrouping();
					int k = sg.Add(newSeriesGrouping);
					dsg = sg[k];
				}

				// Out-of-range indexes, including the -1 passed by the add commands, become an
				// append: with two static series, an index of -1 or 5 becomes 2.
				if (index < 0 || index > dsg.StaticSeries.Count)
					index = dsg.StaticSeries.Count;

				// The static member and the chart series below are inserted at the same index.
				// This keeps static series i paired with ChartData entry i, and DeleteChartSeries
				// relies on that pairing when it removes both by a single index.
				dsg.StaticSeries.Insert(index, sm);


				DesignChartData cs = ChartData;
				DataValue dv = new DataValue();
				dv.Value = dsValue;

				DataPoint d = new DataPoint();
				d.DataValues.Add(dv);
				ChartSeries cse = new ChartSeries();
				// The new series copies the chart's current type and subtype and uses the first
				// value axis name, or null when the chart has no value axes.
				cse.Type = ReportItem.Type;
				cse.Subtype = ReportItem.Subtype;
				cse.ValueAxisName = ReportItem.ChartValueAxes.Select(m => m.Axis.Name).FirstOrDefault();
				cse.DataPoints.Add(d);
				cs.Insert(index, cse);
			}
			finally
			{
				EndTransaction();
			}
		}

		private void AddCategory(int index)
		{
			// Default category: an empty label, a fresh unique grouping name and a group
			// expression of an empty string literal.
			AddCategory(index, ExpressionInfo.FromString(string.Empty), GetNewCategoriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
		}

		private void AddCategory(int index, ExpressionInfo dsLabel, string dsGrouping, ExpressionInfo dsValue, string dataSetName)
		{
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
					ReportItem.DataSetName = dataSetName;
				// The index is checked against the whole CategoryGroupings collection, so negative
				// or too-large values append at the end.
				if (index < 0 || index > CategoryGroupings.Count)
					index = CategoryGroupings.Count;

				// The label expression is used both as the member label and as the grouping label,
				// and the value expression becomes the single group expression.
				DynamicCategoriesSeries dc = new DynamicCategoriesSeries();
				dc.Label = dsLabel;
				dc.Grouping.Label = dsLabel;
				dc.Grouping.Name = dsGrouping;
				dc.Grouping.GroupExpressions.Add(dsValue);

				CategoryGrouping cg = new CategoryGrouping();
				cg.DynamicCategories = dc;
				CategoryGroupings.Insert(index, cg);
			}
			finally
			{
				EndTransaction();
			}
		}

		private void AddDynamicSeries(int index)
		{
			// Default dynamic series: an empty label, a fresh unique series grouping name and a
			// group expression of an empty string literal.
			AddDynamicSeries(index, ExpressionInfo.FromString(string.Empty), GetNewSeriesGroupingName(), ExpressionInfo.FromString("\"\""), string.Empty);
		}

		private void AddDynamicSeries(int index, ExpressionInfo dsLabel, string dsGrouping, ExpressionInfo dsValue, string dataSetName)
		{
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{

				if (ReportItem.DataSetName.Length == 0 && dataSetName.Length > 0)
					ReportItem.DataSetName = dataSetName;
				if (index < 0 || index > SeriesGroupings.Count)
					index = SeriesGroupings.Count;

				// Built exactly like a category, but wrapped in a SeriesGrouping and inserted into
				// SeriesGroupings; the same DynamicCategoriesSeries type serves both roles.
				DynamicCategoriesSeries dc = new DynamicCategoriesSeries();
				dc.Label = dsLabel;
				dc.Grouping.Label = dsLabel;
				dc.Grouping.Name = dsGrouping;
				dc.Grouping.GroupExpressions.Add(dsValue);

				SeriesGrouping sg = new SeriesGrouping();
				sg.DynamicSeries = dc;
				SeriesGroupings.Insert(index, sg);
			}
			finally
			{
				EndTransaction();
			}
		}

		private bool DeleteChartSeries(int index)
		{
			// Removes a static series together with its paired ChartData entry. It returns false
			// when no grouping holds static series or the index is past the last one, and those
			// early returns still pass through the finally block that ends the transaction.
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				DesignSeriesGroupings ds = SeriesGroupings;
				DesignSeriesGrouping dsg = null;

				//Look for the last declared static series - there should be one
				foreach (DesignSeriesGrouping d in ds)
				{
					if (d.StaticSeries != null && d.StaticSeries.Count > 0)
						dsg = d;
				}
				if (dsg == null)
					return false;

				if (index > dsg.StaticSeries.Count - 1)
					return false;

				dsg.StaticSeries.RemoveAt(index);
				// A grouping left without static series is removed from the series groupings as a
				// whole.
				if (dsg.StaticSeries.Count == 0)
					ds.Remove(dsg);

				ChartData.RemoveAt(index);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		private bool DeleteCategory(int categoryIndex)
		{
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				// Out-of-range indexes return false without any change, though the transaction is
				// still started and ended.
				if (categoryIndex < 0 || categoryIndex >= CategoryGroupings.Count)
				{
					return false;
				}

				CategoryGroupings.RemoveAt(categoryIndex);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		private bool DeleteSeries(int groupingIndex)
		{
			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				// Same range check as DeleteCategory, applied to the raw positions in
				// SeriesGroupings.
				if (groupingIndex < 0 || groupingIndex >= SeriesGroupings.Count)
				{
					return false;
				}

				SeriesGroupings.RemoveAt(groupingIndex);
			}
			finally
			{
				EndTransaction();
			}
			return true;
		}

		/// <summary>
		/// Returns a collection of labels of series in the chart report item
		/// If the selectedSeriesItem param is a series in the repotItem collection, the selectedIndex will be set to its index
		/// </summary>
		/// <param name="selectedSeriesItem">series selected on the design surface</param>
		/// <param name="selectedIndex">index of the selected series item; -1 if the selected series item is not from the chart item report collection</param>
		internal string[] GetStaticSeriesLabels(IComponent selectedSeriesItem, out int selectedIndex)
		{
			selectedIndex = -1;
			List<string> labels = new List<string>();
			foreach (SeriesGrouping sg in (Collection<SeriesGrouping>)ReportItem.SeriesGroupings)
			{
				if (sg.StaticSeries != null && sg.StaticSeries.Count > 0)
				{
					// Labels come from the first grouping that holds static series only. A label
					// that differs from an empty expression is shown as its expression text;
					// otherwise a 1-based placeholder is made, so the third member without a label
					// becomes Value 3.
					for (int i = 0; i < sg.StaticSeries.Count; i++)
					{
						if (sg.StaticSeries[i].Label != ExpressionInfo.FromString(string.Empty))
						{
							labels.Add(sg.StaticSeries[i].Label.Expression);
						}
						else
						{
							labels.Add(string.Format("Value {0}", i + 1));
						}
					}
					break;//we assume there's only one series with static series
				}
			}
			if (ChartData != null)
			{
				// The selected index is found by reference among the ChartData entries, which
				// share positions with the static series listed above. Without a match it stays
				// -1.
				for (int i = 0; i < ChartData.Count; i++)
				{//will not be null - just in case...
					if (ChartData[i] == selectedSeriesItem)
						selectedIndex = i;
				}
			}
			return labels.ToArray();
		}

		/// <summary>
		/// Returns the names of all dynamic categories (static series here) in the chart
		/// If the selected series is a dynamic category (static series), the selectedIndex will be set to the index of the same
		/// </summary>
		/// <param name="selectedSeriesItem">selected series in the design surface</param>
		/// <param name="selectedIndex">index of the selected series in the chart</param>
		internal string[] GetCategoryGroupingNames(IComponent selectedSeriesItem, out int selectedIndex)
		{
			selectedIndex = -1;
			List<string> groupingNames = new List<string>();
			if (CategoryGroupings != null)
			{
				// selectedIndex is the position in the returned list, not in CategoryGroupings.
				// Groupings without dynamic categories are skipped, so with the groupings [none,
				// A, B] and B selected, the result is 1.
				foreach (DesignCategoryGrouping sg in CategoryGroupings)
				{
					if (sg.DynamicCategories != null)
					{
						if (sg.DynamicCategories == selectedSeriesItem)
							selectedIndex = groupingNames.Count;
						DesignGrouping grouping = (sg.DynamicCategories).GetValue("Grouping") as DesignGrouping;
						groupingNames.Add(grouping.Name);
					}
				}
			}
			return groupingNames.ToArray();
		}

		/// <summary>
		/// Returns the names of all dynamic series groupings (dynamic series here) in the chart
		/// If the selected series is a dynamic category (static series), the selectedIndex will be set to the index of the same
		/// </summary>
		/// <param name="selectedSeriesItem">selected series in the design surface</param>
		/// <param name="selectedIndex">index of the selected series in the chart</param>
		internal string[] GetSeriesGroupingNames(IComponent selectedSeriesItem, out int selectedIndex)
		{
			selectedIndex = -1;
			List<string> groupingNames = new List<string>();
			if (SeriesGroupings != null)
			{
				foreach (DesignSeriesGrouping sg in SeriesGroupings)
				{
					// Groupings holding static series are skipped, so only dynamic series
					// contribute names and selectedIndex counts only those.
					if (sg.StaticSeries == null || sg.StaticSeries.Count <= 0)
					{
						if (sg.DynamicSeries != null)
						{
							if (sg.DynamicSeries == selectedSeriesItem)
								selectedIndex = groupingNames.Count;
							DesignGrouping grouping = (sg.DynamicSeries).GetValue("Grouping") as DesignGrouping;
							groupingNames.Add(grouping.Name);
						}
					}

				}
			}
			return groupingNames.ToArray();
		}

		/// <summary>
		/// Returns a collection of the dynamic series modeling the dynamic categories series in the chart report item collection
		/// </summary>
		/// <param name="groupingIndex"> number of dynamic categories groupings in the report item series collection</param>
		internal DesignDynamicCategoriesSeries GetDynamicCategoriesAt(int groupingIndex)
		{
			// The bound check uses the total grouping count, but the walk counts only groupings
			// whose dynamic categories have an ExpressionInfo label. With [none, A, B], index 1
			// returns B, and index 2 passes the check but returns null.
			if (groupingIndex < 0 || groupingIndex >= CategoryGroupings.Count)
			{
				return null;
			}
			int catCounter = 0;
			foreach (DesignCategoryGrouping sg in CategoryGroupings)
			{
				if (sg.DynamicCategories != null)
				{
					if (sg.DynamicCategories.GetValue("Label") as ExpressionInfo != null)
					{
						if (catCounter == groupingIndex)
						{
							return (sg.DynamicCategories);
						}
						else
						{
							catCounter++;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a collection of the static series modeling the dynamic series in the chart report item collection
		/// </summary>
		/// <param name="groupingIndex">index of the static series chart sebset</param>
		internal DesignDynamicCategoriesSeries GetDynamicSeriesAt(int groupingIndex)
		{
			// Same filtered counting as GetDynamicCategoriesAt, also skipping groupings that hold
			// static series: with [static, A, B], index 1 returns B.
			if (groupingIndex < 0 || groupingIndex >= SeriesGroupings.Count)
			{
				return null;
			}
			int catCounter = 0;
			foreach (DesignSeriesGrouping sg in SeriesGroupings)
			{
				if (sg.StaticSeries == null || sg.StaticSeries.Count <= 0)
				{
					if (sg.DynamicSeries != null)
					{
						if (sg.DynamicSeries.GetValue("Label") as ExpressionInfo != null)
						{
							if (catCounter == groupingIndex)
							{
								return (sg.DynamicSeries);
							}
							else
							{
								catCounter++;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns a collection of the design  chart series modeling the chart report item collection of series
		/// </summary>
		/// <param name="chartSeriesIndex"> index of the report item chart in the series collection</param>
		internal DesignChartSeries GetDesignChartSeriesAt(int chartSeriesIndex)
		{
			// Out-of-range indexes return null rather than throwing.
			if (chartSeriesIndex < 0 || chartSeriesIndex >= ChartData.Count)
			{
				return null;
			}

			return ChartData[chartSeriesIndex];
		}

		//Util method to find the index of a dynamic categories grouping in the category collection given the actual collection
		private int GetCategoryGroupingIndex(DesignDynamicCategoriesSeries series)
		{
			// Returns the raw position in CategoryGroupings, matched by reference. This differs
			// from the filtered positions of GetCategoryGroupingNames and GetDynamicCategoriesAt
			// when some groupings lack dynamic categories; the insert and delete methods expect
			// this raw position.
			if (series == null)
			{
				return -1;
			}

			foreach (DesignCategoryGrouping dynamicSeries in CategoryGroupings)
			{
				if (dynamicSeries.DynamicCategories != null && dynamicSeries.DynamicCategories == series)
				{
					return CategoryGroupings.IndexOf(dynamicSeries);
				}


			}
			return -1;
		}

		//Util method to find the index of a dynamic series grouping in the series collection given the actual collection
		private int GetSeriesGroupingIndex(DesignDynamicCategoriesSeries series)
		{
			// Raw position in SeriesGroupings, matched by reference; groupings holding static
			// series are counted here, unlike in GetSeriesGroupingNames.
			if (series == null)
			{
				return -1;
			}

			foreach (DesignSeriesGrouping dynamicSeries in SeriesGroupings)
			{
				if (dynamicSeries.DynamicSeries != null && dynamicSeries.DynamicSeries == series)
				{
					return SeriesGroupings.IndexOf(dynamicSeries);
				}
			}
			return -1;
		}

		private void ChangeChartType(CommandID commandID)
		{
			ChartType type;
			ChartSubtype subtype;
			// Command IDs that are not in the type table are ignored without any change.
			if (!GetChartTypeFromCommand(commandID, out type, out subtype))
				return;
			SetChartType(type, subtype);
		}

		internal void SetChartType(ChartType chartType, ChartSubtype chartSubtype)
		{
			StartTransaction();
			try
			{
				// Sync is suppressed while Type is set and turned back on before Subtype is set,
				// so OnComponentChanged aligns the series only after both values are in place and
				// not with the new type paired with the old subtype.
				_suppressSync = true;
				ShadowProperties["Type"].SetValue(ReportItem, chartType);
				_suppressSync = false;
				ShadowProperties["Subtype"].SetValue(ReportItem, chartSubtype);
				// Choosing a type hides the chart type selector that InitializeComponentDefaults
				// shows on new charts.
				ShadowProperties[nameof(DisplayTypeSelector)].SetValue(this, false);
			}
			finally
			{
				EndTransaction();
			}
		}

		/// <summary>
		///  Outlines the verbs supported by the control
		///  These verbs are actions relating to one of teh sections of the chart
		///  Use this area to display a text string and assign an event handler that will be invoked when the verb is chosen.
		/// </summary>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// A new collection is built on each read, so callers never get the stored verb
				// collections themselves.
				DesignerVerbCollection c = new DesignerVerbCollection();
				c.AddRange(IsPartSelected ? _chartPartVerbs : _chartVerbs);
				return c;
			}
		}

		/// <summary>
		/// Gets the style properties of this designer.
		/// </summary>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null)
			{
				// Reacts only to changes of this chart or of a style designer that belongs to it.
				if (e.Component == Component || IsComponentStyleDesigner(e.Component))
				{
					// A rename or a change of the value axes rebuilds the selectable part glyphs.
					if (e.Member != null && (e.Member.Name == "ComponentName" || e.Member.Name == "ChartValueAxes"))
					{
						chartUI.CreateSelectablePartsGlyphs();
					}

					if (_designTimeChart != null)
					{
						if (e.Member != null && (e.Member.Name == "Type" || e.Member.Name == "Subtype"))
						{
							// Series types follow a chart type change, except during undo and
							// while SetChartType suppresses it between its Type and Subtype
							// writes.
							if (!UndoService.UndoInProgress && !_suppressSync)
							{
								SyncChartAndSeriesType();
							}
						}
						// A null member means an unspecified change, so the chart data wrappers
						// are destroyed and rebuilt on the next read of ChartData.
						if (e.Member == null || e.Member.Name == "ChartData")
						{
							DestroyChartData();
						}
						// A replaced chart definition drops the cached design-time chart so the
						// DesignTimeChart property rebuilds it. Otherwise a size change only
						// invalidates it, a location change leaves it untouched and any other
						// change resets it.
						if (_designTimeChart.ChartDefinition != ReportItem)
						{
							_designTimeChart = null;
						}
						else if (e.Member != null && e.Member.Name == nameof(ComponentSize))
						{
							_designTimeChart.Invalidate();
						}
						else if (e.Member == null || e.Member.Name != nameof(ComponentLocation))
						{
							_designTimeChart.Reset();
						}
					}
				}
			}

			// The chart UI object is told only about changes to this component, but glyph bounds
			// are flagged for recomputation on every notification.
			if (Component == e.Component)
			{
				chartUI.OnComponentChanged(sender, e);
			}

			chartUI.UpdateGlypsBounds = true;

			base.OnComponentChanged(sender, e);

			// Visible data adorners are repainted after the base handler has run.
			if (chartUI.DataAdornersVisible)
			{
				chartUI.InvalidateChart(ChartItemUI.ChartParts.AllAdornments);
			}
		}

		private void SyncChartAndSeriesType()
		{
			ArdlChart chart = _designTimeChart.ChartDefinition;
			// Finds series whose type or subtype differs from the chart's; when none do, it
			// returns before opening a transaction, so an already aligned chart records no change.
			var series = chart.ChartData.Where(a => a.Type != chart.Type || a.Subtype != chart.Subtype).ToArray();
			if (!series.Any())
				return;

			StartTransaction(TransactionOption.CompleteSerialization);
			try
			{
				foreach (var chartSeries in series)
				{
					chartSeries.Type = chart.Type;
					chartSeries.Subtype = chart.Subtype;
					// Series of a type that is not mixable are also moved to the first value axis,
					// or to null when the chart has none.
					if (!chartSeries.Type.IsMixable())
						chartSeries.ValueAxisName = chart.ChartValueAxes.Select(a => a.Axis.Name).FirstOrDefault();
				}
			}
			finally
			{
				EndTransaction();
			}
		}

		protected override void OnScaleChanged(object sender, EventArgs e)
		{
			// A zoom change moves every glyph, so their bounds are flagged for recomputation
			// before the base handler runs.
			chartUI.UpdateGlypsBounds = true;
			base.OnScaleChanged(sender, e);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Only the cached design-time chart needs to be invalidated on a resize; nothing
			// happens when it has not been built yet.
			if (_designTimeChart != null)
			{
				_designTimeChart.Invalidate();
			}
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Initializes the component to its default values
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			// Defaults for a newly placed chart: a centered title, a visible column legend at the
			// right center with smart settings, visible X and Y axes with placeholder titles, a
			// transparent plot area, and 3D turned off with 20-degree rotation and inclination.
			base.InitializeComponentDefaults();

			ReportItem.Title = new GrapeCity.ActiveReports.PageReportModel.Title();
			ReportItem.Title.Style.TextAlign = ExpressionInfo.FromString("Center");
			ReportItem.Title.Caption = ExpressionInfo.FromString("Chart title");

			ReportItem.Legend = new Legend();
			ReportItem.Legend.Visible = true;
			ReportItem.Legend.UseSmartSettings = true;
			ReportItem.Legend.Layout = LegendLayout.Column;
			ReportItem.Legend.Position = LegendPosition.RightCenter;

			ReportItem.CategoryAxis = new ValueCategoryAxis();
			ReportItem.CategoryAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis X");
			ReportItem.CategoryAxis.Axis.Visible = true;

			ReportItem.ValueAxis = new ValueCategoryAxis();
			ReportItem.ValueAxis.Axis.Title.Caption = ExpressionInfo.FromString("Axis Y");
			ReportItem.ValueAxis.Axis.Visible = true;

			ReportItem.PlotArea = new PlotArea();
			ReportItem.PlotArea.Style.BackgroundColor = ExpressionInfo.FromString("Transparent");

			ReportItem.ThreeDProperties.Enabled = false;
			ReportItem.ThreeDProperties.ProjectionMode = ThreeDPropertiesProjectionMode.Orthographic;
			ReportItem.ThreeDProperties.Rotation = 20;
			ReportItem.ThreeDProperties.Inclination = 20;
			ReportItem.ThreeDProperties.Shading = ThreeDPropertiesShading.Real;
			// Chart data is cleared and the type selector is shown, so a new chart starts without
			// series and asks for a type; SetChartType hides the selector again.
			ReportItem.ChartData.Clear();
			DisplayTypeSelector = true;
			chartUI.ShowChartTypeSelector = true;

			// Glyphs are rebuilt for the parts just created.
			chartUI.CreateSelectablePartsGlyphs();
		}

		public ChartDesigner()
		{
			// Only allocates the verb collections and starts label numbering at 1; everything that
			// needs the component happens in Initialize.
			_chartPartVerbs = new DesignerVerbCollection();
			_chartVerbs = new DesignerVerbCollection();
			nextDataLabel = 1;
		}

		/// <summary>
		/// This method is called when the control's designer is loaded and
		/// associated with a component. The designer may also
		/// cache off services or other components it needs, since
		/// they are guaranteed to live at least as long as the
		/// Initialize method is called.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			// The base call must come first, because the steps below read the component's site,
			// the typed ReportItem and the designer services.
			base.Initialize(component);

			AccessibleName = component.Site.Name;

			// Initialize shadow properties
			AddShadowProxies(component);

			// Dataset parameter properties come from a separate designer over the same chart,
			// handed to GrabProperties.
			DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Chart> dpd = new DatasetParametersDesigner<GrapeCity.ActiveReports.PageReportModel.Chart>(ReportItem);
			GrabProperties(dpd);

			// Register action list
			ActionLists.Add(new ChartActionList(this));

			var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			chartUI = new ChartItemUI(this, host);

			// The cached design-time chart is cleared so the DesignTimeChart property builds it
			// against this component on first use.
			_designTimeChart = null;

			CreateVerbs();
		}


		private void CreateVerbs()
		{
			// The part verb opens the panel without setting a target, because OpenSmartPanel takes
			// the page from the selected part. The chart verbs set their own page first. Calling
			// this again would add the verbs twice, since the collections are only appended to.
			DesignerVerb openSmartPanelVerb = new DesignerVerb(CommonResources.OpenSmartPanelLinkText, (s, e) => OpenSmartPanel());
			DesignerVerb appearanceVerb = new DesignerVerb(CommonResources.ChartAppearanceLinkText, (s, e) =>
			{
				SmartPanelTarget = SmartPanelPage.Appearance;
				OpenSmartPanel();
			});
			DesignerVerb dataVerb = new DesignerVerb(CommonResources.ChartDataLinkText, (s, e) =>
			{
				SmartPanelTarget = SmartPanelPage.Data;
				OpenSmartPanel();
			});
			DesignerVerb LegendVerb = new DesignerVerb(CommonResources.ChartLegendLinkText, (s, e) =>
			{
				SmartPanelTarget = SmartPanelPage.Legend;
				OpenSmartPanel();
			});
			DesignerVerb xAxisVerb = new DesignerVerb(CommonResources.ChartXAxisLinkText, (s, e) =>
			{
				SmartPanelTarget = SmartPanelPage.AxisXLabel;
				OpenSmartPanel();
			});
			DesignerVerb yAxisVerb = new DesignerVerb(CommonResources.ChartYAxisLinkText, (s, e) =>
			{
				SmartPanelTarget = SmartPanelPage.AxisYLabel;
				OpenSmartPanel();
			});

			_chartPartVerbs.AddRange(new[] { openSmartPanelVerb });
			_chartVerbs.AddRange(new[] { appearanceVerb, dataVerb, LegendVerb, xAxisVerb, yAxisVerb });
		}

		/// <summary>
		/// Indicates whether any part of the chart is selected
		/// </summary>
		internal bool IsPartSelected => ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType) != SmartPanelPage.HomePage;

		/// <summary>
		/// Clean up and dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The isDisposed flag makes repeated calls return at once, so the chart UI is disposed
			// and the chart data destroyed only once. base.Dispose runs in the finally block even
			// if that cleanup throws.
			if (isDisposed)
				return;

			try
			{
				if (disposing)
				{
					if (chartUI != null)
					{
						chartUI.Dispose();
					}
					DestroyChartData();

					// A cached design-time chart is reset rather than dropped; the reference
					// itself stays in place.
					if (_designTimeChart != null)
						_designTimeChart.Reset();
				}
				isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Chart property accessible description
		/// </summary>
		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
		[Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			// Passes straight through to the chart's AccessibleDescription expression.
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		/// <summary>
		/// Chart DisplayTypeSelector
		/// </summary>
		[ShadowProperty(nameof(DisplayTypeSelector), nameof(DisplayTypeSelector))]
		[Browsable(false)]
		private bool DisplayTypeSelector
		{
			// Reads and writes the type selector visibility on the chart model. Being a shadow
			// property lets SetChartType change it through ShadowProperties.
			get { return ReportItem.DisplayTypeSelector(); }
			set { ReportItem.SetTypeSelectorVisibility(value); }
		}


		[ShadowProperty("PropertyChartData", "PropertyChartDataDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignChartData ChartData
		{
			get
			{
				// While any wrapper is under construction the getter returns null instead of
				// building a second instance re-entrantly. The first successful read caches the
				// wrapper until DestroyChartData clears it.
				if (IsInitializingProperties)
					return null;
				if (chartData == null)
				{
					using (BeginInitializingProperties())
					{
						chartData = new DesignChartData(this);
					}
				}
				return chartData;
			}
		}

		[ShadowProperty("PropertySeriesGroupings", "PropertySeriesGroupingsDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignSeriesGroupings SeriesGroupings
		{
			get
			{
				// Same lazy, re-entry-guarded pattern as ChartData, wrapping the chart's series
				// groupings for this designer.
				if (IsInitializingProperties)
					return null;
				if (seriesGroupings == null)
				{
					using (BeginInitializingProperties())
					{
						seriesGroupings = new DesignSeriesGroupings(this);
					}
				}
				return seriesGroupings;
			}
		}

		[ShadowProperty("PropertyCategoryGroupings", "PropertyCategoryGroupingsDescription")]
		[Category("Data")]
		[Browsable(false)]
		private DesignCategoryGroupings CategoryGroupings
		{
			get
			{
				// Same lazy, re-entry-guarded pattern, wrapping the chart's category groupings.
				if (IsInitializingProperties)
					return null;
				if (categoryGroupings == null)
				{
					using (BeginInitializingProperties())
					{
						categoryGroupings = new DesignCategoryGroupings(this);
					}
				}
				return categoryGroupings;
			}
		}

		[ShadowProperty("PropertyThreeDProperties", "PropertyThreeDPropertiesDescription")]
		[Category("Appearance")]
		[Browsable(false)]
		internal DesignThreeDProperties ThreeDProperties
		{
			get
			{
				if (IsInitializingProperties)
					return null;
				if (designThreeDProperties == null)
				{
					using (BeginInitializingProperties())
					{
						// Unlike the other wrappers, this one is built over the chart model rather
						// than over the designer.
						designThreeDProperties = new DesignThreeDProperties(ReportItem);
					}
				}
				return designThreeDProperties;
			}
		}

		[ShadowProperty("PropertyChartPalette", "PropertyChartPaletteDescription")]
		[Category("Appearance")]
		[TypeConverter(typeof(ChartPaletteTypeConverter))]
		[ForceConvert(true)]
		internal string Palette
		{
			// Palette name passed straight through to the chart, with a converter attribute that
			// forces conversion for display.
			get { return ReportItem.ChartPalette; }
			set { ReportItem.ChartPalette = value; }
		}

		#region General Events
		private bool isDisposed = false;



		//Identifies the context menu to be displayed when some part of the chart is chosen
		internal bool GetSelectionStatus(out bool primarySelection)
		{
			// Returns whether the component is selected at all. primarySelection is true only when
			// it is also the logical selection, and both are false when no selection service
			// exists.
			primarySelection = false;
			if (SelectionService == null)
				return false;

			primarySelection = SelectionService.LogicalSelection == Component;
			return SelectionService.GetComponentSelected(Component);
		}
		#endregion

		/// <summary>
		/// These handlers set a smart panel page and open the panel, as the verbs do; this first
		/// one sets no page and leaves the choice to OpenSmartPanel.
		/// </summary>
		private void ChartActionList_ClickChartUIAppearance(object sender, EventArgs e)
		{
			OpenSmartPanel();
		}

		private void ChartActionList_ClickChartUIApp(object sender, EventArgs e)
		{
			SmartPanelTarget = SmartPanelPage.Appearance;
			OpenSmartPanel();
		}

		private void ChartActionList_ClickChartUIData(object sender, EventArgs e)
		{
			SmartPanelTarget = SmartPanelPage.Data;
			OpenSmartPanel();
		}

		private void ChartActionList_ClickChartUILegend(object sender, EventArgs e)
		{
			SmartPanelTarget = SmartPanelPage.Legend;
			OpenSmartPanel();
		}

		private void ChartActionList_ClickChartUIXAxis(object sender, EventArgs e)
		{
			SmartPanelTarget = SmartPanelPage.AxisXLabel;
			OpenSmartPanel();
		}

		private void ChartActionList_ClickChartUIYAxis(object sender, EventArgs e)
		{
			SmartPanelTarget = SmartPanelPage.AxisYLabel;
			OpenSmartPanel();
		}

		public IDesignerHost GetDesignerHost()
		{
			return base.GetDesignerHost();
		}

		protected override void OpenSmartPanel()
		{
			// A selected part overrides whatever target was stored, so the panel always opens on
			// the selected part's page. When the action UI service is missing, nothing is shown
			// and focus is not moved.
			if (IsPartSelected)
			{
				SmartPanelTarget = ChartActionList.GetSmartPanelFromPartType(chartUI.ActivePartType);
			}
			var designerService = GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
			if (designerService != null)
			{
				designerService.ShowUI(Component);
				Focus();
			}
		}

		#region ChartActionList
		/// <summary>
		/// Action list for the chart. Each UICommand-attributed method handles a group of command
		/// IDs, with the status method named in the attribute.
		/// </summary>
		private sealed class ChartActionList : DesignerActionList
		{
			private readonly ChartDesigner designer;
			private readonly ArdlChart chart;

			public ChartActionList(ChartDesigner designer)
				: base(designer.Component)
			{
				this.designer = designer;
				chart = designer.ReportItem;
				// Rejects designers whose report item is not a chart, so later members can use the
				// cached chart without a null check.
				if (chart == null)
					throw new ArgumentException("designer");
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection c = new DesignerActionItemCollection();
				c.Add(new DesignerActionHeaderItem("Appearance"));
				c.Add(new DesignerActionHeaderItem("Data"));

				//Chart properties categorized
				foreach (PropertyDescriptor propertyDescriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(propertyDescriptor, typeof(ArdlChart)))
						c.Add(new DesignerActionPropertyItem(propertyDescriptor, propertyDescriptor.ComponentType == typeof(ChartDesigner) ? (IComponent)designer : designer.ReportItem));
				}

				//Commands
				foreach (DesignerActionItem d in designer.GetGeneralActionList(this))
					c.Add(d);
				// General action items are appended first, then the command items inferred for
				// this list.
				InferCommandItems(this, c);
				return c;
			}

			#region Commands

			#region Context menu

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 306, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddData(ICollection arg, out ICollection result)
			{
				result = null;
				// An index of -1 makes the add methods append at the end regardless of the current
				// selection.
				designer.AddStaticSeries(-1);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 307, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddSeries(ICollection arg, out ICollection result)
			{
				result = null;
				designer.AddDynamicSeries(-1);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 308, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnAddCategory(ICollection arg, out ICollection result)
			{
				result = null;
				designer.AddCategory(-1);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 309, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertData(ICollection arg, out ICollection result)
			{
				result = null;
				DesignChartSeries chartSeries = designer.chartUI.SelectedItem as DesignChartSeries;
				if (chartSeries != null)
				{
					// Insert places the new static series before the selected one, using its
					// ChartData position; a selection that is not found there gives an execution
					// error.
					int index = designer.ChartData.IndexOf(chartSeries);
					if (index >= 0)
					{
						designer.AddStaticSeries(index);
						return CommandStatus.NoError;
					}
				}

				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 310, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertSeries(ICollection arg, out ICollection result)
			{
				result = null;
				DesignDynamicCategoriesSeries chartSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				if (chartSeries != null)
				{
					// Uses the raw SeriesGroupings position, so the new grouping lands just before
					// the selected one.
					int index = designer.GetSeriesGroupingIndex(chartSeries);
					if (index >= 0)
					{
						designer.AddDynamicSeries(index);
						return CommandStatus.NoError;
					}
				}

				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 311, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnInsertCategory(ICollection arg, out ICollection result)
			{
				result = null;
				DesignDynamicCategoriesSeries chartSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				if (chartSeries != null)
				{
					// Uses the raw CategoryGroupings position, so the new category lands just
					// before the selected one.
					int index = designer.GetCategoryGroupingIndex(chartSeries);
					if (index >= 0)
					{
						designer.AddCategory(index);
						return CommandStatus.NoError;
					}
				}

				return CommandStatus.CreateExecutionError("Invalid insert position");
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 17, "UpdateDeleteCommandStatus")]
			private CommandStatus OnDelete(ICollection arg, out ICollection result)
			{
				result = null;
				DesignChartSeries chartSeries = designer.chartUI.SelectedItem as DesignChartSeries;
				int index;

				// Deletion is dispatched on the kind of selected item: a chart series goes to
				// DeleteChartSeries, a dynamic item named DynamicSeries to DeleteSeries, and one
				// named DynamicCategories to DeleteCategory.
				if (chartSeries != null)
				{
					index = designer.ChartData.IndexOf(chartSeries);
					if (index < 0 || !designer.DeleteChartSeries(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");
					}
					return CommandStatus.NoError;
				}

				DesignDynamicCategoriesSeries deleteSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
				if (deleteSeries != null && deleteSeries.Name == "DynamicSeries")
				{
					index = designer.GetSeriesGroupingIndex(deleteSeries);
					if (index < 0 || !designer.DeleteSeries(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");
					}
					return CommandStatus.NoError;
				}

				// A selection of neither kind, or no selection at all, falls through and reports
				// success without deleting anything.
				if (deleteSeries != null && deleteSeries.Name == "DynamicCategories")
				{
					index = designer.GetCategoryGroupingIndex(deleteSeries);
					if (index < 0 || !designer.DeleteCategory(index))
					{
						return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");
					}
				}

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 315, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteData(ICollection arg, out ICollection result)
			{
				result = null;
				int index = -1;
				// An int array with exactly one element supplies the index directly. Anything else
				// falls back to the selected item, and when no usable index results the command
				// reports an error.
				if (arg is int[] a && a.Length == 1)
				{
					index = a[0];
				}
				else
				{
					DesignChartSeries chartSeries = designer.chartUI.SelectedItem as DesignChartSeries;
					if (chartSeries != null)
						index = designer.ChartData.IndexOf(chartSeries);
				}

				if (index < 0 || !designer.DeleteChartSeries(index))
					return CommandStatus.CreateExecutionError("Failed to delete the series at specified index");

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 316, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteSeries(ICollection arg, out ICollection result)
			{
				result = null;
				int index = -1;
				// Same index rule as OnDeleteData, with the fallback looking up the selected
				// dynamic series in SeriesGroupings.
				if (arg is int[] a && a.Length == 1)
				{
					index = a[0];
				}
				else
				{
					DesignDynamicCategoriesSeries deleteSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
					if (deleteSeries != null)
						index = designer.GetSeriesGroupingIndex(deleteSeries);
				}

				if (index < 0 || !designer.DeleteSeries(index))
					return CommandStatus.CreateExecutionError("Failed to delete the series grouping at specified index");

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 317, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnDeleteCategory(ICollection arg, out ICollection result)
			{
				result = null;
				int index = -1;
				// Same index rule as OnDeleteData, with the fallback looking up the selected
				// dynamic categories in CategoryGroupings.
				if (arg is int[] a && a.Length == 1)
				{
					index = a[0];
				}
				else
				{
					DesignDynamicCategoriesSeries deleteSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
					if (deleteSeries != null)
						index = designer.GetCategoryGroupingIndex(deleteSeries);
				}

				if (index < 0 || !designer.DeleteCategory(index))
					return CommandStatus.CreateExecutionError("Failed to delete the categories grouping at specified index");

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 312, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditData(ICollection arg, out ICollection result)
			{
				result = null;
				designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.DataValues;
				DesignerActionUIService designerActionService = null;
				if (Component != null && Component.Site != null)
				{
					designerActionService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				// The data adorner is removed before the action UI opens on the data values page.
				if (designer.chartUI != null)
					designer.chartUI.RemoveDataAdorner();
				designerActionService.ShowUI(Component);

				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 313, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditSeries(ICollection arg, out ICollection result)
			{
				result = null;
				designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.SeriesGrouping;
				DesignerActionUIService designerActionService = null;
				if (Component != null && Component.Site != null)
				{
					designerActionService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				designerActionService.ShowUI(Component);
				return CommandStatus.NoError;
			}

			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 314, "UpdateSelectedItemCommandStatus")]
			private CommandStatus OnEditCategory(ICollection arg, out ICollection result)
			{
				result = null;
				designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.CategoryGrouping;
				DesignerActionUIService designerActionService = null;
				if (Component != null && Component.Site != null)
				{
					designerActionService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
				}
				designerActionService.ShowUI(Component);
				return CommandStatus.NoError;
			}

			#region Types
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 318, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 319, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 320, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 321, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 322, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 323, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 324, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 325, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 326, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 327, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 328, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 329, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 330, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 331, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 332, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 333, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 334, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 335, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 336, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 337, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 338, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 339, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 340, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 341, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 342, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 343, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 345, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 346, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 347, "UpdateTypeStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 365, "UpdateTypeStatus")]
			private CommandStatus OnChartType(ICollection arg, out ICollection result)
			{
				result = null;

				// Many type commands share this handler, so the invoked CommandID is taken from
				// the execution context and mapped to a type pair; IDs that are not in the table
				// are ignored by ChangeChartType.
				CommandID commandID = PeekExecutionContext() as CommandID;
				if (commandID == null)
					return CommandStatus.CreateExecutionError("Unknown error");
				designer.ChangeChartType(commandID);
				return CommandStatus.NoError;
			}
			#endregion

			#region SmartPanel
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 512, "UpdateOpenChartSmartPanel")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 513, "UpdateOpenChartSmartPanel")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 514, "UpdateOpenChartSmartPanel")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 529, "UpdateOpenChartSmartPanel")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 530, "UpdateOpenChartSmartPanel")]
			private CommandStatus OnOpenChartSmartPanel(ICollection arg, out ICollection result)
			{
				CommandID commandID = PeekExecutionContext() as CommandID;
				result = null;

				// Each listed ID selects one page; the checks are independent, and at most one of
				// them can match a given ID.
				if (commandID.ID == 512)
				{
					designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Appearance;
				}
				if (commandID.ID == 513)
				{
					designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Data;
				}
				if (commandID.ID == 514)
				{
					designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.Legend;
				}
				if (commandID.ID == 529)
				{
					designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.AxisXLabel;
				}
				if (commandID.ID == 530)
				{
					designer.SmartPanelTarget = ChartDesigner.SmartPanelPage.AxisYLabel;
				}

				if (Component != null)
				{
					if (Component.Site != null)
					{
						var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						designerActionUIService.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdatePropertiesStatus")]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61463)]
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61477)]
			private CommandStatus OnPropSheetOrProperties(ICollection arg, out ICollection result)
			{
				CommandID commandID = PeekExecutionContext() as CommandID;
				result = null;

				// ID 397 takes the page from the active part, which is HomePage when no part is
				// active; 61463 opens Filters and 61477 opens CustomPaletteColors.
				if (commandID.ID == 397)
				{
					designer.SmartPanelTarget = GetSmartPanelFromPartType(designer.chartUI.ActivePartType);
				}
				else if (commandID.ID == 61463)
				{
					designer.SmartPanelTarget = SmartPanelPage.Filters;
				}
				else if (commandID.ID == 61477)
				{
					designer.SmartPanelTarget = SmartPanelPage.CustomPaletteColors;
				}
				if (Component != null)
				{
					if (Component.Site != null)
					{
						var designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						designerActionUIService.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

			//Method tries to map a chart UI part to a Smart Panel page
			internal static SmartPanelPage GetSmartPanelFromPartType(ChartItemUI.ChartParts type)
			{
				// Parts without a page of their own, and any part not listed, map to HomePage,
				// which IsPartSelected treats as no part selected.
				switch (type)
				{
					case ChartItemUI.ChartParts.ChartTitle:
						return SmartPanelPage.Title;
					case ChartItemUI.ChartParts.ChartLegend:
						return SmartPanelPage.Legend;
					case ChartItemUI.ChartParts.AxisXLine:
						return SmartPanelPage.AxisXLine;
					case ChartItemUI.ChartParts.AxisXTitle:
						return SmartPanelPage.AxisXTitle;
					case ChartItemUI.ChartParts.AxisXLabel:
						return SmartPanelPage.AxisXLabel;
					case ChartItemUI.ChartParts.AxisYLine:
						return SmartPanelPage.AxisYLine;
					case ChartItemUI.ChartParts.AxisYTitle:
						return SmartPanelPage.AxisYTitle;
					case ChartItemUI.ChartParts.AxisYLabel:
						return SmartPanelPage.AxisYLabel;
					case ChartItemUI.ChartParts.ReferenceLine:
						return SmartPanelPage.ReferenceLine;
					case ChartItemUI.ChartParts.PlotArea:
						return SmartPanelPage.PlotArea;
					default:
						return SmartPanelPage.HomePage;
				}
			}
			#endregion

			#region Updates
			private CommandState UpdateDeleteCommandStatus(int commandId)
			{
				// The delete command's first flag follows the visibility of the data adorners; its
				// second flag requires a chart series or dynamic item to be selected.
				bool selectionIsSeries = designer.chartUI.SelectedItem is DesignChartSeries || designer.chartUI.SelectedItem is DesignDynamicCategoriesSeries;
				return new CommandState(designer.chartUI.DataAdornersVisible, selectionIsSeries, false);
			}

			private CommandState UpdatePropertiesStatus(int commandId)
			{
				// This status and UpdateOpenChartSmartPanel are opposites in their first flag, one
				// using IsPartSelected and the other its negation; both set the second flag only
				// while the type selector is hidden.
				return new CommandState(designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
			}

			private CommandState UpdateOpenChartSmartPanel(int commandId)
			{
				return new CommandState(!designer.IsPartSelected, !designer.chartUI.ShowChartTypeSelector, false);
			}

			private CommandState UpdateSelectedItemCommandStatus(int commandId)
			{
				bool selectedItemEnabled = false;
				// First decides whether the selection matches the command's group: data commands
				// need a chart series, series commands a dynamic item named DynamicSeries, and
				// category commands one named DynamicCategories.
				switch (commandId)
				{
					case 306:
					case 309:
					case 312:
					case 315:
						selectedItemEnabled = designer.chartUI.SelectedItem is DesignChartSeries;
						break;
					case 307:
					case 310:
					case 313:
					case 316:
						var designDynamicCategoriesSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
						selectedItemEnabled = designDynamicCategoriesSeries != null && designDynamicCategoriesSeries.Name == "DynamicSeries";
						break;
					case 308:
					case 311:
					case 314:
					case 317:
						designDynamicCategoriesSeries = designer.chartUI.SelectedItem as DesignDynamicCategoriesSeries;
						selectedItemEnabled = designDynamicCategoriesSeries != null && designDynamicCategoriesSeries.Name == "DynamicCategories";
						break;
				}

				bool found;
				bool enabled;
				// Add commands set the first flag only when no matching item is selected, and
				// insert commands only when one is, so with a chart series selected, 306 gets
				// false and 309 true. Edit and delete commands always set the first flag and use
				// the match for the second.
				switch (commandId)
				{
					case 306:
					case 307:
						{
							found = !selectedItemEnabled;
							enabled = true;
							break;
						}
					case 309:
					case 310:
						found = selectedItemEnabled;
						enabled = true;
						break;
					case 308:
						{
							found = !selectedItemEnabled;
							enabled = true;
							break;
						}
					case 311:
						found = selectedItemEnabled;
						enabled = true;
						break;
					default:
						found = true;
						enabled = selectedItemEnabled;
						break;
				}
				return new CommandState(found, enabled, false);
			}

			private CommandState UpdateTypeStatus(int commandId)
			{
				bool isChecked = false;
				ChartType type;
				ChartSubtype subtype;

				// Rebuilds the CommandID in the reports command group and sets the third flag when
				// the chart's current type and subtype both match the table entry; the first two
				// flags are always true.
				if (GetChartTypeFromCommand(new CommandID(DvChartUIContexts.ReportsUICommandsGroup, commandId), out type, out subtype))
				{
					if (designer.ReportItem.Type == type)
						if (designer.ReportItem.Subtype == subtype)
							isChecked = true;
				}
				return new CommandState(true, true, isChecked);
			}
			#endregion

			#endregion
			#endregion
		}
		#endregion

		private static bool GetChartTypeFromCommand(CommandID cmd, out ChartType type, out ChartSubtype subtype)
		{
			// The outputs default to Column and Stacked and mean something only when true is
			// returned.
			type = ChartType.Column;
			subtype = ChartSubtype.Stacked;
			foreach (ChartTypeCommand map in typeCommandMap)
			{
				if (map.ID == cmd.ID)
				{
					type = map.Type;
					subtype = map.SubType;
					return true;
				}
			}
			return false;
		}

		internal static CommandID GetCommandForChartType(ChartType type, ChartSubtype subtype)
		{
			// Reverse lookup: Line with Smooth gives a command with ID 325, while a pair that is
			// not in the table, such as Radar with Stacked, gives null.
			foreach (ChartTypeCommand map in typeCommandMap)
			{
				if (map.Type == type && map.SubType == subtype)
				{
					return new CommandID(DvChartUIContexts.ReportsUICommandsGroup, map.ID);
				}
			}
			return null;
		}

		private void DestroyChartData()
		{
			// Does nothing before the wrapper exists. Without a designer host the wrapper is kept;
			// otherwise each design chart series component is destroyed through the host and the
			// wrapper is dropped so ChartData rebuilds it.
			if (chartData == null)
				return;

			IDesignerHost host = GetDesignerHost();
			if (host == null)
				return;

			foreach (DesignChartSeries chartSeries in chartData)
				host.DestroyComponent(chartSeries);

			chartData = null;
		}

		internal bool IsDataSetCompatible(IDataSet dataSet)
		{
			// A null dataset is never compatible, and a chart without a dataset name accepts any
			// dataset. Otherwise names are compared case-insensitively in the current culture, so
			// Sales and SALES match.
			if (dataSet == null ||
				(ReportItem.DataSetName.Length > 0 && string.Compare(ReportItem.DataSetName, dataSet.Name, true, System.Globalization.CultureInfo.CurrentCulture) != 0))
			{
				return false;
			}
			return true;
		}

		internal void AddDataToValues(DataObjectNavigator obj)
		{
			ExpressionInfo dsValue, dsLabel;
			string fieldName, dataSetName;

			// GetFieldValue supplies the value expression, label and dataset name for the field;
			// the new static series uses the label and value and is appended at the end.
			dsValue = DesignerUtilities.GetFieldValue(ReportItem, obj, true, true, out dsLabel, out dataSetName, out fieldName);

			AddStaticSeries(-1, dsLabel, dsValue, dataSetName);
		}

		internal void AddDataToSeries(DataObjectNavigator obj)
		{
			ExpressionInfo dsValue;
			string dataSetName;
			ExpressionInfo dsLabel;
			string fieldName;

			// The returned value expression is used as the label, the grouping label and the group
			// expression of the new dynamic series, which gets a fresh grouping name and is
			// appended.
			dsValue = DesignerUtilities.GetFieldValue(ReportItem, obj, false, false, out dsLabel, out dataSetName, out fieldName);

			AddDynamicSeries(-1, dsValue, GetNewSeriesGroupingName(), dsValue, dataSetName);
		}

		internal void AddDataToCategories(DataObjectNavigator obj)
		{
			ExpressionInfo dsValue;
			string dataSetName;
			ExpressionInfo dsLabel;
			string fieldName;

			// Same as AddDataToSeries, but the field becomes a new category grouping with a fresh
			// category grouping name.
			dsValue = DesignerUtilities.GetFieldValue(ReportItem, obj, false, false, out dsLabel, out dataSetName, out fieldName);

			AddCategory(-1, dsValue, GetNewCategoriesGroupingName(), dsValue, dataSetName);
		}
		#endregion
	}

}

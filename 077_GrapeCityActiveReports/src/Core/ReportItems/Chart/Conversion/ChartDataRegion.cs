using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GrapeCity.Enterprise.Collections;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Legacy.Definition;
using GrapeCity.ActiveReports.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
	/// <summary>
	/// Represents the definition of a chart.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	internal class ChartRegion : DataRegion
	{
		/// <summary>
		/// Default font size of elements in a chart
		/// </summary>
		public static readonly ExpressionInfo DefaultFontSize = ExpressionInfo.FromString("8pt");

		/// <summary>
		/// Default padding of chart elements
		/// </summary>
		public static readonly int DefaultPadding = 2;


		/// <summary>
		/// Whether to display types on the Chart Designer
		/// </summary>
		private bool _displayTypeSelector;

		/// <summary>
		/// The bar settings of the chart
		/// </summary>
		private BarSettings2 _bar = new BarSettings2();
		/// <summary>
		/// A footer defined by set of the chart footer
		/// </summary>
		private ChartTitleBlock _footer = new ChartTitleBlock();

		/// <summary>
		/// A header defined by set of the chart header
		/// </summary>
		private ChartTitleBlock _header = new ChartTitleBlock();
		/// <summary>
		/// A legend defined by set of the chart legend
		/// </summary>
		private LegendSettings _legend = new LegendSettings();
		/// <summary>
		/// The color palette in the chart
		/// </summary>
		private ChartPalette _palette = ChartPalette.Office;
		/// <summary>
		/// The collection of custom palette for the chart
		/// </summary>
		private IList<ExpressionInfo> _customPalette = new List<ExpressionInfo>();
		/// <summary>
		/// A plotArea defined by set of the chart plot area
		/// </summary>
		private PlotAreaSettings _plotArea = new PlotAreaSettings();

		/// <summary>
		/// The collection contains definitions of plots in a chart
		/// </summary>
		private readonly Collection<ChartPlot> _plots = new Collection<ChartPlot>();
		/// <summary>
		/// The accessible description of the chart
		/// </summary>
		private ExpressionInfo _accessibleDescription = ExpressionInfo.EmptyString;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartRegion" /> class.
		/// </summary>
		public ChartRegion()
		{
			// The constructor replaces the blocks from the field initializers through the factory
			// methods, so a chart always starts with a header and a footer. These blocks are
			// plain, with an empty title; their default look comes only from SetDefault.
			Header = CreateHeader();
			Footer = CreateFooter();
		}

		/// <summary>
		/// Creates a header of a chart
		/// </summary>
		/// <returns>An instance of <see cref="ChartTitleBlock"/>.</returns>
		public ChartTitleBlock CreateHeader()
		{
			return new ChartTitleBlock();
		}

		/// <summary>
		/// Creates a footer of a chart
		/// </summary>
		/// <returns>An instance of <see cref="ChartTitleBlock"/>.</returns>
		public ChartTitleBlock CreateFooter()
		{
			return new ChartTitleBlock();
		}

		/// <summary>
		/// Creates a legend with the specified name
		/// </summary>
		/// <param name="name">The name of the legend</param>
		/// <returns>An instance of <see cref="ChartLegend2"/>.</returns>
		public ChartLegend2 CreateLegend(string name)
		{
			// The name is not used: the legend returned is the same as the one from the overload
			// without parameters.
			return new ChartLegend2();
		}

		/// <summary>
		/// Creates a legend
		/// </summary>
		/// <returns>An instance of <see cref="ChartLegend2"/>.</returns>
		public ChartLegend2 CreateLegend()
		{
			return new ChartLegend2();
		}

		/// <summary>
		/// Creates a chart axis.
		/// </summary>
		/// <returns>An instance of ChartAxis class.</returns>
		public ChartAxis CreateAxis()
		{
			return new ChartAxis();
		}

		/// <summary>
		/// Restores the default look of the chart and all of its parts in place and returns this
		/// instance, so a new chart can be created and reset in one expression. Calling it again
		/// resets any user changes to the same values.
		/// </summary>
		public ChartRegion SetDefault()
		{
			// Copies each border side and the default from DefaultStyle one by one, so any side
			// set earlier is overwritten too. If a border side is ever added to Style, it needs
			// its own line here or it keeps its old value.
			Style.BackgroundColor = Style.DefaultStyle.BackgroundColor;
			Style.BorderColor.Default = Style.DefaultStyle.BorderColor.Default;
			Style.BorderColor.Left = Style.DefaultStyle.BorderColor.Left;
			Style.BorderColor.Right = Style.DefaultStyle.BorderColor.Right;
			Style.BorderColor.Top = Style.DefaultStyle.BorderColor.Top;
			Style.BorderColor.Bottom = Style.DefaultStyle.BorderColor.Bottom;
			Style.BorderStyle.Default = Style.DefaultStyle.BorderStyle.Default;
			Style.BorderStyle.Left = Style.DefaultStyle.BorderStyle.Left;
			Style.BorderStyle.Right = Style.DefaultStyle.BorderStyle.Right;
			Style.BorderStyle.Top = Style.DefaultStyle.BorderStyle.Top;
			Style.BorderStyle.Bottom = Style.DefaultStyle.BorderStyle.Bottom;
			Style.BorderWidth.Default = Style.DefaultStyle.BorderWidth.Default;
			Style.BorderWidth.Left = Style.DefaultStyle.BorderWidth.Left;
			Style.BorderWidth.Right = Style.DefaultStyle.BorderWidth.Right;
			Style.BorderWidth.Top = Style.DefaultStyle.BorderWidth.Top;
			Style.BorderWidth.Bottom = Style.DefaultStyle.BorderWidth.Bottom;
			// The region font is the shared 8pt expression rather than the DefaultStyle value, so
			// chart text stays small by default whatever DefaultStyle holds.
			Style.FontSize = DefaultFontSize;

			// Each part resets its own defaults after the region's style, so fonts and paddings
			// set here on the region do not overwrite what the parts choose. Header and Footer use
			// different methods because their titles and paddings differ.
			PlotArea.SetDefault();
			Header.SetHeaderDefault();
			Footer.SetFooterDefault();
			Legend.SetDefault();
			// The null-conditional is never needed for the shown getter, because Plots returns a
			// readonly collection created with the instance. An empty collection runs no plot
			// reset, and only plots already added at this point are reset.
			Plots?.ForEach(p => p.SetDefault());
			return this;
		}

		/// <summary>
		/// Gets or sets the bar defined in the chart.
		/// </summary>
		/// <value>An instance of <see cref="BarSettings2"/> class.</value>
		public BarSettings2 Bar
		{
			get { return _bar; }
			set { _bar = value; }
		}

		/// <summary>
		/// Gets or sets the text area of chart footer.
		/// </summary>
		/// <value>An instance of <see cref="ChartTitleBlock"/> class.</value>
		public ChartTitleBlock Footer
		{
			get { return _footer; }
			set { _footer = value; }
		}

		/// <summary>
		/// Gets or sets the text area of chart header.
		/// </summary>
		/// <value>An instance of <see cref="ChartTitleBlock"/> class.</value>
		public ChartTitleBlock Header
		{
			get { return _header; }
			set { _header = value; }
		}

		/// <summary>
		/// Gets or sets the legend defined by the chart.
		/// </summary>
		/// <value>An instance of <see cref="LegendSettings"/> class.</value>
		public LegendSettings Legend
		{
			get { return _legend; }
			set { _legend = value; }
		}

		/// <summary>
		/// Gets or sets the pre-defined color palette to use for the chart.
		/// </summary>
		/// <value>One of <see cref="ChartPalette" /></value>
		public ChartPalette Palette
		{
			get { return _palette; }
			set { _palette = value; }
		}

		/// <summary>
		/// Gets the list of custom colors used to generate the chart.
		/// </summary>
		/// <value>A list of <see cref="ExpressionInfo">color expressions</see> that is used to generate the chart. The default value is an empty list.</value>
		public IList<ExpressionInfo> CustomPalette
		{
			get { return _customPalette; }
			// The setter is private, so callers change the custom colors through the list itself.
			// The list starts empty, and an empty list adds no custom colors.
			private set { _customPalette = value; }
		}

		/// <summary>
		/// Gets or sets the plot area of a chart.
		/// </summary>
		/// <value>An instance of <see cref="PlotAreaSettings"/> class.</value>
		public PlotAreaSettings PlotArea
		{
			get { return _plotArea; }
			set { _plotArea = value; }
		}

		/// <summary>
		/// Whether to display types on the Chart Designer; a plain flag, false unless set.
		/// </summary>
		public bool DisplayTypeSelector
		{
			get { return _displayTypeSelector; }
			set { _displayTypeSelector = value; }
		}

		/// <summary>
		/// Collection of Plot objects which contain data for the plot on the data region's plot area
		/// </summary>
		/// <value>
		/// Collection of Plot objects
		/// </value>
		public Collection<ChartPlot> Plots
		{
			// Read-only reference: the collection is created once with the chart and is never
			// replaced, so code holding it always sees the current plots.
			get { return _plots; }
		}

		/// <summary>
		/// Specifies the child scopes of this instance.
		/// </summary>
		public override IEnumerable ChildScopes => Array.Empty<IScopeDefinition>();

		/// <summary>
		/// Specifies the report items in the scope of this instance.
		/// </summary>
		public override IEnumerable ReportItemsInScope => Array.Empty<ReportItem>();

		/// <summary>
		/// Gets or sets the accessible description of the chart.
		/// </summary>
		/// <value>An <see cref="ExpressionInfo"/> value.</value>
		public ExpressionInfo AccessibleDescription
		{
			get { return _accessibleDescription; }
			set { _accessibleDescription = value; }
		}
	}

	/// <summary>
	/// Represents header and footer elements.
	/// </summary>
	internal class ChartTitleBlock
	{
		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public ExpressionInfo Title { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Returns the same expression as Title; it is an internal alias with no separate storage.
		/// </summary>
		internal ExpressionInfo TitleInfo => Title;

		/// <summary>
		/// Sets the header default.
		/// </summary>
		/// <returns>A modified chart text area</returns>
		/// <exclude />
		public ChartTitleBlock SetHeaderDefault()
		{
			// The header title is a literal expression, not a localized resource, so every new
			// chart starts with this exact text.
			Title = (ExpressionInfo)"Chart title";
			// Header padding uses the order passed to SetPaddings, and only the third value is
			// doubled: with DefaultPadding 2 the values are 2, 2, 4, 2, so one side of the header
			// gets twice the space of the others.
			ChartStyleHelper.SetPaddings(Style, ChartRegion.DefaultPadding, ChartRegion.DefaultPadding, ChartRegion.DefaultPadding * 2, ChartRegion.DefaultPadding);
			Style.FontSize = ChartRegion.DefaultFontSize;
			TextStyle.FontSize = ChartRegion.DefaultFontSize;
			return this;
		}

		/// <summary>
		/// Sets the footer default.
		/// </summary>
		/// <returns>A modified chart text area</returns>
		/// <exclude />
		public ChartTitleBlock SetFooterDefault()
		{
			// The footer title is reset to an empty expression, so a default chart shows only the
			// header text; the footer block and its padding still exist.
			Title = (ExpressionInfo)string.Empty;
			// Footer padding mirrors the header but doubles the fourth value instead of the third:
			// with DefaultPadding 2 the values are 2, 2, 2, 4. Keep the two orders in step if
			// SetPaddings changes its parameter order.
			ChartStyleHelper.SetPaddings(Style, ChartRegion.DefaultPadding, ChartRegion.DefaultPadding, ChartRegion.DefaultPadding, ChartRegion.DefaultPadding * 2);
			Style.FontSize = ChartRegion.DefaultFontSize;
			TextStyle.FontSize = ChartRegion.DefaultFontSize;
			return this;
		}

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public double? Height { get; set; }

		/// <summary>
		/// Gets or sets the h align.
		/// </summary>
		/// <value>The h align.</value>
		public HAlign HAlign { get; set; }

		/// <summary>
		/// Gets or sets the v align.
		/// </summary>
		/// <value>The v align.</value>
		public VAlign VAlign { get; set; } = VAlign.Middle;

		/// <summary>
		/// Gets or sets the text style.
		/// </summary>
		/// <value>The text style.</value>
		public Style TextStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		/// <value>The style.</value>
		public Style Style { get; set; } = new Style();
	}

	/// <summary>
	/// Class describes one chart axis.
	/// </summary>
	internal class ChartAxis
	{
		#region ChartAxis properties

		/// <summary>
		/// If the AxisType value is Value gets or sets the maximum value of the axis.
		/// </summary>
		/// <value>The max.</value>
		public ExpressionInfo Max { get; set; }

		/// <summary>
		/// If the AxisType value is Value gets or sets the minimum value of the axis.
		/// </summary>
		/// <value>The min.</value>
		public ExpressionInfo Min { get; set; }

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public double? MaxHeight { get; set; } = 1;

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public double? MaxWidth { get; set; } = 1;

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>The height.</value>
		public double? Height { get; set; }

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public double? Width { get; set; }

		/// <summary>
		/// If true the axis line is going to be drawn, otherwise false.
		/// </summary>
		/// <value><c>true</c> if [axis line]; otherwise, <c>false</c>.</value>
		public bool AxisLine { get; set; } = true;

		/// <summary>
		/// The specified format string, such as the C format string to be used with the labels.
		/// </summary>
		/// <value>The format.</value>
		[DefaultValue(typeof(ExpressionInfo), "")]
		public ExpressionInfo Format { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Gets or sets the label angle.
		/// </summary>
		/// <value>The label angle.</value>
		public int LabelAngle { get; set; }

		/// <summary>
		/// Gets or sets the label style.
		/// </summary>
		/// <value>The label style.</value>
		public Style LabelStyle { get; set; } = new Style();

		/// <summary>
		/// If true the labels are going to be drawn, otherwise false.
		/// </summary>
		/// <value><c>true</c> if labels; otherwise, <c>false</c>.</value>
		public bool Labels { get; set; } = true;

		/// <summary>
		/// Gets or sets the line style.
		/// </summary>
		/// <value>The line style.</value>
		public Style LineStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the log base.
		/// </summary>
		/// <value>The log base.</value>
		public double LogBase { get; set; } = 10;

		/// <summary>
		/// If true the major grid lines of the axis are going to be drawn, otherwise false.
		/// </summary>
		/// <value><c>true</c> if [major grid]; otherwise, <c>false</c>.</value>
		public bool MajorGrid { get; set; }

		/// <summary>
		/// Gets or sets the major grid style.
		/// </summary>
		/// <value>The major grid style.</value>
		public Style MajorGridStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the size of the major tick.
		/// </summary>
		/// <value>The size of the major tick.</value>
		public ExpressionInfo MajorTickSize { get; set; } = (ExpressionInfo)"4pt";

		/// <summary>
		/// Gets or sets the major tick style.
		/// </summary>
		/// <value>The major tick style.</value>
		public Style MajorTickStyle { get; set; } = new Style();


		/// <summary>
		/// Gets or sets the location of the major tick marks.
		/// </summary>
		/// <value>The major ticks.</value>
		public TickMark MajorTicks { get; set; } = TickMark.Outside;

		/// <summary>
		/// Gets or sets the major unit.
		/// </summary>
		/// <value>The major unit.</value>
		public ExpressionInfo MajorUnit { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// If true the minor grid lines of the axis are going to be drawn, otherwise false.
		/// </summary>
		/// <value><c>true</c> if [minor grid]; otherwise, <c>false</c>.</value>
		public bool MinorGrid { get; set; }

		/// <summary>
		/// Gets or sets the minor grid style.
		/// </summary>
		/// <value>The minor grid style.</value>
		public Style MinorGridStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the size of the minor tick.
		/// </summary>
		/// <value>The size of the minor tick.</value>
		public ExpressionInfo MinorTickSize { get; set; } = (ExpressionInfo)"2pt";

		/// <summary>
		/// Gets or sets the minor tick style.
		/// </summary>
		/// <value>The minor tick style.</value>
		public Style MinorTickStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the location of the minor tick marks.
		/// </summary>
		/// <value>The minor ticks.</value>
		public TickMark MinorTicks { get; set; } = TickMark.Outside;

		/// <summary>
		/// Gets or sets the minor unit.
		/// </summary>
		/// <value>The minor unit.</value>
		public ExpressionInfo MinorUnit { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Gets or sets the origin.
		/// </summary>
		/// <value>The origin.</value>
		public ExpressionInfo Origin { get; set; }

		/// <summary>
		/// Gets or sets the OverlappingLabels value, which indicates whether offset labels are drawn on two lines.
		/// </summary>
		/// <value>The overlapping labels.</value>
		public AxisOverlappingLabels OverlappingLabels { get; set; }

		/// <summary>
		/// Gets the list of plot names that are associated with the axis.
		/// </summary>
		/// <value>The plot names.</value>
		public Collection<string> Plots { get; set; } = new Collection<string>();

		/// <summary>
		/// Gets or sets the position of the axis.
		/// </summary>
		/// <value>The position.</value>
		public AxisPosition Position { get; set; } = AxisPosition.Near;

		/// <summary>
		/// If true the axis scale is going to be reversed, otherwise false.
		/// </summary>
		/// <value><c>true</c> if reversed; otherwise, <c>false</c>.</value>
		public bool Reversed { get; set; }

		/// <summary>
		/// Gets or sets the scale type.
		/// </summary>
		/// <value>The scale.</value>
		public ValueScaleType Scale { get; set; }

		/// <summary>
		/// Gets or sets the style.
		/// </summary>
		/// <value>The style.</value>
		public Style Style { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the text style.
		/// </summary>
		/// <value>The text style.</value>
		public Style TextStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public ExpressionInfo Title { get; set; } = ExpressionInfo.EmptyString;

		/// <summary>
		/// Returns the same expression as Title; it is an internal alias with no separate storage.
		/// </summary>
		internal ExpressionInfo TitleInfo => Title;

		/// <summary>
		/// Gets or sets the title style.
		/// </summary>
		/// <value>The title style.</value>
		public Style TitleStyle { get; set; } = new Style();

		/// <summary>
		/// Gets or sets the type of the axis.
		/// </summary>
		/// <value>The type.</value>
		public AxisType Type { get; set; }

		/// <summary>
		/// Gets or sets the date mode of the axis.
		/// </summary>
		/// <value>The date mode.</value>
		public AxisDateMode DateMode { get; set; }

		/// <summary>
		/// Starts as an empty expression rather than null, so readers can use it without a null
		/// check until someone assigns null.
		/// </summary>
		private ExpressionInfo _labelField = ExpressionInfo.EmptyString;
		/// <summary>
		/// Gets or sets the expression that will be used as label.
		/// </summary>
		/// <value>An expression that will be used as label</value>
		public ExpressionInfo LabelField { get => _labelField; set => _labelField = value; }

		/// <summary>
		/// Starts at one row of labels. Nothing here checks the range, so zero or negative values
		/// are stored as given.
		/// </summary>
		private int _labelRowCount = 1;
		/// <summary>
		/// Gets or sets the number of rows for coordinate axis labels.
		/// </summary>
		/// <value>The rows count of labels of coordinate axis.</value>
		public int LabelRowCount { get => _labelRowCount; set => _labelRowCount = value; }

		/// <summary>
		/// Gets or sets the number of rows for coordinate axis labels.
		/// </summary>
		/// <value>The rows count of labels of coordinate axis.</value>
		public int RowsCount { get => LabelRowCount; set => LabelRowCount = value; }
		#endregion

		/// <summary>
		/// Sets the default chart axis values.
		/// </summary>
		/// <returns>A modified <see cref="ChartAxis"/></returns>
		public ChartAxis SetDefault()
		{
			// Every axis style gets the same 8pt font, including line, grid and tick styles that
			// draw no text, so all axis parts agree if a style is later used for text.
			LineStyle.FontSize = ChartRegion.DefaultFontSize;
			LabelStyle.FontSize = ChartRegion.DefaultFontSize;

			MajorGridStyle.FontSize = ChartRegion.DefaultFontSize;
			MajorTickStyle.FontSize = ChartRegion.DefaultFontSize;

			MinorGridStyle.FontSize = ChartRegion.DefaultFontSize;
			MinorTickStyle.FontSize = ChartRegion.DefaultFontSize;

			Style.FontSize = ChartRegion.DefaultFontSize;
			TextStyle.FontSize = ChartRegion.DefaultFontSize;
			TitleStyle.FontSize = ChartRegion.DefaultFontSize;
			// Only the title style gets padding; the single-value overload is given DefaultPadding
			// (2) for every side, unlike the header and footer blocks, which double one side.
			ChartStyleHelper.SetPaddings(TitleStyle, ChartRegion.DefaultPadding);

			// Returns this instance so the reset can be chained when an axis is created, as with
			// ChartRegion.SetDefault.
			return this;
		}
	}
}

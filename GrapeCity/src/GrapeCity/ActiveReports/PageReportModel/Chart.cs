/*
 * Models a chart data region: its groupings, series data, axes, legend, title, palette, plot area
 * and reference line, with validation for the whole chart. The palette is stored as a name string
 * and exposed both as that string and as a parsed ChartPalette enum. GetExpressions collects
 * expressions from the base data region and several child objects into one null-free array.
 * Validate first counts static members in the series and category groupings to derive minimum
 * series and data-point counts. It then checks the scalar-axis and per-chart-type dimension rules,
 * and finally delegates to child components and to the base class.
 */
using GrapeCity.ActiveReports.Core.Rdl;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;
    /// <summary>
    /// Defines the chart data region of the report.
    /// </summary>
    [LocalizedDisplayName("ChartDisplayName")]
    [System.ComponentModel.ToolboxItem(false)]
    public sealed class Chart: DataRegion
    {
        /// <summary>
        /// Initial value of _chartPalette.
        /// </summary>
        internal const string DefaultPaletteName = "Default";

        private ChartType _chartType;

        private int? _pointWidth;

        private ChartSubtype _subType = ChartSubtype.Plain;


        /// <summary>
        /// This field, _categoryGroupings and _chartData have getter-only properties, so they stay
        /// non-null; Validate reads their Count without null checks.
        /// </summary>
        private SeriesGroupingCollection _seriesGroupings = new SeriesGroupingCollection();

        private CategoryGroupingCollection _categoryGroupings = new CategoryGroupingCollection();

        private ChartSeriesCollection _chartData = new ChartSeriesCollection();
        private Legend _legend = new Legend();
        private ValueCategoryAxis _categoryAxis = new ValueCategoryAxis();
        private ValueCategoryAxis _valueAxis = new ValueCategoryAxis();
        private Title _title = new Title();
        /// <summary>
        /// Kept as a string, so the ChartPalette string property can hold a name that is not a
        /// ChartPalette member; the Palette getter then maps such a name to ChartPalette.Default.
        /// </summary>
        private string _chartPalette = DefaultPaletteName;
        private ThreeDProperties _threeDProperties = new ThreeDProperties();
        private PlotArea _plotArea = new PlotArea();
        private DataElementOutput _chartElementOutput = DataElementOutput.Output;

        private PropertyCollection _properties = new PropertyCollection();
        private ReferenceLine _referenceLine = new ReferenceLine();
        /// <summary>
        /// Each color expression in this collection is checked by AddExpressionWarning at the end
        /// of Validate.
        /// </summary>
        private readonly CustomPaletteColorsCollection _colorsCollection = new CustomPaletteColorsCollection();

        public ExpressionInfo AccessibleDescription { get; set; } = ExpressionInfo.EmptyString;

        /// <summary>
        /// Filled with one axis by the constructor. GetExpressions and Validate do not read this
        /// list; they use the ValueAxis property instead.
        /// </summary>
        private readonly List<ValueCategoryAxis> _chartValueAxes = new List<ValueCategoryAxis>();

        public Chart()
        {
            // Every new chart starts with one visible value axis named "Y1" whose title caption is
            // "Axis Y1".
            ChartValueAxes.Add(new ValueCategoryAxis
            {
                Axis =
                    {
                        Name = "Y1",
                        Title = new ChartAxisTitle { Caption = "Axis Y1" },
                        Visible = true
                    }
            });
        }

        /// <summary>
        /// Gets or sets the chart type.
        /// </summary>
        public ChartType Type
        {
            get { return _chartType; }
            set
            {
                // The value is checked by ReportValidator.ValidateEnum before it is stored, so the
                // field changes only after that check returns.
                ReportValidator.ValidateEnum(value, typeof(ChartType));
                _chartType = value;
            }
        }

        /// <summary>
        /// Gets or sets the chart subtype.
        /// </summary>
        public ChartSubtype Subtype
        {
            get { return _subType; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(ChartSubtype));
                _subType = value;
            }
        }

        public SeriesGroupingCollection SeriesGroupings
        {
            get { return _seriesGroupings; }
        }

        public CategoryGroupingCollection CategoryGroupings
        {
            get { return _categoryGroupings; }
        }

        public ChartSeriesCollection ChartData
        {
            get { return _chartData; }
        }


        /// <summary>
        /// Gets or sets the legend object of the chart data region.
        /// </summary>
        public Legend Legend
        {
            get { return _legend; }
            set { _legend = value; }
        }

        /// <summary>
        /// Gets or sets the category axis of the chart data region.
        /// </summary>
        public ValueCategoryAxis CategoryAxis
        {
            get { return _categoryAxis; }
            set { _categoryAxis = value; }
        }

        /// <summary>
        /// Gets or sets the value axis of the chart data region.
        /// </summary>
        public ValueCategoryAxis ValueAxis
        {
            get { return _valueAxis; }
            set { _valueAxis = value; }
        }

        /// <summary>
        /// Gets or sets the Title of the chart data region.
        /// </summary>
        public Title Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Gets or sets the width of the data points.
        /// </summary>
        public int? PointWidth
        {
            get { return _pointWidth; }
            set
            {
                // The setter range is 0 to int.MaxValue. A null value means no point width is set,
                // and Validate skips its own check in that case.
                ReportValidator.ValidateInteger(value, 0, int.MaxValue);
                _pointWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the chart palette which is used for the chart data region.
        /// </summary>
        public ChartPalette Palette
        {
            get
            {
                try
                {
                    // Enum.Parse is case-sensitive here and throws on null or unknown names, which
                    // the catch turns into Default. For example, "NoSuchPalette" yields
                    // ChartPalette.Default. A numeric string such as "42" parses without throwing
                    // and gives (ChartPalette)42.
                    return (ChartPalette)Enum.Parse(typeof(ChartPalette), _chartPalette);
                }
                catch
                {
                    return GrapeCity.ActiveReports.PageReportModel.ChartPalette.Default;
                }
            }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(ChartPalette));
                // Stores the member name, so the ChartPalette string property reads back the same
                // name that Palette parses.
                _chartPalette = value.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the name of the chart palette of the chart data region.
        /// </summary>
        public string ChartPalette {
            get
            {
                return _chartPalette;
            }
            set
            {
                // Accepts any string, including null, without validation; Palette falls back to
                // Default when parsing fails.
                _chartPalette = value;
            }
        }

        public ThreeDProperties ThreeDProperties
        {
            get { return _threeDProperties; }
            set { _threeDProperties = value; }
        }

        public PlotArea PlotArea
        {
            get { return _plotArea; }
            set { _plotArea = value; }
        }

        /// <summary>
        /// Determines whether the chart data region appears in the instance data.
        /// </summary>
        public DataElementOutput ChartElementOutput
        {
            get { return _chartElementOutput; }
            set
            {
                ReportValidator.ValidateEnum(value, typeof(DataElementOutput));
                _chartElementOutput = value;
            }
        }

        /// <summary>
        /// Collection of user-defined properties for this chart.
        /// </summary>
        public PropertyCollection Properties
        {
            get { return _properties; }
        }

        public CustomPaletteColorsCollection ChartCustomPaletteColors
        {
            get { return _colorsCollection; }
        }

        /// <summary>
        /// Gets or sets the reference line of the chart.
        /// </summary>
        public ReferenceLine ReferenceLine
        {
            get { return _referenceLine; }
            set { _referenceLine = value; }
        }

        #region implement IScopeDefinition and IReportItemsContainer

        /// <summary>
        /// Gets child scopes that are defined by this report item.
        /// </summary>
        public override IEnumerable ChildScopes
        {
            // A chart exposes no child scopes, and each call returns a new empty array.
            get { return new IScopeDefinition[0]; }
        }

        /// <summary>
        /// Gets the report items defined within the scope of this report item.
        /// </summary>
        public override IEnumerable ReportItemsInScope
        {
            // A chart exposes no nested report items, and each call returns a new empty array.
            get { return new ReportItem[0]; }
        }

        #endregion

        /// <summary>
        /// Appends the base expressions first, then the chart title, legend style, each of the two
        /// axes (title, style, major and minor grid-line styles), plot-area style and reference
        /// line. Groupings, ChartData and ChartValueAxes are not walked here.
        /// </summary>
        public override ExpressionInfo[] GetExpressions()
        {
            List<ExpressionInfo> expressions = new List<ExpressionInfo>();
            expressions.AddRange(base.GetExpressions());
            extractExpressionsForTitle(this.Title, expressions);

            extractExpressionForStyle(this.Legend.Style, expressions);

            extractExpressionsForTitle(CategoryAxis.Axis.Title, expressions);
            extractExpressionForStyle(CategoryAxis.Axis.Style, expressions);
            extractExpressionForStyle(CategoryAxis.Axis.MajorGridLines.Style, expressions);
            extractExpressionForStyle(CategoryAxis.Axis.MinorGridLines.Style, expressions);

            extractExpressionsForTitle(ValueAxis.Axis.Title, expressions);
            extractExpressionForStyle(ValueAxis.Axis.Style, expressions);
            extractExpressionForStyle(ValueAxis.Axis.MajorGridLines.Style, expressions);
            extractExpressionForStyle(ValueAxis.Axis.MinorGridLines.Style, expressions);

            extractExpressionForStyle(this.PlotArea.Style, expressions);

            extractExpressionsForReferenceLine(this.ReferenceLine, expressions);

            // Title captions and the reference-line value can be null because their setters accept
            // any value, so nulls are dropped before the array is returned.
            return expressions.Where(x => x is not null).ToArray();
        }


        private void extractExpressionForStyle(Style style, List<ExpressionInfo> result)
        {
            // Calls GetExpressions through the IExpressionSource interface. A null style makes
            // this call throw, so every style passed in must be non-null.
            IExpressionSource expressionSource = style;
            result.AddRange(expressionSource.GetExpressions());
        }

        private void extractExpressionsForTitle(Title title, List<ExpressionInfo> result)
        {
            // The caption may be null; GetExpressions removes nulls at the end.
            result.Add(title.Caption);

            extractExpressionForStyle(title.Style, result);
        }

        private void extractExpressionsForReferenceLine(ReferenceLine referenceLine, List<ExpressionInfo> result)
        {
            // The reference-line value may be null; it is filtered out together with other nulls
            // at the end of GetExpressions.
            result.Add(referenceLine.Value);
            extractExpressionForStyle(referenceLine.Style, result);
        }

        /// <summary>
        /// Collects problems as entries instead of throwing; only a null context raises an
        /// exception.
        /// </summary>
        public override ValidationEntry[] Validate(ValidationContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof (context));
            }

            var entries = new ArrayList();

            // Validate PointWidth.
            if (this.PointWidth != null)
            {
                var pointWidth = this.PointWidth.Value;
                if (pointWidth < 0)
                {
                    // The message takes 1 and Int32.MaxValue, formatted with the invariant
                    // culture, as its range arguments.
                    var s = string.Format(AssemblyResources.Resources.ImageSizeInvalid, 1.ToString(CultureInfo.InvariantCulture),
                        Int32.MaxValue.ToString(CultureInfo.InvariantCulture));
                    entries.Add(new ValidationEntry(Severity.Error, s,
                        new InvalidOperationException(s), this));
                }
            }

            // Check that there is at least one series or category grouping defined.
            if (this.SeriesGroupings.Count == 0 && this.CategoryGroupings.Count == 0)
            {
                // A chart needs at least one series or category grouping; with none, this error is
                // added.
                string message = string.Format(AssemblyResources.Resources.MDXChartMustHaveAtLeastOneGrouping, this.Name);
                entries.Add(new ValidationEntry(Severity.Error, message, 
                    new InvalidOperationException(message), this));
            }

            // Validate Series Groupings
            int seriesCount = 0;
            // Each grouping is validated. The first one with static series sets seriesCount, and
            // every later grouping with static series adds an error without an exception object.
            // For example, groupings with 3 and then 2 static series give seriesCount 3 and one
            // error.
            foreach (SeriesGrouping sClause in this.SeriesGroupings)
            {
                entries.AddRange(sClause.Validate(context));

                // determine the minimum number of values required by examining
                // the number of static series defined.
                if (sClause.StaticSeries.Count > 0)
                {
                    if (seriesCount > 0)
                    {
                        string message = string.Format(AssemblyResources.Resources.MDXChartCannotHaveMultipleStaticSeriesDefinitions, this.Name);
                        entries.Add(new ValidationEntry(Severity.Error, message, this));
                    }
                    else
                        seriesCount = sClause.StaticSeries.Count;
                }
            }

            // Makes the minimum at least one. With only dynamic series, seriesCount goes from 0 to
            // 1, so one ChartSeries is still required.
            seriesCount = Math.Max(seriesCount, 1);

            // Validate Category Groupings
            int catCount = 0;
            // Same scheme as the series loop: the first grouping with static categories fixes
            // catCount, and any later one adds an error.
            foreach (CategoryGrouping cClause in this.CategoryGroupings)
            {
                entries.AddRange(cClause.Validate(context));

                // determine the minimum number of categories required by examining
                // the number of static categories defined.
                if (cClause.StaticCategories.Count > 0)
                {
                    if (catCount > 0)
                    {
                        string message = string.Format(AssemblyResources.Resources.MDXChartCannotHaveMultipleStaticCategoryDefinitions, this.Name);
                        entries.Add(new ValidationEntry(Severity.Error, message, this));
                    }
                    else
                        catCount = cClause.StaticCategories.Count;
                }
            }

            // With no static categories, each series must still have at least one data point.
            catCount = Math.Max(catCount, 1);

            // Validate ChartSeries
            if (this.ChartData.Count < seriesCount)
            {
                // For example, 3 static series but only 2 ChartSeries entries gives this error
                // once.
                string message = string.Format(AssemblyResources.Resources.MDXChartMustHaveTheSameNumberPointsInEachSeries, this.Name);
                entries.Add(new ValidationEntry(Severity.Error, message,
                    new InvalidOperationException(message), this));
            }

            // Each series is validated, then checked for having at least catCount data points.
            foreach (ChartSeries cs in this.ChartData)
            {
                entries.AddRange(cs.Validate(context));

                // check that the series has enough data points
                if (cs.DataPoints.Count < catCount)
                {
                    // One entry is added per short series. With catCount 4 and two series of 3
                    // points each, two identical errors result.
                    string message = string.Format(AssemblyResources.Resources.MDXChartMustHaveTheSameNumberPointsInEachSeries, this.Name);
                    entries.Add(new ValidationEntry(Severity.Error, message,
                        new InvalidOperationException(message), this));
                }
            }

            // Scalar charts require one dimensional data.  That is, there
            // can be only one static category, or exactly one dynamic category
            if (this.CategoryAxis.Axis.Scalar)
            {
                // Zero category groupings counts as scalar data. One grouping counts as scalar
                // only if it has no static categories and at most one group expression. More than
                // one grouping is never scalar.
                bool scalarData = true;
                if (this.CategoryGroupings.Count > 1)
                    scalarData = false;
                else if (this.CategoryGroupings.Count == 1)
                {
                    // DynamicCategories and its Grouping are dereferenced directly here, so both
                    // must be non-null when the category axis is scalar.
                    if (this.CategoryGroupings[0].StaticCategories.Count > 0 ||
                        this.CategoryGroupings[0].DynamicCategories.Grouping.GroupExpressions.Count > 1)
                        scalarData = false;
                }
                if (!scalarData)
                {
                    string message = string.Format(AssemblyResources.Resources.MDXChartNeedsOneDimensionalDataForScalar, this.Name);
                    entries.Add(new ValidationEntry(Severity.Error, message,
                        new InvalidOperationException(message), this));
                }
            }

            // indicates number of dimensions in each series.
            int dimensionCount = 1;
            // Sets the required values per data point: Bubble, Gantt and PointAndFigure need 2,
            // Stock HighLowClose needs 3, and Stock Candlestick or OpenHighLowClose need 4. Any
            // other Stock subtype and every other type need 1.
            if (Type == ChartType.Bubble || Type == ChartType.Gantt || Type == ChartType.PointAndFigure)
                dimensionCount = 2;
            else if (Type == ChartType.Stock && Subtype == ChartSubtype.HighLowClose)
                dimensionCount = 3;
            else if (Type == ChartType.Stock)
            {
                if (Subtype == ChartSubtype.Candlestick || Subtype == ChartSubtype.OpenHighLowClose)
                    dimensionCount = 4;
            }
            // Each data point that is short adds its own entry. A Bubble chart with 2 series of 5
            // single-value points yields 10 identical errors.
            foreach (ChartSeries cs in ChartData)
            {
                foreach (DataPoint dataPoint in cs.DataPoints)
                {
                    if (dataPoint.DataValues.Count < dimensionCount)
                    {
                        string message = string.Format(AssemblyResources.Resources.MDXChartRequiresMoreDimensionsInTheDataForChartType, this.Name);
                        entries.Add(new ValidationEntry(Severity.Error, message,
                            new InvalidOperationException(message), this));
                    }
                }
            }

            // Validate children
            if (this.ValueAxis != null)
                entries.AddRange(this.ValueAxis.Validate(context));
            // The axis, title, legend and plot-area setters accept null, so each child is
            // validated only when present.
            if (this.CategoryAxis != null)
                entries.AddRange(this.CategoryAxis.Validate(context));
            if (this.Title != null)
                entries.AddRange(this.Title.Validate(context));
            if (this.Legend != null)
                entries.AddRange(this.Legend.Validate(context));
            if (this.PlotArea != null)
                entries.AddRange(this.PlotArea.Validate(context));
            // Each custom palette color is checked through AddExpressionWarning with the
            // "InvalidHiddenExpression" key and the chart name, property name and color as message
            // arguments.
            foreach (ExpressionInfo colorItem in this.ChartCustomPaletteColors)
            {
                ReportComponentValidation.AddExpressionWarning(colorItem, entries, context, "InvalidHiddenExpression",
                    new object[] {Name, "ChartCustomPaletteColors", colorItem}, this);
            }

            // Base-class entries are added last, so chart-specific entries come first in the
            // result.
            entries.AddRange(base.Validate(context));
            return (ValidationEntry[])entries.ToArray(typeof(ValidationEntry));
        }

        /// <summary>
        /// Gets the collection of value axes of the chart.
        /// </summary>
        public List<ValueCategoryAxis> ChartValueAxes => _chartValueAxes;
    }
}

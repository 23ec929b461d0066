/*
 * Builds placeholder chart data points so a chart plot can be drawn in the designer without real
 * data. The constructor maps a flat series index onto a data series definition and a series-group
 * slot. It then wraps the definition's style, marker and label, and calls Initialize last, once
 * the plot and definition fields are set. Initialize builds stub series and category GroupInfo
 * chains and picks values from fixed tables offset by the minimum value. The shape of those values
 * depends on the plot type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.AppModel;
using GrapeCity.ActiveReports.Common;
using GrapeCity.ActiveReports.Core.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal class StubDataPoint : IPlotDataPoint
    {
        /// <summary>
        /// Top of the gauge scale, split evenly among data series for gauge values; also the 100
        /// that percentage values are subtracted from.
        /// </summary>
        private const int GaugeMaximumValue = 100;
        private const string SERIES_GROUPS_NAMES = "Series ";
        private IPlot _plot;
        private string _xformat;
        /// <summary>
        /// X values for stock-style plots; their five entries line up with the five columns of the
        /// value tables.
        /// </summary>
        private static readonly int[] StubXCategories = new[] { 10, 20, 30, 40, 50 };
        private static readonly string[] StubCategories = new[] { "A", "B", "C", "D", "E" };
        /// <summary>
        /// Each value table is a property, so every read builds a fresh array that already includes
        /// the current _yMin offset. Rows are value sets; columns are category indexes.
        /// </summary>
        private int[,] SeriesValues => new[,] {
            { _yMin + 75, _yMin + 87, _yMin + 81, _yMin + 80, _yMin + 53 },
            { _yMin + 45, _yMin + 10, _yMin + 36, _yMin + 49, _yMin + 40 }
        };
        /// <summary>
        /// Rows are read in pairs by series group: rows 0 and 1 for even group slots, rows 2 and 3
        /// for odd ones.
        /// </summary>
        private int[,] RangeSeriesValues => new[,] {
            { _yMin + 92, _yMin + 83, _yMin + 59, _yMin + 70, _yMin + 40 },
            { _yMin + 42, _yMin + 60, _yMin + 21, _yMin + 51, _yMin + 15 },
            { _yMin + 60, _yMin + 73, _yMin + 30, _yMin + 68, _yMin + 53 },
            { _yMin + 25, _yMin + 30, _yMin + 7, _yMin + 18, _yMin + 27 }
        };
        private int[,] GanttRangeSeriesValues => new[,] {
            { _yMin + 92, _yMin + 63, _yMin + 82, _yMin + 68, _yMin + 50 },
            { _yMin + 12, _yMin + 30, _yMin + 45, _yMin + 23, _yMin + 36 },
            { _yMin + 50, _yMin + 71, _yMin + 90, _yMin + 74, _yMin + 58 },
            { _yMin + 25, _yMin + 42,_yMin + 51, _yMin + 47, _yMin + 17 }
        };
        /// <summary>
        /// Has 16 columns, matching GetCategoriesCount for Candlestick, Ohlc and TimeChart plots.
        /// </summary>
        private int[,] CandleSeriesValues => new[,] {
            { _yMin + 75, _yMin + 87,_yMin + 81,_yMin + 80,_yMin + 53,_yMin + 98,_yMin + 63,_yMin + 77,_yMin + 85,_yMin + 80,_yMin + 64,_yMin + 67,_yMin + 60,_yMin + 76,_yMin + 90,_yMin + 99},
            { _yMin + 45, _yMin + 10, _yMin + 36, _yMin + 49, _yMin + 40,_yMin + 22,_yMin + 19,_yMin + 30,_yMin + 17,_yMin + 19,_yMin + 18,_yMin + 1,_yMin + 40,_yMin + 19,_yMin + 10,_yMin + 31},
            { _yMin + 67,_yMin + 35,_yMin + 56,_yMin + 60,_yMin + 44,_yMin + 67,_yMin + 50,_yMin + 48,_yMin + 46,_yMin + 40,_yMin + 50,_yMin + 48,_yMin + 49,_yMin + 62,_yMin + 67,_yMin + 43},
            { _yMin + 63,_yMin + 63,_yMin + 59,_yMin + 71,_yMin + 42,_yMin + 61,_yMin + 45,_yMin + 50,_yMin + 58,_yMin + 46,_yMin + 47,_yMin + 16,_yMin + 47,_yMin + 39,_yMin + 50,_yMin + 48}
        };
        private DataSeries _definition;
        private GroupInfo _categoryGroupInfo;
        private GroupInfo _seriesGroupInfo;
        private object[] _dataValues;
        private int _categoryIndex;
        private int _seriesGroupIndex;
        private int _seriesDefinitionIndex;
        private int _gaugeStep;
        private int _yMin;
        public DataElementOutput DataElementOutput => DataElementOutput.ContentsOnly;

        public string DataElementName => _definition.DataElementName;
        public object[] DataValues => _dataValues;
        public IAction Action => null;
        public IDataToolTip ToolTip => null;
        public IStyle Style { get; }
        public IMarker Marker { get; }
        public IDataLabel DataLabel { get; }
        public double Opacity => _definition.Opacity;
        public DataSeries DataSeriesDefinition => _definition;
        public GroupInfo CategoryGroupInfo => _categoryGroupInfo;
        public GroupInfo SeriesGroupInfo => _seriesGroupInfo;

        public StubDataPoint(IPlot plot, IExpressionEvaluatorService evaluatorService, int seriesIndex, int categoryIndex, string format, int minValue)
        {
            _yMin = minValue;
            _categoryIndex = categoryIndex;
            _seriesGroupIndex = 0;

            // Each series grouping gets two slots for a definition, so the flat index splits into
            // a definition part and a group part. With one grouping, the slot count is 2, and
            // seriesIndex 5 gives definition 2, group 1. With no groupings, the slot count becomes
            // 1 and the index is used as the definition index directly.
            int categoryStorageCount = plot.Definition.SeriesGroupings.Count * 2;
            categoryStorageCount = categoryStorageCount == 0 ? 1 : categoryStorageCount;
            if (categoryStorageCount > 1)
            {
                _seriesDefinitionIndex = seriesIndex / categoryStorageCount;
                _seriesGroupIndex = seriesIndex % categoryStorageCount;
            }
            else
            {
                _seriesDefinitionIndex = seriesIndex;
            }

            // Integer division: with 3 data series the step is 33, so gauge values are 100, 67 and
            // 34.
            _gaugeStep = GaugeMaximumValue / plot.Definition.DataSeries.Count;

            _definition = plot.Definition.DataSeries[_seriesDefinitionIndex];
            _plot = plot;
            _xformat = format;
            Style = new StubDataPointDesignStyle(_definition.Style, evaluatorService);
            Marker = new StubPointMarker(_definition, evaluatorService);
            DataLabel = new StubPointLabel(this, _definition, evaluatorService);
            Initialize();
        }

        /// <summary>
        /// Returns how many category indexes the value tables support for a plot type. Any larger
        /// index would fall outside the tables in GenerateValues and GetStubCategoryValue.
        /// </summary>
        public static int GetCategoriesCount(PlotType plotType)
        {
            if (plotType == PlotType.Candlestick || plotType == PlotType.Ohlc || plotType == PlotType.TimeChart)
                return 16;
            return 5;
        }

        /// <summary>
        /// Produces the category label for this point. Only the first sort of the first category
        /// grouping is checked; a descending sort walks the stub arrays from the end. For example,
        /// index 1 on a stock plot gives "20", or "40" when reversed.
        /// </summary>
        private string GetStubCategoryValue()
        {
            var firstGroup = _plot.Definition.CategoryGroupings.FirstOrDefault();
            var sortingDirection = firstGroup?.Sorting.FirstOrDefault()?.Direction;
            bool sortedReversed = sortingDirection == SortByDirection.Desc;
            switch (_plot.Definition.Type)
            {
                case PlotType.Stock:
                case PlotType.StockScaled:
                case PlotType.XStock:
                    if (!sortedReversed)
                        return StubXCategories[_categoryIndex].ToString();
                    else
                        return StubXCategories[StubXCategories.Length - 1 - _categoryIndex].ToString();
                case PlotType.TimeChart:
                case PlotType.Candlestick:
                case PlotType.Ohlc:
                    // Time-based plots use today's date shifted by the category index in days,
                    // forward or backward, formatted with the format passed to the constructor.
                    DateTime now;
                    if (!sortedReversed)
                    {
                        now = DateTime.Now;
                        now = now.AddDays(_categoryIndex);
                        return now.ToString(_xformat);
                    }
                    now = DateTime.Now;
                    now = now.AddDays(-_categoryIndex);
                    return now.ToString(_xformat);
                default:
                    if (!sortedReversed)
                        return StubCategories[_categoryIndex].ToString();
                    else
                        return StubCategories[StubCategories.Length - 1 - _categoryIndex].ToString();
            }
        }

        /// <summary>
        /// Links the groups into a chain: each group without a parent gets the next group in the
        /// list as its parent. Returns the head of the chain. The list must not be empty, because
        /// First throws on an empty list; both callers check the count first.
        /// </summary>
        private GroupInfo SetParentRelationships(List<GroupInfo> groups)
        {
            GroupInfo previousGroup = null;
            for (int i = 0; i < groups.Count; i++)
            {
                if (previousGroup != null && previousGroup.Parent == null)
                {
                    previousGroup.Parent = groups[i];
                }
                previousGroup = groups[i];
            }

            return groups.First();
        }

        /// <summary>
        /// Shapes the value array by plot type. The results come from the fields set in the
        /// constructor.
        /// </summary>
        private object[] GenerateValues(int categoryIndex, int seriesIndex)
        {
            switch (_plot.Definition.Type)
            {
                case PlotType.Area:
                case PlotType.Stock:
                case PlotType.StockScaled:
                case PlotType.Bubble:
                case PlotType.XStock:
                case PlotType.XYChart:
                    // XY-style plots without category groupings get an explicit x taken from
                    // StubXCategories, but only when every data series has more than one value.
                    // Otherwise they get two values from table rows 0 and 1.
                    if (_plot.Definition.CategoryGroupings.Count == 0)
                    {
                        if (_plot.Definition.DataSeries.All(x => x.Values.Count > 1))
                            return new object[] { StubXCategories[_categoryIndex], IsFormatPersentage ? PercentageValue(1) : DefaultValue(1) };
                    }
                    return new object[] { IsFormatPersentage ? PercentageValue(0) : DefaultValue(0), IsFormatPersentage ? PercentageValue(1) : DefaultValue(1) };
                case PlotType.Gantt:
                    // groupNumber alternates between 0 and 2, selecting a start/end row pair. Once
                    // the group slot reaches the row count, the multiplier grows. For example,
                    // slot 5 gives groupNumber 2 and multiplier 2.
                    int length = GanttRangeSeriesValues.GetLength(0);
                    var groupNumber = _seriesGroupIndex * 2 % length;
                    int multiplyer = _seriesGroupIndex < length ? 1 : _seriesGroupIndex - length + 1;
                    return new object[] { GanttRangeSeriesValues[groupNumber, _categoryIndex] * multiplyer, GanttRangeSeriesValues[groupNumber + 1, _categoryIndex] * multiplyer };
                case PlotType.RangeColumn:
                case PlotType.RangeSplineArea:
                case PlotType.RangeBar:
                    // Like Gantt, but the multiplier counts the definition index as well, and the
                    // whole value is scaled by definition index + 1. The row at groupNumber + 1 is
                    // returned first. For group 1, definition 0, category 0 and _yMin 0, the
                    // result is {25, 60}.
                    length = RangeSeriesValues.GetLength(0);
                    groupNumber = _seriesGroupIndex * 2 % length;
                    multiplyer = _seriesGroupIndex + _seriesDefinitionIndex >= length ? _seriesGroupIndex + _seriesDefinitionIndex - length + 1 : 1;
                    return new object[] { RangeSeriesValues[groupNumber + 1, _categoryIndex] * multiplyer * (_seriesDefinitionIndex + 1), RangeSeriesValues[groupNumber, _categoryIndex] * multiplyer * (_seriesDefinitionIndex + 1) };
                // Ohlc takes three of the four candle rows (0, 1 and 3); Candlestick and TimeChart
                // take all four. Each is scaled by group slot + 1.
                case PlotType.Ohlc:
                    return new object[] { CandleSeriesValues[0, _categoryIndex] * (_seriesGroupIndex + 1), CandleSeriesValues[1, _categoryIndex] * (_seriesGroupIndex + 1), CandleSeriesValues[3, _categoryIndex] * (_seriesGroupIndex + 1) };
                case PlotType.Candlestick:
                case PlotType.TimeChart:
                    return new object[] { CandleSeriesValues[0, _categoryIndex] * (_seriesGroupIndex + 1), CandleSeriesValues[1, _categoryIndex] * (_seriesGroupIndex + 1), CandleSeriesValues[2, _categoryIndex] * (_seriesGroupIndex + 1), CandleSeriesValues[3, _categoryIndex] * (_seriesGroupIndex + 1) };
                case PlotType.Pie:
                case PlotType.Doughnut:
                    // Integer division shrinks slices for later groups and definitions. For
                    // example, 75 / 2 / 1 gives 37.
                    return new object[] { SeriesValues[0, _categoryIndex] / (_seriesGroupIndex + 1) / (_seriesDefinitionIndex + 1) };
                case PlotType.Gauge:
                    // Gauge ignores the tables, so its value does not include _yMin.
                    return new object[] { GaugeMaximumValue - _gaugeStep * _seriesDefinitionIndex };
                default:
                    return IsFormatPersentage ? new object[] { PercentageValue(0) } : new object[] { DefaultValue(0) };
            }
        }

        private void Initialize()
        {
            UpdateSeriesGroupInfo();
            UpdateCategoryGroupInfo();
            // Values are generated after both group chains are built. They depend only on the
            // constructor fields.
            _dataValues = GenerateValues(_categoryIndex, _seriesGroupIndex);
        }

        /// <summary>
        /// For each category grouping whose first group expression is a non-empty expression, adds
        /// one GroupInfo. Its id and label are both the stub category value, so every qualifying
        /// level carries the same value. Groupings that fail the test are skipped.
        /// </summary>
        private void UpdateCategoryGroupInfo()
        {
            var categoryGroupInfoList = new List<GroupInfo>();
            var categoryDefinitionsList = _plot.Definition.CategoryGroupings?.ToList();
            for (int i = 0; i < categoryDefinitionsList.Count; i++)
            {
                var grouping = categoryDefinitionsList[i].Grouping;
                if (grouping.GroupExpressions.Count > 0 && grouping.GroupExpressions.First().IsExpression && !grouping.GroupExpressions.First().IsEmptyString)
                {
                    var groupExpression = new List<ExpressionInfo>();
                    var idValues = new List<string>();
                    var groupExpr = grouping.GroupExpressions.First();
                    string stubValue = GetStubCategoryValue();
                    idValues.Add(stubValue);
                    groupExpression.Add(groupExpr);
                    categoryGroupInfoList.Add(
                        new GroupInfo(groupExpression.ToArray(), idValues.ToArray())
                        {
                            LabelField = categoryDefinitionsList[i].Label,
                            LabelValue = stubValue
                        });
                }
            }

            _categoryGroupInfo = categoryGroupInfoList.Count > 0 ? SetParentRelationships(categoryGroupInfoList) : null;
        }

        /// <summary>
        /// Series groupings are walked in reverse, so the last grouping heads the parent chain. A
        /// grouping counts only if all of its group expressions are non-empty expressions.
        /// </summary>
        private void UpdateSeriesGroupInfo()
        {
            var seriesGroupInfoList = new List<GroupInfo>();
            var seriesDefinitionsList = _plot.Definition.SeriesGroupings?.Reverse().ToList();
            for (int i = 0; i < seriesDefinitionsList.Count; i++)
            {
                var grouping = seriesDefinitionsList[i].Grouping;
                if (grouping.GroupExpressions.Count > 0 && grouping.GroupExpressions.All(x => x.IsExpression && !x.IsEmptyString))
                {
                    var groupExpression = new List<ExpressionInfo>();
                    var idValues = new List<string>();
                    for (int j = 0; j < grouping.GroupExpressions.Count; j++)
                    {
                        var groupExpr = grouping.GroupExpressions[j];
                        // Ids count up from the group slot by grouping position. For example, slot
                        // 1 gives "Series 1" at i = 0 and "Series 2" at i = 1. Every expression
                        // within one grouping shares the same id.
                        string stubValue = SERIES_GROUPS_NAMES + (_seriesGroupIndex + i).ToString();
                        idValues.Add(stubValue);
                        groupExpression.Add(groupExpr);
                    }

                    seriesGroupInfoList.Add(new GroupInfo(groupExpression.ToArray(), idValues.ToArray()));
                }
            }

            _seriesGroupInfo = seriesGroupInfoList.Count > 0 ? SetParentRelationships(seriesGroupInfoList) : null;
        }

        /// <summary>
        /// A case-sensitive prefix test on the label format expression. It selects PercentageValue
        /// instead of DefaultValue.
        /// </summary>
        private bool IsFormatPersentage => _definition.Label.Style.Format.Expression.StartsWith("p");

        /// <summary>
        /// The denominator is the number of series groupings that have at least one expression.
        /// With none, the result is a flat 100. Otherwise an even (group + 1) × (definition + 1)
        /// returns the table value and an odd product returns 100 minus it, both divided by the
        /// denominator. For example, with one grouping, _yMin 0, row 0 and category 0: group 0
        /// gives 25 and group 1 gives 75.
        /// </summary>
        private object PercentageValue(int number)
        {
            int denominator = _plot.Definition.SeriesGroupings.Where(x => x.Grouping.GroupExpressions.Any(y => y.IsExpression)).Count();
            return denominator == 0 ? GaugeMaximumValue : ((_seriesGroupIndex + 1) * (_seriesDefinitionIndex + 1)) % 2 == 0
                ? SeriesValues[number, _categoryIndex] / denominator
                : (GaugeMaximumValue - SeriesValues[number, _categoryIndex]) / denominator;
        }

        /// <summary>
        /// Scales the table value by both slot positions. With _yMin 0, row 0, category 0, group 1
        /// and definition 2, the result is 75 × 2 × 3 = 450.
        /// </summary>
        private object DefaultValue(int number)
        {
            return SeriesValues[number, _categoryIndex] * (_seriesGroupIndex + 1) * (_seriesDefinitionIndex + 1);
        }
    }
}

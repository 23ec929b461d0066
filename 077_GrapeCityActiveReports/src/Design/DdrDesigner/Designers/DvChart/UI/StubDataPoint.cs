/*
 * Produces a placeholder chart data point for the designer preview, with made-up values and group
 * labels derived from a plot definition. The constructor splits a flat series index into a
 * data-series definition index and a series-group index, and builds the style, marker and label
 * wrappers. It then runs Initialize, which fills the series and category GroupInfo chains and
 * generates the values for the plot type. Values come from fixed tables shifted by yMin and scaled
 * by both indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
	internal class StubDataPoint : IPlotDataPoint
	{
		private const int GaugeMaximumValue = 100;
		private const string SERIES_GROUPS_NAMES = "Series ";
		private IPlot _plot;
		private string _xformat;
		private DataSeries _definition;
		private GroupInfo _categoryGroupInfo;
		private GroupInfo _seriesGroupInfo;
		private object[] _dataValues;
		private int _categoryIndex;
		private int _seriesGroupIndex;
		private int _seriesDefinitionIndex;
		private int _gaugeStep;
		private int _yMin;

		/// <summary>
		/// Rebuilt on every read and offset by _yMin. Rows are value slots and columns are the five
		/// stub categories.
		/// </summary>
		private int[,] SeriesValues
		{
			get
			{
				return new int[,]
				{
					{_yMin + 75, _yMin + 87, _yMin + 81, _yMin + 80, _yMin + 53},
					{_yMin + 45, _yMin + 10, _yMin + 36, _yMin + 49, _yMin + 40}
				};
			}
		}

		/// <summary>
		/// The range plot types read this table in row pairs: series group g uses row (2g mod 4)
		/// and the row after it.
		/// </summary>
		private int[,] RangeSeriesValues
		{
			get
			{
				return new int[,]
				{
					{_yMin + 92, _yMin + 83, _yMin + 59, _yMin + 70, _yMin + 40},
					{_yMin + 42, _yMin + 60, _yMin + 21, _yMin + 51, _yMin + 15},
					{_yMin + 60, _yMin + 73, _yMin + 30, _yMin + 68, _yMin + 53},
					{_yMin + 25, _yMin + 30, _yMin + 7, _yMin + 18, _yMin + 27}

				};
			}
		}

		private int[,] GanttRangeSeriesValues
		{
			get
			{
				return new int[,]
				{
					{_yMin + 92, _yMin + 63, _yMin + 82, _yMin + 68, _yMin + 50},
					{_yMin + 12, _yMin + 30, _yMin + 45, _yMin + 23, _yMin + 36},
					{_yMin + 50, _yMin + 71, _yMin + 90, _yMin + 74, _yMin + 58},
					{_yMin + 25, _yMin + 42, _yMin + 51, _yMin + 47, _yMin + 17}
				};
			}
		}

		/// <summary>
		/// Has sixteen columns, matching GetCategoriesCount for financial plots, and its rows feed
		/// the three or four values each such point carries.
		/// </summary>
		private int[,] CandleSeriesValues
		{
			get
			{
				return new int[,]
				{
					{
						_yMin + 75, _yMin + 87, _yMin + 81, _yMin + 80, _yMin + 53, _yMin + 98, _yMin + 63, _yMin + 77,
						_yMin + 85, _yMin + 80, _yMin + 64, _yMin + 67, _yMin + 60, _yMin + 76, _yMin + 90, _yMin + 99
					},
					{
						_yMin + 45, _yMin + 10, _yMin + 36, _yMin + 49, _yMin + 40, _yMin + 22, _yMin + 19, _yMin + 30,
						_yMin + 17, _yMin + 19, _yMin + 18, _yMin + 1, _yMin + 40, _yMin + 19, _yMin + 10, _yMin + 31
					},
					{
						_yMin + 67, _yMin + 35, _yMin + 56, _yMin + 60, _yMin + 44, _yMin + 67, _yMin + 50, _yMin + 48,
						_yMin + 46, _yMin + 40, _yMin + 50, _yMin + 48, _yMin + 49, _yMin + 62, _yMin + 67, _yMin + 43
					},
					{
						_yMin + 63, _yMin + 63, _yMin + 59, _yMin + 71, _yMin + 42, _yMin + 61, _yMin + 45, _yMin + 50,
						_yMin + 58, _yMin + 46, _yMin + 47, _yMin + 16, _yMin + 47, _yMin + 39, _yMin + 50, _yMin + 48
					}
				};
			}
		}

		/// <summary>
		/// Both arrays have five entries, so categoryIndex must be 0 to 4 for non-financial plots.
		/// </summary>
		private static readonly int[] StubXCategories = new[] {10, 20, 30, 40, 50};
		private static readonly string[] StubCategories = new[] {"A", "B", "C", "D", "E"};

		public DataElementOutput DataElementOutput => DataElementOutput.NoOutput;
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

		public StubDataPoint(IPlot plot, IExpressionEvaluatorService expressionEvaluatorService, int seriesIndex, int categoryIndex, string categoryXFormat, int yMinTest)
		{
			_yMin = yMinTest;
			_categoryIndex = categoryIndex;
			_seriesGroupIndex = 0;
			// Each series grouping accounts for two slots. For example, one grouping gives 2, so
			// seriesIndex 5 maps to definition 2 and group 1. With no groupings the count becomes
			// 1 and seriesIndex is the definition index.
			var definitionsCount = plot.Definition.SeriesGroupings.Count*2;
			definitionsCount = definitionsCount == 0 ? 1 : definitionsCount;
			if(definitionsCount > 1)
			{
				_seriesDefinitionIndex = seriesIndex/definitionsCount;
				_seriesGroupIndex = seriesIndex%definitionsCount;
			}
			else
			{
				_seriesDefinitionIndex = seriesIndex;
			}
			// Integer step between gauge values, for example 33 for three data series. The plot
			// needs at least one data series here.
			_gaugeStep = GaugeMaximumValue / plot.Definition.DataSeries.Count;
			_definition = plot.Definition.DataSeries[_seriesDefinitionIndex];
			_plot = plot;
			_xformat = categoryXFormat;
			Style = new StubDataPointDesignStyle(_definition.Style, expressionEvaluatorService);
			Marker = new StubPointMarker(_definition, expressionEvaluatorService);
			DataLabel = new StubPointLabel(this, _definition, expressionEvaluatorService);
			Initialize();
		}

		/// <summary>
		/// Tells callers how many stub categories to request: 16 for financial plots, whose table
		/// has 16 columns, and 5 for all other plots.
		/// </summary>
		public static int GetCategoriesCount(PlotType plotType)
		{
			if(plotType == PlotType.HighLowClose ||
				plotType == PlotType.HighLowOpenClose ||
				plotType == PlotType.Candlestick)
			{
				return 16;
			}
			return 5;
		}

		private string GetStubCategoryValue()
		{
			var firstGrouping = _plot.Definition.CategoryGroupings.FirstOrDefault();
			// Only the first sort of the first category grouping is checked. Descending reverses
			// the stub order, for example categoryIndex 0 yields "E" instead of "A".
			var isDesc = firstGrouping?.Sorting.FirstOrDefault()?.Direction == SortByDirection.Descending;
			switch(_plot.Definition.Type)
			{
				case PlotType.Scatter:
				case PlotType.Bubble:
				case PlotType.RadarScatter:
					return isDesc
						? StubXCategories[StubXCategories.Length - 1 - _categoryIndex].ToString()
						: StubXCategories[_categoryIndex].ToString();
				case PlotType.Candlestick:
				case PlotType.HighLowClose:
				case PlotType.HighLowOpenClose:
					// Financial plots use dates offset from today by categoryIndex days, counting
					// backwards when descending and formatted with categoryXFormat.
					return isDesc
						? DateTime.Now.AddDays(-_categoryIndex).ToString(_xformat)
						: DateTime.Now.AddDays(_categoryIndex).ToString(_xformat);
				default:
					return isDesc
						? StubCategories[StubCategories.Length - 1 - _categoryIndex].ToString()
						: StubCategories[_categoryIndex].ToString();
			}
		}

		private GroupInfo SetParentRelationships(List<GroupInfo> groupInfo)
		{
			// Makes each group the child of the next one, keeps any parent already set, and
			// returns the head of the chain. Callers pass only non-empty lists.
			GroupInfo prev = null;
			for(int i = 0; i < groupInfo.Count; i++)
			{
				if(prev != null && prev.Parent == null)
				{
					prev.Parent = groupInfo[i];
				}
				prev = groupInfo[i];
			}
			return groupInfo.First();
		}

		private object[] GenerateValues(int categoryIndex, int seriesGroupIndex)
		{
			switch(_plot.Definition.Type)
			{
				case PlotType.Line:
				case PlotType.Scatter:
				case PlotType.Bubble:
				case PlotType.RadarBubble:
				case PlotType.RadarScatter:
				case PlotType.RadarLine:
					if(_plot.Definition.CategoryGroupings.Count == 0)
					{
						// With no category grouping and every data series holding more than one
						// value, the point gets the stub X value plus a Y value. Otherwise it gets
						// Y values from rows 0 and 1.
						return _plot.Definition.DataSeries.All(i => i.Values.Count > 1) ? new object[] { StubXCategories[categoryIndex], IsFormatPersentage ? PercentageValue(1) : DefaultValue(1) } : new object[] { IsFormatPersentage ? PercentageValue(0) : DefaultValue(0), IsFormatPersentage ? PercentageValue(1) : DefaultValue(1) };
					}
					return new object[] {IsFormatPersentage ? PercentageValue(0) : DefaultValue(0), IsFormatPersentage ? PercentageValue(1) : DefaultValue(1)};
				case PlotType.Gantt:
					var seriesCountGantt = GanttRangeSeriesValues.GetLength(0);
					// For example, group 1 reads rows 2 and 3 with multiplier 1, and group 5 reads
					// the same rows (10 mod 4 is 2) with multiplier 5 - 4 + 1 = 2.
					var seriesIndexGantt = seriesGroupIndex*2%seriesCountGantt;
					var seriesYearIndexGantt = seriesGroupIndex < seriesCountGantt ? 1 : seriesGroupIndex - seriesCountGantt + 1;
					return new object[] { GanttRangeSeriesValues[seriesIndexGantt, categoryIndex] * seriesYearIndexGantt, GanttRangeSeriesValues[seriesIndexGantt + 1, categoryIndex] * seriesYearIndexGantt };
				case PlotType.RangeArea:
				case PlotType.RangeBar:
				case PlotType.RangeColumn:
					var seriesCount = RangeSeriesValues.GetLength(0);
					var seriesIndex = seriesGroupIndex*2%seriesCount;
					// The multiplier grows once group plus definition index reaches the row count,
					// and the result is also scaled by definition index plus one. The first value
					// comes from the second row of the pair.
					var seriesYearIndex = seriesGroupIndex + _seriesDefinitionIndex < seriesCount ? 1 : (seriesGroupIndex + _seriesDefinitionIndex) - seriesCount + 1;
					return new object[] { RangeSeriesValues[seriesIndex + 1, categoryIndex] * seriesYearIndex * (_seriesDefinitionIndex + 1), RangeSeriesValues[seriesIndex, categoryIndex] * seriesYearIndex * (_seriesDefinitionIndex + 1) };
				case PlotType.HighLowClose:
					// Uses rows 0, 1 and 3, each scaled by series group index plus one. The
					// candlestick case below adds row 2.
					return new object[] { CandleSeriesValues[0, categoryIndex] * (seriesGroupIndex + 1), CandleSeriesValues[1, categoryIndex] * (seriesGroupIndex + 1), CandleSeriesValues[3, categoryIndex] * (seriesGroupIndex + 1) };
				case PlotType.Candlestick:
				case PlotType.HighLowOpenClose:
					return new object[] { CandleSeriesValues[0, categoryIndex] * (seriesGroupIndex + 1), CandleSeriesValues[1, categoryIndex] * (seriesGroupIndex + 1), CandleSeriesValues[2, categoryIndex] * (seriesGroupIndex + 1), CandleSeriesValues[3, categoryIndex] * (seriesGroupIndex + 1) };
				case PlotType.Area:
				case PlotType.RadarArea:
					// Uses integer division. With _yMin 0, category 0, group 1 and definition 0
					// this gives 75 / 2 / 1 = 37.
					return new object[] { SeriesValues[0, categoryIndex] / (seriesGroupIndex + 1) / (_seriesDefinitionIndex + 1) };
				case PlotType.Gauge:
					// Each definition steps down from 100, for example 100, 67 and 34 for three
					// series.
					return new object[] { GaugeMaximumValue - _gaugeStep * _seriesDefinitionIndex};
				default:
					return IsFormatPersentage ? new object[] { PercentageValue(0) } : new object[] { DefaultValue(0) };
			}
		}

		private void Initialize()
		{
			UpdateSeriesGroupInfo();
			UpdateCategoryGroupInfo();
			_dataValues = GenerateValues(_categoryIndex, _seriesGroupIndex);
		}

		private void UpdateCategoryGroupInfo()
		{
			var groupInfo = new List<GroupInfo>();
			var groupings = _plot.Definition.CategoryGroupings?.ToList();
			for(int i = 0; i < groupings.Count; i++)
			{
				Grouping g = groupings[i].Grouping;
				// Only groupings whose first group expression is a non-empty expression produce a
				// GroupInfo, which carries the stub category value and the grouping's label.
				if(g.GroupExpressions.Count > 0 && g.GroupExpressions.First().IsExpression && !g.GroupExpressions.First().IsEmptyString)
				{
					List<ExpressionInfo> expressions = new List<ExpressionInfo>();
					List<string> values = new List<string>();
					var expr = g.GroupExpressions.First();
					var groupValue = GetStubCategoryValue();
					values.Add(groupValue);
					expressions.Add(expr);
					groupInfo.Add(new GroupInfo(expressions.ToArray(), values.ToArray()){LabelField = groupings[i].Label, LabelValue = groupValue});
				}
			}
			_categoryGroupInfo = groupInfo.Count > 0 ? SetParentRelationships(groupInfo) : null;
		}

		private void UpdateSeriesGroupInfo()
		{
			var groupInfo = new List<GroupInfo>();
			// Series groupings are taken in reverse, so the last defined grouping heads the chain
			// and each earlier one becomes its parent.
			var groupings = _plot.Definition.SeriesGroupings?.Reverse().ToList();
			for(int seriesN = 0; seriesN < groupings.Count; seriesN++)
			{
				Grouping g = groupings[seriesN].Grouping;
				if(g.GroupExpressions.Count > 0)
				{
					if(g.GroupExpressions.All(a => a.IsExpression && !a.IsEmptyString))
					{
						List<ExpressionInfo> expressions = new List<ExpressionInfo>();
						List<string> groupValues = new List<string>();
						for(int i = 0; i < g.GroupExpressions.Count; i++)
						{
							var expr = g.GroupExpressions[i];
							// Every expression of a grouping gets the same name. For example,
							// group index 1 in the second reversed grouping gives "Series 2".
							var groupValue = SERIES_GROUPS_NAMES + (_seriesGroupIndex+seriesN);
							groupValues.Add(groupValue);
							expressions.Add(expr);
						}
						groupInfo.Add(new GroupInfo(expressions.ToArray(), groupValues.ToArray()));
					}
				}
			}
			_seriesGroupInfo = groupInfo.Count > 0 ? SetParentRelationships(groupInfo) : null;
		}

		private bool IsFormatPersentage => _definition.Label.Style.Format.Expression.StartsWith("p");

		private object PercentageValue(int seriesDataIndex)
		{
			var seriesCount = _plot.Definition.SeriesGroupings.Where(d => d.Grouping.GroupExpressions.Any(b => b.IsExpression)).Count();
			// The count covers series groupings with any expression, and a count of zero gives
			// 100. An even (group+1)*(definition+1) takes the table value and an odd one its
			// complement to 100, then integer-divides by the count. For example, count 2, group 0,
			// definition 0, category 0 and _yMin 0 give (100 - 75) / 2 = 12.
			return seriesCount == 0 ? GaugeMaximumValue : ((_seriesGroupIndex + 1) * (_seriesDefinitionIndex + 1) % 2 == 0 ? SeriesValues[seriesDataIndex, _categoryIndex] / seriesCount : (GaugeMaximumValue - SeriesValues[seriesDataIndex, _categoryIndex]) / seriesCount);
		}

		private object DefaultValue(int seriesDataIndex)
		{
			// For example, _yMin 0, category 1, group 1 and definition 0 give 87 * 2 * 1 = 174.
			return SeriesValues[seriesDataIndex, _categoryIndex]*(_seriesGroupIndex + 1)*(_seriesDefinitionIndex + 1);
		}
	}
}

/*
 * Builds sample data rows for every plot of an IChart, so each plot has something to draw before
 * real data is bound. GetData walks the chart's plots and collects the field names each plot's
 * encodings bind: values, details, category, color, shape, size, sorting, text and tooltip. It
 * then fills dictionaries keyed by those names from the fixed tables below. Candlestick and
 * high-low-open-close plots, gauge plots and all other plots each take their own branch. Numbers
 * are rescaled to the axis Min/Max whenever those parse as floats. The Adjust helpers do that
 * rescaling through AdjustValue and return the table itself when no rescaling is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using IPlot = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IPlot;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	using ChartType = GrapeCity.ActiveReports.PageReportModel.ChartType;
	using AxisMode = GrapeCity.DataVisualization.Options.AxisMode;
	using AxisType = GrapeCity.DataVisualization.Options.AxisType;
	internal static class DvChartDesignTimeData
	{
		#region DesignTime data

		/// <summary>
		/// Axis range used when Min or Max is missing or does not parse as a float; the range and
		/// financial tables are laid out on this 0 to 100 scale, so their helpers return them
		/// unchanged when the range equals it.
		/// </summary>
		private const int DefaultMin = 0;
		private const int DefaultMax = 100;

		/// <summary>
		/// Eighteen base numbers on the 0 to 100 scale; the Scatter row count and the idx cycle in
		/// GetData are both tied to this length.
		/// </summary>
		private static readonly int[] stubValues = new[]
													   {
															 92, 83, 59, 68, 60, 73, 30, 51, 42,
															 65, 38, 70, 25, 5,	 7,	 89, 45, 51
													   };
		/// <summary>
		/// Sixteen upper/lower pairs for range plots; value items pick their number by the key
		/// "upper" or "lower", and a range plot asks for 15 rows, reading this table at the row
		/// number.
		/// </summary>
		private static readonly Dictionary<string, object>[] stubValuesForRange = new[]
				{
					new Dictionary<string, object> { ["upper"] = 92, ["lower"] = 42 },
					new Dictionary<string, object> { ["upper"] = 83, ["lower"] = 60 },
					new Dictionary<string, object> { ["upper"] = 59, ["lower"] = 21 },
					new Dictionary<string, object> { ["upper"] = 68, ["lower"] = 18 },
					new Dictionary<string, object> { ["upper"] = 60, ["lower"] = 25 },
					new Dictionary<string, object> { ["upper"] = 73, ["lower"] = 30 },
					new Dictionary<string, object> { ["upper"] = 30, ["lower"] = 7 },
					new Dictionary<string, object> { ["upper"] = 51, ["lower"] = 15 },
					new Dictionary<string, object> { ["upper"] = 42, ["lower"] = 0 },
					new Dictionary<string, object> { ["upper"] = 65, ["lower"] = 39 },
					new Dictionary<string, object> { ["upper"] = 38, ["lower"] = 05 },
					new Dictionary<string, object> { ["upper"] = 70, ["lower"] = 51 },
					new Dictionary<string, object> { ["upper"] = 25, ["lower"] = 60 },
					new Dictionary<string, object> { ["upper"] = 5, ["lower"] = 65 },
					new Dictionary<string, object> { ["upper"] = 7, ["lower"] = 70 },
					new Dictionary<string, object> { ["upper"] = 89, ["lower"] = 75 },
				};

		/// <summary>
		/// Sixteen high/low/open/close sets, one per row of a candlestick or high-low-open-close
		/// plot, which always gets exactly 16 rows.
		/// </summary>
		private static readonly Dictionary<string, object>[] stubValuesForFinancial = new[]
				{
					new Dictionary<string, object>{ ["high"] = 75, ["low"] = 44, ["open"] = 67, ["close"] = 63 },
					new Dictionary<string, object>{ ["high"] = 88, ["low"] = 10, ["open"] = 34, ["close"] = 63 },
					new Dictionary<string, object>{ ["high"] = 81, ["low"] = 36, ["open"] = 57, ["close"] = 59 },
					new Dictionary<string, object>{ ["high"] = 80, ["low"] = 48, ["open"] = 60, ["close"] = 71 },
					new Dictionary<string, object>{ ["high"] = 53, ["low"] = 40, ["open"] = 44, ["close"] = 43 },
					new Dictionary<string, object>{ ["high"] = 99, ["low"] = 22, ["open"] = 67, ["close"] = 62 },
					new Dictionary<string, object>{ ["high"] = 63, ["low"] = 19, ["open"] = 50, ["close"] = 45 },
					new Dictionary<string, object>{ ["high"] = 78, ["low"] = 30, ["open"] = 48, ["close"] = 50 },
					new Dictionary<string, object>{ ["high"] = 86, ["low"] = 17, ["open"] = 46, ["close"] = 58 },
					new Dictionary<string, object>{ ["high"] = 81, ["low"] = 19, ["open"] = 40, ["close"] = 47 },
					new Dictionary<string, object>{ ["high"] = 64, ["low"] = 17, ["open"] = 50, ["close"] = 47 },
					new Dictionary<string, object>{ ["high"] = 68, ["low"] = 1, ["open"] = 48, ["close"] = 16 },
					new Dictionary<string, object>{ ["high"] = 60, ["low"] = 41, ["open"] = 50, ["close"] = 47 },
					new Dictionary<string, object>{ ["high"] = 77, ["low"] = 19, ["open"] = 62, ["close"] = 38 },
					new Dictionary<string, object>{ ["high"] = 90, ["low"] = 10, ["open"] = 67, ["close"] = 50 },
					new Dictionary<string, object>{ ["high"] = 99, ["low"] = 32, ["open"] = 43, ["close"] = 48 },
				};

		/// <summary>
		/// Category labels handed out in turn; categoriesCount is at most 6, so the label index
		/// stays inside this array.
		/// </summary>
		private static readonly string[] stubCategory = {"A", "B", "C", "D", "E", "F"};
		#endregion

		/// <summary>
		/// Returns one flat list for all plots, each row a dictionary from a column name to a
		/// sample value; rows of later plots follow those of earlier ones.
		/// </summary>
		public static IReadOnlyList<object> GetData(GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart chart)
		{
			// Shared by all plots, but each branch assigns the bounds it reads from the plot's own
			// Y axis first, since float.TryParse always writes its out argument.
			float yMax = 100, yMin = 0;
			var result = new List<object>();
			foreach (var plot in chart.Plots)
			{
				// The Y axis is the first one that lists this plot by name; when none does, yAxis
				// is null, the as-string reads give null, TryParse fails and the bounds fall back
				// to the defaults.
				var yAxis = chart.PlotArea.Axes.FirstOrDefault(it => it.Type == GrapeCity.DataVisualization.Options.AxisType.Y && it.Plots.Contains(plot.Name));
				// Polygonal axes get six categories, others four; this sets both the row-group
				// size and how many of stubCategory's labels are used.
				var categoriesCount = plot.Config.AxisMode == GrapeCity.DataVisualization.Options.AxisMode.Polygonal ? 6 : 4;

				var sortingFields = new List<ExpressionInfo>();
				var valuesResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if(plot.Encodings.Values != null)
					valuesResult.AddRange(plot.Encodings.Values?.SelectMany(ei => ei.GetFieldItems()));

				var detailsResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if(plot.Encodings.Details != null)
				{
					// Only the first detail encoding and its first field item are used, so each
					// row gets at most one detail column; its sorting field, when set, joins the
					// category's.
					var detailItem = plot.Encodings.Details?.FirstOrDefault()?.GetFieldItems().FirstOrDefault();
					if (detailItem != null)
						detailsResult.Add(detailItem);
					if(plot.Encodings.Details?.FirstOrDefault()?.SortingField != null)
						sortingFields.Add(plot.Encodings.Details?.FirstOrDefault()?.SortingField);
				}

				var categoriesResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if (plot.Encodings.Category != null)
				{
					categoriesResult.AddRange(plot.Encodings.Category?.GetFieldItems());
					// The category's sorting field is added even when unset; empty-string
					// expressions are filtered out later when rows are filled.
					sortingFields.Add(plot.Encodings.Category.SortingField);
				}

				var colorResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if (plot.Encodings.Color != null)
					colorResult.AddRange(plot.Encodings.Color?.GetFieldItems());

				var shapeResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if (plot.Encodings.Shape != null)
					shapeResult.AddRange(plot.Encodings.Shape?.GetFieldItems());

				var sizeResult = new List<GrapeCity.ActiveReports.PageReportModel.DV.FieldItem>();
				if (plot.Encodings.Size != null)
					sizeResult.AddRange(plot.Encodings.Size?.GetFieldItems());

				var tooltipResult = new List<ExpressionInfo>();
				var textResult = new List<ExpressionInfo>();
				// Text labels come from the expressions the text template references plus each
				// Label-target text encoding, parsed from its first item's caption.
				textResult.AddRange(
					ChartRenderer.TemplateExpressions(plot.Config.Text.Template,
													  plot.Encodings)
								 .ToList());
				textResult.AddRange(
					plot.Encodings.Texts
						.Where(el => el.Target == GrapeCity.ActiveReports.PageReportModel.DV.TextEncodingTarget.Label)
						.Select(fk => ExpressionInfo.Parse(fk.Field.Items[0].Caption)));
				tooltipResult.AddRange(
					ChartRenderer.TemplateExpressions(plot.Config.Tooltip.Template,
													  plot.Encodings)
								 .ToList());
				// Tooltip-target encodings contribute their first item's Value expression
				// directly, unlike labels, which are parsed from the caption.
				tooltipResult.AddRange(
					plot.Encodings.Texts
						.Where(fy => fy.Target == GrapeCity.ActiveReports.PageReportModel.DV.TextEncodingTarget.ToolTip)
						.Select(@in => @in.Field.Items[0].Value));
				// Counters captured and advanced by the row lambdas below; they restart for every
				// plot. idx walks the sample tables, idDetail and idDetailCount number detail
				// groups, and idCategory picks labels.
				int idx = 0, idDetail = 0, idDetailCount = 0, idCategory = 0;

				if (plot.Type == GrapeCity.ActiveReports.PageReportModel.ChartType.Candlestick
					|| plot.Type == GrapeCity.ActiveReports.PageReportModel.ChartType.HighLowOpenClose)
				{
					var date = DateTime.Now;
					// Missing or unparsable bounds fall back to 0 and 100; for example Min "50"
					// and Max "150" give a step of 1, so a high of 75 becomes 125.
					yMin = float.TryParse(yAxis?.Min as string,
										  out yMin) ? yMin : DefaultMin;
					yMax = float.TryParse(yAxis?.Max as string,
										  out yMax) ? yMax : DefaultMax;
					var adjustedValues = AdjustValuesForFinancial(yMin, yMax);
					// String categories are used only when another plot, of another type and name,
					// binds a category with the same display name as one of this plot's; in that
					// case rows get labels from stubCategory, otherwise they get consecutive
					// dates.
					bool UseStringCategoryData = chart.Plots.Count > 1 && chart
							.Plots
							.Where(it => it.Type != GrapeCity.ActiveReports.PageReportModel.ChartType.Candlestick && it.Type != GrapeCity.ActiveReports.PageReportModel.ChartType.HighLowOpenClose && it.Name != plot.Name)
							.Any(it => it.Encodings.Category.GetFieldItems().Any(otherPlotCategories => categoriesResult.Any(by => by.Value.GetDisplayName() == otherPlotCategories.Value.GetDisplayName())));
					// Materializing the lazy Select into a list runs the lambdas at once and in
					// row order, which the captured date and idCategory counters rely on.
					result.AddRange(new List<object>(Enumerable.Range(0, 16)
															   .Select(scope =>
																		{
																			var dataEntry = new Dictionary<string, object>();

																			plot.Encodings.Values
																				.ForEach(it =>
																				{
																					// Only complex fields are filled: each item's key is
																					// matched against high/low/open/close, and the
																					// item's display name becomes the column holding
																					// that number.
																					if (!(it.Field is GrapeCity.ActiveReports.PageReportModel.DV.ComplexField field))
																						return;
																					field.Items.ForEach(a =>
																					{
																						if (adjustedValues[scope].ContainsKey(a.Key))
																							dataEntry[a.Value.Value.GetDisplayName()] = adjustedValues[scope][a.Key];
																					});
																				});
																			// Labels cycle A to F across all rows and category
																			// fields, wrapping after F; dates start at the
																			// current time and move one day per assignment.
																			if (UseStringCategoryData)
																				categoriesResult
																				.ForEach(it =>
																				{
																					dataEntry[it.Value.GetDisplayName()] = stubCategory[idCategory];
																					idCategory = stubCategory.Length - 1 == idCategory ? 0 : idCategory + 1;
																				});
																			else
																				categoriesResult
																					.ForEach(it =>
																					{
																						dataEntry[it.Value.GetDisplayName()] = date;
																						date = date.AddDays(1);
																					});

																			return dataEntry;
																		})
								));
				}
				else if (plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.Gauge)
				{
					// Gauge plots get one row, and the Y maximum is shared out evenly, so with Max
					// 100 and four value fields the values are 100, 75, 50 and 25.
					yMax = float.TryParse(yAxis?.Max as string, out yMax) ? yMax : DefaultMax;
					// With no value fields this float division gives infinity, but the loop below
					// then never runs and one empty row is added.
					var step = yMax / valuesResult.Count;
					var dataEntry = new Dictionary<string, object>();
					valuesResult.ForEach(it =>
					{
						var name = string.IsNullOrEmpty(it.Caption) ? it.Value.GetDisplayName() : it.Caption;
						// Repeated names keep their first value and do not use up a step.
						if (!dataEntry.ContainsKey(name))
						{
							dataEntry[name] = yMax;
							yMax = yMax - step;
						}
					});
					result.AddRange(new List<object>{dataEntry});
				}
				else
				{
					// Range plots take their values from stubValuesForRange by upper/lower key
					// instead of the per-field idx cycle.
					var isRange = plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RangeArea
						|| plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RangeBar
						|| plot.PlotChartType == GrapeCity.ActiveReports.PageReportModel.DV.PlotChartType.RangeColumn;
					// A stacked first detail encoding widens the default Y span from 100 to just
					// over 240 and switches the Y values to AdjustValuesForStacked.
					var isStackedYAxis = plot.Encodings.Details.FirstOrDefault()?.Group == GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding.DetailEncoding.GroupType.Stack;
					// The X range comes from the first X axis in the plot area, whichever plots it
					// lists.
					var xAxis = chart.PlotArea.Axes.FirstOrDefault(it => it.Type == GrapeCity.DataVisualization.Options.AxisType.X);
					var xParse = float.TryParse(xAxis?.Min as string, out float xMin);
					var xPrase = float.TryParse(xAxis?.Max as string, out float xMax);
					var yParse = float.TryParse(yAxis?.Min as string, out yMin);
					var yPrase = float.TryParse(yAxis?.Max as string, out yMax);
					float stackedYIncrement = isStackedYAxis ? 240.00002f : 100.0f;
					// Each missing bound is derived from the other. For example, only Max -50
					// gives yMin -150, and only Min 20 gives yMax 120 when not stacked. Only Min
					// -30 gives yMax 0. With neither bound set, the range is 0 to 100, or 0 to
					// about 240 when stacked.
					yMin = yParse ? yMin : yPrase && yMax <= 0 ? yMax - stackedYIncrement : DefaultMin;
					yMax = yPrase ? yMax : yParse ? yMin < 0 ? DefaultMin : yMin + stackedYIncrement : stackedYIncrement;

					// Scatter plots get 17 rows and range plots 15. Others get one row per value
					// field and category, and three per detail. One value, four categories and one
					// detail give 12 rows; no details give 0, which the Math.Max below raises to
					// categoriesCount.
					int count = plot.Type == GrapeCity.ActiveReports.PageReportModel.ChartType.Scatter
						? stubValues.Length - 1
						: isRange ? stubValuesForRange.Length - 1 : valuesResult
							.Count * categoriesCount * (detailsResult.Count * 3);
					// Each Y value becomes round(yMin + v * (yMax - yMin) / 100), so a range of 0
					// to 200 turns 92 into 184; the stacked variant divides the span by 240
					// instead.
					int[] yAdjustedStubValues = isStackedYAxis
						? AdjustValuesForStacked((yMax - yMin) / 240, yMin)
						: AdjustValues((yMax - yMin) / 100, yMin);
					// The X bounds are derived the same way as Y, always with a span of 100.
					xMin = xParse ? xMin : xPrase && xMax <= 0 ? xMax - 100 : DefaultMin;
					xMax = xPrase ? xMax : xParse ? xMin < 0 ? DefaultMin : xMin + 100 : 100;

					int[] xAdjustedStubValues = AdjustValues((xMax - xMin) / 100, xMin);

					// Materializing the lazy Select runs the lambdas in row order, which every
					// captured counter relies on.
					result.AddRange(new List<object>(Enumerable.Range(0, Math.Max(count, categoriesCount))
															   .Select(scope =>
																		{
																			var dataEntry = new Dictionary<string, object>();
																			// idDetail moves on at the fourth row of a category
																			// group, and idDetailCount restarts on each group's
																			// first row. With four categories and one detail,
																			// rows 0-2 get detail 0, rows 3-6 get 1, rows 7-10
																			// get 2 and row 11 wraps back to 0.
																			if (idDetailCount == 3 && detailsResult.Count > 0)
																				idDetail++;
																			if (scope % categoriesCount == 0)
																			{
																				idDetailCount = 0;
																			}

																			// Wraps after three detail numbers per detail field.
																			if (idDetail == 3 * detailsResult.Count)
																				idDetail = 0;

																			#region Encodings

																			if (isRange)
																			{
																				// The range table is rebuilt for every row and read
																				// at the row's index, which stays within its 16
																				// entries because range plots get 15 rows.
																				var adjustedValues = AdjustValuesForRange(yMin, yMax);

																				plot.Encodings.Values
																					.ForEach(it =>
																					{
																						if (!(it.Field is GrapeCity.ActiveReports.PageReportModel.DV.ComplexField field))
																							return;
																						field.Items.ForEach(a =>
																						{
																							if (adjustedValues[scope].ContainsKey(a.Key))
																								dataEntry[a.Value.Value.GetDisplayName()] = adjustedValues[scope][a.Key];
																						});
																					});
																			}
																			else
																				valuesResult
																					.ForEach(it =>
																					{
																						// A caption, when given, names the column instead of
																						// the display name, and a name already in the row is
																						// skipped without advancing idx.
																						var name = string.IsNullOrEmpty(
																								   it.Caption)
																							? it.Value.GetDisplayName()
																							: it.Caption;

																						if (!dataEntry.ContainsKey(name))
																						{
																							// Even values of the shared idx read the X table and
																							// odd ones read the Y table. With default axes, a
																							// single value field therefore gets 92 in row 0, 83
																							// in row 1, 59 in row 2, and so on.
																							dataEntry[name] = idx % 2 == 0 ? xAdjustedStubValues[idx % xAdjustedStubValues.Length] : yAdjustedStubValues[idx % yAdjustedStubValues.Length];
																							// idx runs 0 to 17 and then restarts, so the
																							// sequence carries on across fields and rows instead
																							// of restarting per row.
																							if (idx < stubValues.Length - 1)
																								idx++;
																							else idx = 0;
																						}
																					});

																			detailsResult.ForEach(it =>
																			{
																				var name = it.Value.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					// Detail columns hold "Detail" followed by the
																					// current group number, e.g. "Detail1".
																					dataEntry[name] = "Detail"+ idDetail;
																				}
																			});

																			categoriesResult.ForEach(it =>
																			{
																				// Labels run through the first categoriesCount
																				// entries of stubCategory (A-D, or A-F for polygonal
																				// axes), wrapping before an assignment would pass
																				// the end.
																				if (idCategory == categoriesCount)
																					idCategory = 0;
																				var name = it.Value.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					dataEntry[name] = stubCategory[idCategory];
																					idCategory++;
																				}
																			});

																			colorResult.ForEach(it =>
																			{
																				var name = it.Value.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					// Color and shape columns follow the detail group
																					// number, so rows of the same group share a color
																					// and shape value.
																					dataEntry[name] =
																						$"Color [{idDetail}]";
																				}
																			});
																			shapeResult.ForEach(it =>
																			{
																				var name = it.Value.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					dataEntry[name] =
																						$"Shape [{idDetail}]";
																				}
																			});

																			sizeResult.ForEach(it =>
																			{
																				var name = it.Value.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					// Size, sorting and new tooltip columns hold the idx
																					// reached after this row's value fields.
																					dataEntry[name] = idx;
																				}
																			});

																			sortingFields.Where(cd => !cd.IsEmptyString).ForEach(it =>
																			{
																				var name = it.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					dataEntry[name] = idx;
																				}
																			});

																			textResult.ForEach(it =>
																			{
																				var name = it.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					dataEntry[name] = idx;
																				}
																				else
																				{
																					// A text expression whose name is already a column,
																					// such as one bound to a value field, is overwritten
																					// with the detail number.
																					dataEntry[name] = idDetail;
																				}
																			});

																			tooltipResult.ForEach(it =>
																			{
																				var name = it.GetDisplayName();
																				if (!dataEntry.ContainsKey(name))
																				{
																					dataEntry[name] = idx;
																				}
																			});

																			#endregion


																			// Counted after the row is filled, so the check at
																			// the top of the next row sees how many rows this
																			// group already has.
																			idDetailCount++;
																			return dataEntry;
																		})
								));
				}
			}

			return result;
		}

		/// <summary>
		/// Maps each sample value v to round(b + v * a); with scale 1 and offset 0 it returns
		/// stubValues itself rather than a copy, so writing to the result would change the shared
		/// table.
		/// </summary>
		private static int[] AdjustValues(float a, float b)
		{
			if (a == 1 && b == 0)
			{
				return stubValues;
			}

			var result = new int[stubValues.Length];
			for (int i = 0; i < stubValues.Length; i++)
			{
				result[i] = AdjustValue(stubValues[i], a, b);
			}

			return result;
		}

		/// <summary>
		/// Same mapping as AdjustValues, but only the first four entries get the offset b and the
		/// rest are scaled only; with yMin 50 and a span of 240, just the first four are shifted up
		/// by 50.
		/// </summary>
		private static int[] AdjustValuesForStacked(float a, float b)
		{
			if (a == 1 && b == 0)
			{
				return stubValues;
			}

			var result = new int[stubValues.Length];
			for (int i = 0; i < stubValues.Length; i++)
			{
				result[i] = AdjustValue(stubValues[i], a, i < 4 ? b : 0);
			}

			return result;
		}

		/// <summary>
		/// Takes the axis minimum and maximum rather than a scale. step is (max - min) / 100, and
		/// each bound becomes round(min + v * step). For the default 0 to 100 range it returns the
		/// shared table itself.
		/// </summary>
		private static Dictionary<string, object>[] AdjustValuesForRange(float a, float b)
		{
			if (a == DefaultMin && b == DefaultMax)
			{
				return stubValuesForRange;
			}

			var result = new Dictionary<string, object>[stubValuesForRange.Length];
			float step = (b - a) / (DefaultMax - DefaultMin);
			for (int i = 0; i < stubValuesForRange.Length; i++)
			{
				var item = stubValuesForRange[i];

				result[i] = new Dictionary<string, object>
				{
					["upper"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["upper"]), step, a),
					["lower"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["lower"]), step,
									 a),
				};
			}

			return result;
		}

		/// <summary>
		/// Same mapping as AdjustValuesForRange, applied to all four prices of every entry.
		/// </summary>
		private static Dictionary<string, object>[] AdjustValuesForFinancial(float a, float b)
		{
			if (a == DefaultMin && b == DefaultMax)
			{
				return stubValuesForFinancial;
			}

			var result = new Dictionary<string, object>[stubValuesForFinancial.Length];
			float step = (b - a) / (DefaultMax - DefaultMin);
			for (int i = 0; i < stubValuesForFinancial.Length; i++)
			{
				var item = stubValuesForFinancial[i];

				result[i] = new Dictionary<string, object>
				{
					["high"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["high"]), step, a),
					["low"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["low"]), step,
									 a),
					["open"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["open"]), step,
									 a),
					["close"] = DvChartDesignTimeData
						.AdjustValue(Convert.ToSingle(item["close"]), step,
									 a),
				};
			}

			return result;
		}

		/// <summary>
		/// Math.Round without a mode rounds halves to the nearest even number, so 2.5 gives 2 and
		/// 3.5 gives 4.
		/// </summary>
		private static int AdjustValue(float val, float step, float min)
		{
			return (int)Math.Round(min + val * step);
		}

	}
}

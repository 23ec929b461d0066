/*
 * Generates placeholder rows so a chart can be previewed at design time without a data source.
 * GetData walks each plot of the chart, collects the fields bound by the plot's encodings, and
 * emits dictionaries keyed by those fields' names, filled from fixed stub tables. Financial plots,
 * bubble plots and all other plots take separate branches. The AdjustValue helpers rescale numeric
 * stubs into the plot's Y range, and in the general branch also its X range, when an axis gives
 * Min or Max as a parseable string. Rows of all plots go into one list in plot order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.ActiveReports.Design.Win.Internal;
using DataExpression = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal static class DvChartDesignTimeData
	{
		/// <summary>
		/// Pool of 18 numbers on a 0–100 scale, used for both X and Y values in the general branch.
		/// The adjust helpers return this same array when no scaling is needed, so it must not be
		/// written to.
		/// </summary>
		private static readonly int[] stubValues = { 92, 83, 59, 68, 60, 73, 30, 51, 42, 65, 38, 70, 25, 5, 7, 89, 45, 51 };

		private const int DefaultMin = 0;

		private const int DefaultMax = 100;

		/// <summary>
		/// Sixteen upper/lower pairs for range plots. Keys are matched against the item keys of a
		/// ComplexField value encoding, and rows are indexed by row number.
		/// </summary>
		private static readonly Dictionary<string, object>[] stubValuesForRange =
		{
			new Dictionary<string, object>{{"upper", 92}, {"lower", 42}},
			new Dictionary<string, object>{{"upper", 83}, {"lower", 60}},
			new Dictionary<string, object>{{"upper", 59}, {"lower", 21}},
			new Dictionary<string, object>{{"upper", 68}, {"lower", 18}},
			new Dictionary<string, object>{{"upper", 60}, {"lower", 25}},
			new Dictionary<string, object>{{"upper", 73}, {"lower", 30}},
			new Dictionary<string, object>{{"upper", 30}, {"lower", 7}},
			new Dictionary<string, object>{{"upper", 51}, {"lower", 15}},
			new Dictionary<string, object>{{"upper", 42}, {"lower", 0}},
			new Dictionary<string, object>{{"upper", 65}, {"lower", 39}},
			new Dictionary<string, object>{{"upper", 38}, {"lower", 5}},
			new Dictionary<string, object>{{"upper", 70}, {"lower", 51}},
			new Dictionary<string, object>{{"upper", 25}, {"lower", 60}},
			new Dictionary<string, object>{{"upper", 5}, {"lower", 65}},
			new Dictionary<string, object>{{"upper", 7}, {"lower", 70}},
			new Dictionary<string, object>{{"upper", 89}, {"lower", 75}}
		};

		/// <summary>
		/// Sixteen high/low/open/close rows on a 0–100 scale for HighLowOpenClose and Candlestick
		/// plots. The financial branch emits exactly one row per entry.
		/// </summary>
		private static readonly Dictionary<string, object>[] stubValuesForFinancial =
		{
			new Dictionary<string, object>{{$"high", 75}, {$"low", 44}, {$"open", 67}, {$"close", 63}},
			new Dictionary<string, object>{{$"high", 88}, {$"low", 10}, {$"open", 34}, {$"close", 63}},
			new Dictionary<string, object>{{$"high", 81}, {$"low", 36}, {$"open", 57}, {$"close", 59}},
			new Dictionary<string, object>{{$"high", 80}, {$"low", 48}, {$"open", 60}, {$"close", 71}},
			new Dictionary<string, object>{{$"high", 53}, {$"low", 40}, {$"open", 44}, {$"close", 43}},
			new Dictionary<string, object>{{$"high", 99}, {$"low", 22}, {$"open", 67}, {$"close", 62}},
			new Dictionary<string, object>{{$"high", 63}, {$"low", 19}, {$"open", 50}, {$"close", 45}},
			new Dictionary<string, object>{{$"high", 78}, {$"low", 30}, {$"open", 48}, {$"close", 50}},
			new Dictionary<string, object>{{$"high", 86}, {$"low", 17}, {$"open", 46}, {$"close", 58}},
			new Dictionary<string, object>{{$"high", 81}, {$"low", 19}, {$"open", 40}, {$"close", 47}},
			new Dictionary<string, object>{{$"high", 64}, {$"low", 17}, {$"open", 50}, {$"close", 47}},
			new Dictionary<string, object>{{$"high", 68}, {$"low", 1}, {$"open", 48}, {$"close", 16}},
			new Dictionary<string, object>{{$"high", 60}, {$"low", 41}, {$"open", 50}, {$"close", 47}},
			new Dictionary<string, object>{{$"high", 77}, {$"low", 19}, {$"open", 62}, {$"close", 38}},
			new Dictionary<string, object>{{$"high", 90}, {$"low", 10}, {$"open", 67}, {$"close", 50}},
			new Dictionary<string, object>{{$"high", 99}, {$"low", 32}, {$"open", 43}, {$"close", 48}}
		};

		/// <summary>
		/// The general branch uses only the first categoriesCount letters, which is four, or six in
		/// polygonal mode. Financial plots that share a category cycle through all six.
		/// </summary>
		private static readonly string[] stubCategory = { "A", "B", "C", "D", "E", "F" };

		/// <summary>
		/// Each returned row is an IDictionary&lt;string, object&gt; keyed by field display names,
		/// or by captions for value fields. yMin and yMax are reassigned in every branch for each
		/// plot.
		/// </summary>
		public static IReadOnlyList<object> GetData(IChart chart)
		{
			float yMin;
			float yMax;

			var result = new List<object>();
			foreach (var plot in chart.Plots)
			{
				// The Y axis is the one that lists this plot by name. When no axis does, yAxis is
				// null and the `as string` casts yield null, so TryParse fails and the defaults
				// apply.
				var yAxis = chart.PlotArea.Axes.FirstOrDefault(
					a => a.Type == AxisType.Y && a.Plots.Contains(plot.Name));
				const int defaultCategoriesCount = 4;
				// Polygonal axis mode gets six categories, otherwise four. This count also sets
				// the minimum row count in the general branch and the wrap point of the category
				// letters.
				var categoriesCount = plot.Config.AxisMode == AxisMode.Polygonal ? 6 : defaultCategoriesCount;

				// Sorting expressions collected here later receive stub values, so sort keys
				// resolve in the preview.
				var sortingFields = new List<DataExpression.ExpressionInfo>();

				var valuesResult = new List<FieldItem>();
				if (plot.Encodings.Values != null)
				{
					valuesResult.AddRange(plot.Encodings.Values?.SelectMany(x => x.GetFieldItems()));
				}

				var detailsResult = new List<FieldItem>();
				if (plot.Encodings.Details != null)
				{
					// Only the first detail encoding and its first field item are used.
					var detail = plot.Encodings.Details?.FirstOrDefault()?.GetFieldItems().FirstOrDefault();
					if (detail is not null)
					{
						detailsResult.Add(detail);
					}
					if (plot.Encodings.Details?.FirstOrDefault()?.SortingField != null)
					{
						sortingFields.Add(plot.Encodings.Details?.FirstOrDefault()?.SortingField);
					}
				}

				var categoriesResult = new List<FieldItem>();
				if (plot.Encodings.Category is not null)
				{
					categoriesResult.AddRange(plot.Encodings.Category?.GetFieldItems());
					sortingFields.Add(plot.Encodings.Category.SortingField);
				}

				var colorResult = new List<FieldItem>();
				if (plot.Encodings.Color is not null)
				{
					colorResult.AddRange(plot.Encodings.Color?.GetFieldItems());
				}

				var shapeResult = new List<FieldItem>();
				if (plot.Encodings.Shape is not null)
				{
					shapeResult.AddRange(plot.Encodings.Shape?.GetFieldItems());
				}

				var sizeResult = new List<FieldItem>();
				if (plot.Encodings.Size is not null)
				{
					sizeResult.AddRange(plot.Encodings.Size?.GetFieldItems());
				}

				var tooltipResult = new List<DataExpression.ExpressionInfo>();
				var textResult = new List<DataExpression.ExpressionInfo>();
				// Text and tooltip keys come from the expressions referenced in the config
				// templates and from text encodings targeted at text or tooltip. Text encodings
				// are parsed from the first item's Caption; tooltip encodings take the first
				// item's Value directly.
				textResult.AddRange(ChartRenderer.TemplateExpressions(plot.Config.Text.Template, plot.Encodings)
					.ToList());
				textResult.AddRange(plot.Encodings.Texts.Where(y => y.Target == TextEncodingTarget.Text).Select(cb =>
					DataExpression.ExpressionInfo.Parse(cb.Field.Items[0].Caption)));
				tooltipResult.AddRange(ChartRenderer
					.TemplateExpressions(plot.Config.Tooltip.Template, plot.Encodings).ToList());
				tooltipResult.AddRange(plot.Encodings.Texts.Where(cy => cy.Target == TextEncodingTarget.Tooltip)
					.Select(dx => dx.Field.Items[0].Value));

				// These per-plot counters are changed inside the row lambdas below. idx walks the
				// value pool, idDetail picks the detail, color and shape label, idDetailCount
				// counts rows since the last detail step, and idCategory picks the category
				// letter. They advance in row order as the rows are materialized.
				var idx = 0;
				var idDetail = 0;
				var idDetailCount = 0;
				var idCategory = 0;

				if (plot.Type == ChartType.HighLowOpenClose || plot.Type == ChartType.Candlestick)
				{
					var date = DateTime.Now;
					// Unparseable or missing bounds fall back to 0–100, in which case
					// AdjustValuesForFinancial returns the stub table unchanged.
					yMin = float.TryParse((yAxis?.Min as string), out yMin) ? yMin : 0;
					yMax = float.TryParse((yAxis?.Max as string), out yMax) ? yMax : 100;
					var adjustedValues = AdjustValuesForFinancial(yMin, yMax);

					// Category letters replace dates when another non-financial plot binds a
					// category with the same display name, so both plots share one category
					// domain. Otherwise each category value is a date starting from now.
					var useStringCategoryData = chart.Plots.Count > 1 && chart.Plots.Where(otherPlot =>
						otherPlot.Type != ChartType.HighLowOpenClose &&
						otherPlot.Type != ChartType.Candlestick &&
						otherPlot.Name != plot.Name &&
						otherPlot.Encodings.Category.GetFieldItems().Any(otherPlotCategories =>
							categoriesResult.Any(category =>
								category.Value.GetDisplayName() == otherPlotCategories.Value.GetDisplayName()))).Any();

					// Exactly 16 rows are made, and scope indexes adjustedValues.
					result.AddRange(new List<object>(Enumerable.Range(0, 16).Select(scope =>
					{
						IDictionary<string, object> dataEntry = new Dictionary<string, object>();

						plot.Encodings.Values.ForEach(a =>
						{
							if (!(a.Field is ComplexField complexField)) return;
							complexField.Items.ForEach(item =>
							{
								// Only ComplexField items whose Key is high, low, open or close
								// receive a value, stored under the item's display name.
								if (adjustedValues[scope].ContainsKey(item.Key))
								{
									dataEntry[item.Value.Value.GetDisplayName()] = adjustedValues[scope][item.Key];
								}
							});
						});

						if (useStringCategoryData)
						{
							categoriesResult.ForEach(e =>
							{
								dataEntry[e.Value.GetDisplayName()] = stubCategory[idCategory];
								// idCategory wraps after the sixth letter and is not reset between
								// rows, so each row continues the A–F cycle.
								idCategory = stubCategory.Length - 1 == idCategory ? 0 : idCategory + 1;
							});
						}
						else
						{
							categoriesResult.ForEach(e =>
							{
								dataEntry[e.Value.GetDisplayName()] = date;
								// The date advances one day per category field written, so with
								// one category field the rows get consecutive days.
								date = date.AddDays(1);
							});
						}

						return dataEntry;
					})));
				}
				else if (plot.PlotChartType == PlotChartType.Bubble)
				{
					yMax = float.TryParse((yAxis?.Max as string), out yMax) ? yMax : 100;
					// Values descend evenly from yMax: with yMax 100 and four distinct keys they
					// are 100, 75, 50 and 25. A repeated key is written once and uses no step.
					// Only one row is produced.
					var step = yMax / valuesResult.Count;
					IDictionary<string, object> dataEntry = new Dictionary<string, object>();
					valuesResult.ForEach(x =>
					{
						var key = string.IsNullOrEmpty(x.Caption) ? x.Value.GetDisplayName() : x.Caption;
						if (!dataEntry.ContainsKey(key))
						{
							dataEntry[key] = yMax;
							yMax -= step;
						}
					});

					result.AddRange(new List<object>() { dataEntry });
				}
				else
				{
					// Stacking is read from the first detail encoding. Stacked plots use a default
					// width of 240 and AdjustValuesForStacked.
					bool isStacked = plot.Encodings.Details.FirstOrDefault()?.Group ==
									 ValueAggregateEncoding.DetailEncoding.GroupType.Stack;

					var isRange = plot.PlotChartType == PlotChartType.RangeBar
								  || plot.PlotChartType == PlotChartType.RangeColumn ||
								  plot.PlotChartType == PlotChartType.RangeSpline;

					var xAxis = chart.PlotArea.Axes.FirstOrDefault(fn => fn.Type == AxisType.X);

					var hasSetMinNumeric = float.TryParse((yAxis?.Min as string), out yMin);
					var hasSetMaxNumeric = float.TryParse((yAxis?.Max as string), out yMax);

					var defaultMax = isStacked ? 240.00002f : 100f;

					// A missing bound is derived from the one that is set. A non-stacked plot with
					// only Max -50 gets -150 to -50, only Min 20 gets 20 to 120, and only Min -30
					// gets -30 to 0. With neither set, the range is 0 to defaultMax.
					yMin = hasSetMinNumeric ? yMin : (hasSetMaxNumeric && yMax <= 0 ? yMax - defaultMax : 0);
					yMax = hasSetMaxNumeric ? yMax : (hasSetMinNumeric ? (yMin < 0 ? 0 : yMin + defaultMax) : defaultMax);

					// Adjusting valid chart values into current range
					var values = plot.Type == ChartType.Scatter
						? stubValues.Length - 1
						: isRange
							? stubValuesForRange.Length - 1
							: valuesResult.Count * categoriesCount * (detailsResult.Count * 3);

					// The factor maps the stub scale (0–100, or 0–240 when stacked) onto
					// yMin–yMax. For example, yMin 0 and yMax 200 give factor 2, so stub 92
					// becomes 184.
					var yAdjustedStubValues = isStacked ?
					AdjustValuesForStacked(((yMax - yMin) / 240), yMin) :
					AdjustValues(((yMax - yMin) / 100), yMin);

					var hasSetXMinNumeric = float.TryParse((xAxis?.Min as string), out var xMin);
					var hasSetXMaxNumeric = float.TryParse((xAxis?.Max as string), out var xMax);
					// X bounds follow the same fallback rules as Y with a fixed default width of
					// 100. xAxis is the first X axis, whatever plots it lists.
					xMin = hasSetXMinNumeric ? xMin : (hasSetXMaxNumeric && xMax <= 0 ? xMax - 100 : 0);
					xMax = hasSetXMaxNumeric ? xMax : (hasSetXMinNumeric ? (xMin < 0 ? 0 : xMin + 100) : 100);

					var xAdjustedStubValues = AdjustValues((xMax - xMin) / 100, xMin);

					// The row count is the larger of values and categoriesCount. Scatter gives 17,
					// range plots 15, and other plots value count × categories × 3 × detail count,
					// so 2 values, 4 categories and 1 detail give 24 rows. With no detail field
					// the product is 0 and only categoriesCount rows are made.
					result.AddRange(new List<object>(Enumerable.Range(
						0,
						Math.Max(values , categoriesCount)
						).Select(scope =>
						{
							IDictionary<string, object> completeDataEntry = new Dictionary<string, object>();

							// With four categories and one detail, rows 0–2 get idDetail 0, rows
							// 3–6 get 1, rows 7–10 get 2 and rows 11–14 get 0 again. The order of
							// these three checks produces that sequence.
							if (idDetailCount == 3 && detailsResult.Count > 0)
								idDetail += 1;
							if (scope % categoriesCount == 0)
								idDetailCount = 0;
							if (idDetail == 3 * detailsResult.Count)
								idDetail = 0;

							if (isRange)
							{
								// Range values are rescaled for each row and looked up by row
								// number under the item keys.
								var adjustedValues = AdjustValuesForRange(yMin, yMax);

								plot.Encodings.Values.ForEach(a =>
								{
									if (!(a.Field is ComplexField complexField)) return;
									complexField.Items.ForEach(item =>
									{
										if (adjustedValues[scope].ContainsKey(item.Key))
										{
											completeDataEntry[item.Value.Value.GetDisplayName()] =
												adjustedValues[scope][item.Key];
										}
									});
								});
							}
							else
							{
								valuesResult.ForEach(e =>
								{
									// A value field is keyed by its caption when present, else by
									// its display name. A repeated key keeps its first value and
									// does not advance idx.
									var key = string.IsNullOrEmpty(e.Caption) ? e.Value.GetDisplayName() : e.Caption;
									if (completeDataEntry.ContainsKey(key))
										return;
									// Even idx reads the X-scaled pool and odd idx the Y-scaled
									// pool, so a Scatter plot with two value fields gets X-range
									// values for the first field and Y-range values for the
									// second. idx wraps to 0 after 17, which keeps it inside both
									// 18-entry pools.
									completeDataEntry[key] =
										idx % 2 == 0
											? xAdjustedStubValues[idx % xAdjustedStubValues.Length]
											: yAdjustedStubValues[idx % yAdjustedStubValues.Length];
									if (idx >= stubValues.Length - 1)
									{
										idx = 0;
									}
									else
									{
										idx++;
									}
								});
							}
							
							// Detail, color and shape share idDetail, so rows in one detail group
							// get matching "DetailN", "Color [N]" and "Shape [N]" labels.
							detailsResult.ForEach(e =>
							{
								var key = e.Value.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = "Detail" + idDetail;
								}
							});

							categoriesResult.ForEach(e =>
							{
								// idCategory persists across rows. With one category field and
								// four categories, rows run A, B, C, D and row 4 restarts at A.
								if (idCategory == categoriesCount)
									idCategory = 0;
								var key = e.Value.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = stubCategory[idCategory];
									idCategory = idCategory + 1;
								}
							});

							colorResult.ForEach(e =>
							{
								var key = e.Value.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = $"Color [{idDetail}]";
								}
							});

							shapeResult.ForEach(e =>
							{
								var key = e.Value.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = $"Shape [{idDetail}]";
								}
							});

							sizeResult.ForEach(e =>
							{
								var key = e.Value.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									// Size, sorting, text and tooltip fields receive the current
									// idx, which is where the value pool stands after this row's
									// values.
									completeDataEntry[key] = idx;
								}
							});

							sortingFields.Where(e => !e.IsEmptyString).ForEach(e =>
							{
								var key = e.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = idx;
								}
							});

							textResult.ForEach(e =>
							{
								var key =e.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = idx;
								}
								else
								{
									// Text is the only group that overwrites a key already set in
									// the row, replacing it with idDetail. This includes keys
									// written by value, size or sort fields.
									completeDataEntry[key] = idDetail;
								}
							});

							tooltipResult.ForEach(e =>
							{
								var key = e.GetDisplayName();
								if (!completeDataEntry.ContainsKey(key))
								{
									completeDataEntry[key] = idx;
								}
							});

							idDetailCount++;
							return completeDataEntry;
						}))
					);
				}
			}

			return result;
		}

		/// <summary>
		/// Each stub is scaled by factor and the offset is added. When factor is 1 and offset is 0,
		/// the static array itself is returned, not a copy.
		/// </summary>
		private static int[] AdjustValues(float factor, float offset)
		{
			if (factor == 1 && offset == 0)
			{
				return stubValues;
			}

			var result = new int[stubValues.Length];
			for (var i = 0; i < stubValues.Length; i++)
			{
				result[i] = AdjustValue(stubValues[i], factor, offset);
			}

			return result;
		}

		/// <summary>
		/// Only the first four stubs get the offset; the rest are only scaled. For example, factor
		/// 1 and offset 50 turn 92 into 142 but leave the fifth stub, 60, at 60.
		/// </summary>
		private static int[] AdjustValuesForStacked(float factor, float offset)
		{
			if (factor == 1 && offset == 0)
			{
				return stubValues;
			}

			var result = new int[stubValues.Length];
			for (var i = 0; i < stubValues.Length; i++)
			{
				result[i] = AdjustValue(stubValues[i], factor, i < 4 ? offset : 0);
			}

			return result;
		}

		/// <summary>
		/// The factor is the target width over 100, and the offset is inputMin. For example, the
		/// range 50–150 turns upper 92 into 142 and lower 42 into 92. For 0–100 the static table is
		/// returned unchanged.
		/// </summary>
		private static Dictionary<string, object>[] AdjustValuesForRange(float inputMin, float inputMax)
		{
			if (inputMin == 0 && inputMax == 100)
			{
				return stubValuesForRange;
			}

			var result = new Dictionary<string, object>[stubValuesForRange.Length];
			var factor = (inputMax - inputMin) / 100;
			for (var i = 0; i < stubValuesForRange.Length; i++)
			{
				var stub = stubValuesForRange[i];
				var offset = inputMin;
				result[i] = new Dictionary<string, object>
				{
					{"upper", AdjustValue(Convert.ToSingle(stub["upper"]), factor, offset)},
					{"lower", AdjustValue(Convert.ToSingle(stub["lower"]), factor, offset)}
				};
			}

			return result;
		}

		/// <summary>
		/// The same mapping is applied to all four financial keys; for example, the range 0–200
		/// turns high 75 and low 44 into 150 and 88.
		/// </summary>
		private static Dictionary<string, object>[] AdjustValuesForFinancial(float inputMin, float inputMax)
		{
			if (inputMin == 0 && inputMax == 100)
			{
				return stubValuesForFinancial;
			}

			var result = new Dictionary<string, object>[stubValuesForFinancial.Length];
			var factor = (inputMax - inputMin) / 100;
			for (var i = 0; i < stubValuesForFinancial.Length; i++)
			{
				var stub = stubValuesForFinancial[i];
				var offset = inputMin;
				result[i] = new Dictionary<string, object>
				{
					{"high", AdjustValue(Convert.ToSingle(stub["high"]), factor, offset)},
					{"low", AdjustValue(Convert.ToSingle(stub["low"]), factor, offset)},
					{"open", AdjustValue(Convert.ToSingle(stub["open"]), factor, offset)},
					{"close", AdjustValue(Convert.ToSingle(stub["close"]), factor, offset)}
				};
			}

			return result;
		}

		/// <summary>
		/// Math.Round rounds halves to even, so a scaled 12.5 becomes 12 and 13.5 becomes 14.
		/// </summary>
		private static int AdjustValue(float source, float factor, float offset) =>
			(int)Math.Round(offset + (source * factor));
	}
}

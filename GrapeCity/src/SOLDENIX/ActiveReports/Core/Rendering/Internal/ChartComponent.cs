/*
 * Wraps a chart report definition for rendering and, when constructed, turns the data scope into a
 * list of per-row dictionaries. BuildChartData collects field, action, template and axis-label
 * expressions from every plot and the plot area, and ToDictionary evaluates them against each
 * group member. The option objects for bar, header, footer, legend, plot area, plots and custom
 * palette are created on first access and cached. They share the component's ExpressionEvaluator
 * and RenderingContext. OnClick resolves an image map id to an action through the Actions
 * dictionary.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Action = GrapeCity.ActiveReports.PageReportModel.Action;
using FieldItem = GrapeCity.ActiveReports.PageReportModel.DV.FieldItem;
using DvModel = GrapeCity.ActiveReports.PageReportModel.DV;
using DvComponents = GrapeCity.ActiveReports.Rendering.Components.DV;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using Chart = GrapeCity.ActiveReports.PageReportModel.DV.Chart;
	using SliceAction = GrapeCity.ActiveReports.PageReportModel.SliceAction;
	internal sealed class ChartComponent :
		DataRegionBase2,
		IChart,
		IOverflowItem,
		IDocumentMapItem
	{
		/// <summary>
		/// The base constructor runs first, so Definition, DataScope and ExpressionEvaluator are
		/// already set when BuildChartData reads them here; the row data is therefore fixed once
		/// per instance.
		/// </summary>
		public ChartComponent(IReportItemProgram<ReportItem> _Program, IDataScopeInternal _DataScope)
			: base(_Program, _DataScope)
		{
			this._chartData = BuildChartData();
		}

		/// <summary>
		/// Each of these option wrappers is built on first read and kept in its backing field, so
		/// later reads return the same object.
		/// </summary>
		public IBarOption Bar => this._bar ?? (this._bar = new DvComponents.BarOption(this.Definition.Bar));

		public IHeaderFooterOption Footer => this._footer ?? (this._footer = new DvComponents.HeaderFooterOption(this.Definition.Footer, this.ExpressionEvaluator, this.RenderingContext));
		public IHeaderFooterOption Header => this._header ?? (this._header = new DvComponents.HeaderFooterOption(this.Definition.Header, this.ExpressionEvaluator, this.RenderingContext));

		public IGlobalLegendOption Legend => this._legend ?? (this._legend = new DvComponents.GlobalLegendOption(this.Definition.Legend, this.ExpressionEvaluator, this.RenderingContext));

		public ChartPalette Palette => this.Definition.Palette;
		/// <summary>
		/// When the definition has no custom palette, the result is null and nothing is cached, so
		/// the lookup runs again on each read; a color that evaluates to null becomes "Silver".
		/// </summary>
		public string[] CustomPalette => this._customPalette ?? (this._customPalette = this.Definition.CustomPalette?.Select(EvaluatePaletteColor).ToArray());

		public IPlotArea PlotArea => this._plotArea ?? (this._plotArea = new DvComponents.PlotArea(this.Definition.PlotArea, this.ExpressionEvaluator, this.RenderingContext));

		public IItemCollection<IPlot> Plots => this._plots ?? (this._plots = this.Definition.Plots.Select(CreatePlot).ToItemCollection<IPlot>());

		public IReadOnlyList<object> ChartData => this._chartData;

		private IReadOnlyList<object> BuildChartData()
		{
			// A field whose caption is an expression gets a new FieldItem with the evaluated
			// caption; plain or empty captions are kept as they are.
			var fieldItems = Definition.Plots.SelectMany(plot => plot.Encodings.GetFieldItems().Select(f =>
				string.IsNullOrEmpty(f.Caption) ||
				!ExpressionInfo.Parse(f.Caption).IsExpression
					? f
					: new FieldItem(f.Value, ExpressionEvaluator.Evaluate(ExpressionInfo.Parse(f.Caption))?.ToString())));

			// Concat skips encodings whose action or template yields a null sequence, and Uniq
			// removes repeated expressions before the combined list is rebuilt below.
			var expressions = Definition.Plots.SelectMany(plot => Concat(
					ApplyActionFields(plot.Encodings.Color.Action),
					ApplyActionFields(plot.Encodings.Shape.Action),
					ApplyActionFields(plot.Encodings.Size.Action),
					DvComponents.ChartRenderer.TemplateExpressions(plot.Config.Text.Template, plot.Encodings).Select(e => new FieldItem(e)),
					DvComponents.ChartRenderer.TemplateExpressions(plot.Config.Tooltip.Template, plot.Encodings).Select(e => new FieldItem(e))))
				.Uniq();

			// Axis label fields take as their caption the decimal text of their expression's hash
			// code, so each label's row key comes from its expression and not from a display name.
			var axesSource = Definition.PlotArea.Axes
				.Where(axis => !axis.LabelField.IsEmptyString)
				.Select(axis => new FieldItem(axis.LabelField, axis.LabelField.Expression.GetHashCode().ToString()));

			// Order matters: encoding fields come first, then actions and templates, then axes.
			// ToDictionary keeps the first item for each caption.
			expressions = fieldItems.Concat(expressions).Concat(axesSource).Uniq();
			// The cast requires the data scope to be a GroupScope. Each member becomes one
			// dictionary, and its position is passed as the row index.
			return ((GroupScope)DataScope).GetMembers().Select((data, i) => ToDictionary(data, expressions, i)).ToList().AsReadOnly();
		}

		public string EvaluateCaption(string caption)
		{
			var expressionInfo = ExpressionInfo.Parse(caption);
			// Expressions are evaluated in the chart's own scope. Constants go through EvalConst,
			// so a literal caption comes back as its text.
			return expressionInfo.IsExpression
				? ExpressionEvaluator.Evaluate(expressionInfo)?.ToString()
				: expressionInfo.EvalConst(false).ToString();
		}

		private IEnumerable<FieldItem> ApplyActionFields(Action action)
		{
			var all = new[] { action.Hyperlink, action.BookmarkLink }
				.Concat(GetDrillthroughExpressions(action.Drillthrough))
				.Concat(GetSliceExpressions(action.Slice)).Select(a => new FieldItem(a));

			return all;
		}

		private static IEnumerable<ExpressionInfo> GetSliceExpressions(SliceAction sliceAction)
		{
			return sliceAction?.Slicers.Count > 0
				? sliceAction.Slicers.Select(a => a.Value)
				: Enumerable.Empty<ExpressionInfo>();
		}

		private static IEnumerable<ExpressionInfo> GetDrillthroughExpressions(Drillthrough drillthrough)
		{
			if (string.IsNullOrEmpty(drillthrough?.ReportName))
			{
				return Enumerable.Empty<ExpressionInfo>();
			}

			// Each drillthrough parameter adds both its Value and its Omit expression, and the
			// report name is appended after all of them.
			return drillthrough.Parameters
				.SelectMany(a => new[] { a.Value, a.Omit }, (a, b) => b).Concat(new[] { drillthrough.ReportName });
		}

		/// <summary>
		/// Builds one row. Keys are captions, or the expression's display name when the caption is
		/// empty. Values are the expressions evaluated in the member scope.
		/// </summary>
		private static Dictionary<string, object> ToDictionary(IDataScopeInternal data, IEnumerable<FieldItem> expressions, int i)
		{
			var list = new List<FieldItem>();
			foreach (var field in expressions)
			{
				var itemCopy = new FieldItem(field.Value, string.IsNullOrEmpty(field.Caption) ? field.Value.GetDisplayName() : field.Caption);
				// When two fields resolve to the same caption, only the first is kept, which keeps
				// ToDictionary free of duplicate keys.
				if (!list.Any(a => a.Caption == itemCopy.Caption))
				{
					list.Add(itemCopy);
				}
			}

			// Fields with an empty expression text are dropped and get no key.
			var result = list
				.Where(field => !string.IsNullOrEmpty(field.Value.Expression))
				.ToDictionary(field => field.Caption, field =>
				{
					object value = data.Evaluate(field.Value);
					// Constant values are turned into numbers. "5" becomes the int 5, and "2.5"
					// becomes the double 2.5. Decimal values are parsed with the invariant culture.
					if (field.Value.IsConstant)
					{
						if (int.TryParse(value.ToString(), out var intValue))
						{
							return intValue;
						}

						if (double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var doubleValue))
						{
							return doubleValue;
						}

						// This last attempt uses the current culture, unlike the invariant double
						// parse above. Text that none of the three parses accept stays as the
						// evaluated object.
						if (float.TryParse(value.ToString(), out var floatValue))
						{
							return floatValue;
						}
					}

					return value;
				});
			// "#" holds the zero-based row index. Add throws if a field caption is already "#".
			result.Add("#", i);
			return result;
		}

		/// <summary>
		/// Flattens the given sequences in order, ignoring null sequences and null elements.
		/// </summary>
		private static IEnumerable<T> Concat<T>(params IEnumerable<T>[] a) where T : class =>
			a.Where(b => b != null).SelectMany(c => c, (c, e) => new { arr = c, result = e }).Where(x => x.result != null).Select(x => x.result);

		public Chart Definition => ReportItemDefinition as Chart;

		IDictionary<string, IAction> IChart.Actions => Actions;
		public IDictionary<string, IAction> Actions => this._actionDictionary;

		public IEvaluationContext EvaluationContext => DataScope.EvaluationContext;

		public string AccessibleDescription => this.ExpressionEvaluator.Evaluate(this.Definition.AccessibleDescription)?.ToString();

		public override ChangeResult OnClick(IReportItem target, int mapId, int mapAreaId, string imageMapId, MouseButton button)
		{
			// When more than one theme is in use, clicks produce no change before any argument is
			// checked.
			if (Program?.Services.ThemeCount > 1)
			{
				return ChangeResult.None;
			}

			if (imageMapId == null) throw new ArgumentNullException(nameof(imageMapId));

			// A click yields an action only when the image map id is a key in Actions; otherwise
			// it yields ChangeResult.None.
			if (this.Actions != null && this.Actions.TryGetValue(imageMapId, out var action))
			{
				return new ChangeResult(action, ChangeType.Action);
			}

			return ChangeResult.None;
		}

		private string EvaluatePaletteColor(ExpressionInfo data)
		{
			return this.ExpressionEvaluator.Evaluate(data)?.ToString() ?? "Silver";
		}

		private DvComponents.Plot CreatePlot(DvModel.Plot definition) => new DvComponents.Plot(definition, this.ExpressionEvaluator, RenderingContext);

		private IItemCollection<IPlot> _plots;
		private IBarOption _bar;
		private IHeaderFooterOption _footer;
		private IHeaderFooterOption _header;
		private IGlobalLegendOption _legend;
		private string[] _customPalette;
		private IPlotArea _plotArea;
		/// <summary>
		/// _chartData is assigned once in the constructor and exposed read-only through ChartData.
		/// </summary>
		private readonly IReadOnlyList<object> _chartData;
		private readonly IDictionary<string, IAction> _actionDictionary = new Dictionary<string, IAction>();
	}
}

/*
 * Computes cumulative aggregate totals that carry across pages, built from the values of matching
 * text boxes on each laid-out page. A CumulativeStateStore turns the cumulative expressions into
 * AggregateInfo keys. Its Accumulate method must be called once per page, in page order: it
 * aggregates that page's matching text-box values and combines the result with the running total
 * for the page's group index. GetCumulativeTotals then reads a page's stored totals by 1-based
 * page number. Calculate is the expression-side entry point, which parses arguments and hands off
 * to a provider.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using TextBox = GrapeCity.ActiveReports.Rendering.Components.TextBox;
	internal static class CumulativeAggregates
	{
		/// <summary>
		/// Used as a dictionary key; with no Equals override, keys compare by their three field
		/// values.
		/// </summary>
		public struct AggregateInfo
		{
			public readonly ExpressionInfo Argument;

			public readonly AggregateFunction Func;

			public readonly string DataSetName;

			public AggregateInfo(AggregateFunction func, ExpressionInfo argument, string dataSetName)
			{
				Argument = argument;
				Func = func;
				DataSetName = dataSetName;
			}
		}

		/// <summary>
		/// The expected layout of args is: argument expression, function name, dataset name. Fewer
		/// than three arguments gives Null, and a non-string third argument gives a null dataset
		/// name.
		/// </summary>
		public static Variant Calculate(ICumulativeTotalsProvider ctx, object[] args)
		{
			if (ctx == null)
			{
				throw new ArgumentNullException("ctx");
			}

			if (args == null || args.Length < 3)
			{
				return Variant.Null;
			}

			var dsName = args[2] as string;
			AggregateInfo? info = GetAggregateInfo(args, dsName);
			if (info.HasValue)
			{
				return ctx.GetCumulativeTotals(info.Value);
			}

			return Variant.Null;
		}

		public static AggregateInfo? GetAggregateInfo(ExpressionInfo expressionInfo, string dataSetName)
		{
			// Throws InvalidCastException unless the expression is a FunctionExpressionInfo.
			object[] args = ((FunctionExpressionInfo)expressionInfo).Arguments;
			return GetAggregateInfo(args, dataSetName);
		}

		private static AggregateInfo? GetAggregateInfo(object[] args, string dataSetName)
		{
			// Returns null when the first argument is not an ExpressionInfo or is empty.
			if (!(args[0] is ExpressionInfo expressionInfo) || expressionInfo.IsNullOrEmpty())
			{
				return null;
			}

			// A leading '=' is stripped before parsing, so "=Sum" is parsed as "Sum".
			AggregateFunction func = AggregateFunctions.Parse(Convert.ToString(args[1], CultureInfo.InvariantCulture).TrimStart('='));

			// Row-number and running-value functions are not accumulated here; null makes
			// Calculate return Null.
			switch (func)
			{
				case AggregateFunction.RowNumber:
				case AggregateFunction.RunningValueInternal:
				case AggregateFunction.RunningValueExpr:
				case AggregateFunction.RunningValueField:
				case AggregateFunction.InScopeCulmative:
					return null;

				default:
					break;
			}

			return new AggregateInfo(func, expressionInfo, dataSetName);
		}

		/// <summary>
		/// A constant argument gives its string value; any other argument is resolved to a report
		/// item name. The result is matched against text-box names.
		/// </summary>
		private static string ToName(this ExpressionInfo arg)
		{
			if (!arg.IsConstant)
			{
				return GrapeCity.ActiveReports.Rdl.Tools.ExpressionInfoExtensions.ResolveReportItemReference(arg);
			}
			else
			{
				return arg.EvalConstString();
			}
		}

		/// <summary>
		/// Proxies are unwrapped to their prototype; any other type that is not a TextBox gives
		/// null, which the caller filters out.
		/// </summary>
		private static TextBox ToTextBox(ITextBox textBox)
		{
			if (textBox is TextboxProxy proxy)
			{
				return proxy.Prototype as TextBox;
			}

			return textBox as TextBox;
		}

		public class CumulativeStateStore
		{
			private readonly AggregateInfo[] _cumulativeAggregates;
			/// <summary>
			/// Running totals keyed by page group index, so each group accumulates separately.
			/// </summary>
			private readonly IDictionary<int, IDictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>> _cumulativeGroupTotals = new Dictionary<int, IDictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>>();
			/// <summary>
			/// One dictionary per Accumulate call; the slot at index n-1 holds page n's totals.
			/// </summary>
			private readonly IList<IDictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>> _cumulativePageTotals = new List<IDictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>>();

			public CumulativeStateStore(IEnumerable<(ExpressionInfo Expression, string DataSet)> cumulativeExpressions)
			{
				// Expressions that yield no AggregateInfo are dropped here.
				_cumulativeAggregates = cumulativeExpressions
					.Select(x => GetAggregateInfo(x.Expression, x.DataSet))
					.Where(info => info.HasValue)
					.Select(info => info.Value)
					.Uniq()
					.ToArray();
			}

			public void Accumulate(ILayoutPage page)
			{
				// Returns without recording a page slot.
				if (_cumulativeAggregates == null || _cumulativeAggregates.Length == 0)
				{
					return;
				}

				Dictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate> currentPage = new Dictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>();
				// Added before the loop, so the slot exists even if no aggregate yields a value;
				// the third call fills index 2, which GetCumulativeTotals(3, info) reads.
				_cumulativePageTotals.Add(currentPage);
				foreach (var aggregate in _cumulativeAggregates)
				{
					if (!_cumulativeGroupTotals.TryGetValue(page.GroupIndex, out var group))
					{
						group = new Dictionary<AggregateInfo, GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate>();
						_cumulativeGroupTotals.Add(page.GroupIndex, group);
					}
					var accumulateResult = Accumulate(page, aggregate);
					// If the page-level result is null, neither the page nor the group is updated,
					// and this page returns Null for that aggregate.
					if (accumulateResult.HasValue)
					{
						var result = accumulateResult.GetValueOrDefault();
						// The group's earlier total is combined with this page's result, and the
						// combined value becomes both the page's total and the group's new running
						// total.
						if (group.TryGetValue(aggregate, out var parentResult))
						{
							accumulateResult = parentResult.Combine(ref result);
						}
						currentPage[aggregate] = accumulateResult.Value;
						group[aggregate] = accumulateResult.Value;
					}
				}
			}

			public Variant GetCumulativeTotals(int pageNumber, AggregateInfo info)
			{
				// pageNumber is 1-based; a key missing on that page yields Null.
				if (!_cumulativePageTotals[pageNumber - 1].TryGetValue(info, out var total))
				{
					return Variant.Null;
				}

				return total.GetValue();
			}

			private static GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate? Accumulate(ILayoutPage currentPage, AggregateInfo info)
			{
				GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate aggregate = GrapeCity.Enterprise.Data.DataEngine.Aggregates.Aggregate.Create(info.Func);
				// Multi-argument aggregates are not accumulated.
				if (!aggregate.IsSingleArgument)
				{
					return null;
				}
				try
				{
					string name = ToName(info.Argument);
					// A text box matches by name, or when its definition's Value equals the
					// argument, and its parent dataset must equal the aggregate's dataset.
					var textBoxes = currentPage
						.BodyArea.GetTextBoxes()
						.Select(i => new { i = i, t = ToTextBox(i) })
						.Where(a => a.t != null && (a.t.Name == name || object.Equals(((TextItem)a.t.ReportItemDefinition).Value, info.Argument)) && a.t.ReportItemDefinition.FindParentDataSetName() == info.DataSetName)
						.Select(a => a.i)
						.Select(t => Variant.FromObject(t.Value));

					foreach (Variant v in textBoxes)
					{
						aggregate.Accumulate(v);
					}
				}
				catch (Exception)
				{
					return null;
				}
				return aggregate;
			}
		}
	}
}

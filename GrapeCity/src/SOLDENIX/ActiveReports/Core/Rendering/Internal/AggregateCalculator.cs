/*
 * Works out running totals of page-level aggregates, such as a Sum of a textbox's values carried
 * from page to page. A CumulativeStateStore is built from aggregate function expressions and keeps
 * only the ones whose function can be accumulated. Its Accumulate must be called once per page, in
 * page-number order. Each call stores a per-page snapshot that combines the page's own values with
 * earlier pages of the same group. Calculate parses an expression's arguments and reads the
 * snapshot for the current page through the report state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering.Components;
using ActiveReportsRdlTools = GrapeCity.ActiveReports.Rdl.Tools;
using EnterpriseDataEngine = GrapeCity.Enterprise.Data.DataEngine;
using EnterpriseExpressions = GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class AggregateCalculator
	{
		/// <summary>
		/// Used as a dictionary key, so two infos are the same entry only when both the argument
		/// expression and the function compare equal.
		/// </summary>
		public struct AggregateInfo
		{
			public readonly EnterpriseExpressions.ExpressionInfo Argument;
			public readonly EnterpriseDataEngine.Aggregates.AggregateFunction Func;

			public AggregateInfo(EnterpriseDataEngine.Aggregates.AggregateFunction func, EnterpriseExpressions.ExpressionInfo expression)
			{
				this.Argument = expression;
				this.Func = func;
			}
		}

		/// <summary>
		/// Expects arguments of the form [argument expression, function name]. It returns Null when
		/// there is no current page, fewer than two arguments are given, or the function is not
		/// supported.
		/// </summary>
		public static EnterpriseExpressions.Evaluation.Variant Calculate(PageInformationProvider context, object[] functionArguments)
		{
			if (context == null) throw new ArgumentNullException("ctx");

			if (context.CurrentPage == null || functionArguments == null || functionArguments.Length < 2) return EnterpriseExpressions.Evaluation.Variant.Null;

			AggregateCalculator.AggregateInfo? cumulativeInfo = AggregateCalculator.ParseAggregateInfo(functionArguments);
			if (cumulativeInfo.HasValue)
			{
				// The page number is 1-based, and the store must already have accumulated that
				// page.
				return context.ReportState.CumulativeStates.GetCumulativeTotals(context.CurrentPage.PageNumber, cumulativeInfo.Value);
			}

			return EnterpriseExpressions.Evaluation.Variant.Null;
		}

		public static AggregateCalculator.AggregateInfo? GetAggregateInfo(EnterpriseExpressions.ExpressionInfo operand)
		{
			// The operand must be a function expression; any other expression type makes this cast
			// throw InvalidCastException.
			object[] functionArguments = ((EnterpriseExpressions.FunctionExpressionInfo)operand).Arguments;
			return AggregateCalculator.ParseAggregateInfo(functionArguments);
		}

		static AggregateCalculator.AggregateInfo? ParseAggregateInfo(object[] functionArguments)
		{
			EnterpriseExpressions.ExpressionInfo operand = functionArguments[0] as EnterpriseExpressions.ExpressionInfo;
			if (EnterpriseExpressions.ExpressionExtensions.IsNullOrEmpty(operand))
			{
				return default(AggregateCalculator.AggregateInfo?);
			}

			// The name is read with the invariant culture and leading '=' characters are stripped,
			// so "=Sum" and "Sum" parse the same way.
			EnterpriseDataEngine.Aggregates.AggregateFunction cloudName = EnterpriseDataEngine.Aggregates.AggregateFunctions.Parse(Convert.ToString(functionArguments[1], CultureInfo.InvariantCulture).TrimStart(new char[]
			{
				'='
			}));

			// These functions are rejected here, so they never reach the store and Calculate
			// returns Null for them.
			if (cloudName == EnterpriseDataEngine.Aggregates.AggregateFunction.Unknown || cloudName == EnterpriseDataEngine.Aggregates.AggregateFunction.RunningValue || cloudName == EnterpriseDataEngine.Aggregates.AggregateFunction.Previous || cloudName == EnterpriseDataEngine.Aggregates.AggregateFunction.Aggregate || cloudName == EnterpriseDataEngine.Aggregates.AggregateFunction.DistinctSum)
			{
				return default(AggregateCalculator.AggregateInfo?);
			}
			return new AggregateCalculator.AggregateInfo?(new AggregateCalculator.AggregateInfo(cloudName, operand));
		}

		/// <summary>
		/// Gives the text used to match textbox names: a constant argument is evaluated as a
		/// string, and anything else is resolved as a report item reference.
		/// </summary>
		static string ResolveArgumentName(EnterpriseExpressions.ExpressionInfo expression)
		{
			if (!expression.IsConstant)
			{
				return ActiveReportsRdlTools.ExpressionInfoExtensions.ResolveReportItemReference(expression);
			}
			return global::GrapeCity.Enterprise.Data.Expressions.Evaluation.ExpressionExtensions.EvalConstString(expression);
		}

		/// <summary>
		/// Maps a rendered textbox to its definition by unwrapping a proxy to its prototype. It
		/// returns null when the result is not a TextBox.
		/// </summary>
		static TextBox GetTextBox(GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextBox tb)
		{
			TextboxProxy textboxProxy = tb as TextboxProxy;
			if (textboxProxy == null)
			{
				return tb as TextBox;
			}
			return textboxProxy.Prototype as TextBox;
		}

		public class CumulativeStateStore
		{
			public CumulativeStateStore(IEnumerable<EnterpriseExpressions.ExpressionInfo> aggregates)
			{
				// Expressions that fail to parse are dropped before Uniq is applied, so only
				// supported aggregates are tracked.
				this._cumulativeAggregates = EnumerableExtensions2.Uniq<AggregateCalculator.AggregateInfo>(Enumerable.Where(Enumerable.Select(aggregates, new Func<EnterpriseExpressions.ExpressionInfo, AggregateCalculator.AggregateInfo?>(AggregateCalculator.GetAggregateInfo)), delegate (AggregateCalculator.AggregateInfo? info)
				{
					return info.HasValue;
				}).Select(delegate (AggregateCalculator.AggregateInfo? info)
				{
					return info.Value;
				})).ToArray<AggregateCalculator.AggregateInfo>();
			}

			/// <summary>
			/// Appends exactly one snapshot per call when aggregates exist, so the snapshot at list
			/// index k belongs to the (k+1)th accumulated page. Example: group 0 pages summing 10
			/// and 5 give 10 then 15, and a following group 1 page summing 7 gives 7.
			/// </summary>
			public void Accumulate(ILayoutPage page)
			{
				if (this._cumulativeAggregates == null || this._cumulativeAggregates.Length == 0) return;
				Dictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate> dictionary = new Dictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>();
				this._cumulativePageTotals.Add(dictionary);

				foreach (AggregateCalculator.AggregateInfo aggregateInfo in this._cumulativeAggregates)
				{
					IDictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate> dictionary2;
					// Running totals are kept per GroupIndex, so a new group starts again from its
					// own first page.
					if (!this._cumulativeGroupTotals.TryGetValue(page.GroupIndex, out dictionary2))
					{
						dictionary2 = new Dictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>();
						this._cumulativeGroupTotals.Add(page.GroupIndex, dictionary2);
					}

					EnterpriseDataEngine.Aggregates.Aggregate? total = AggregateCalculator.CumulativeStateStore.Accumulate(page, aggregateInfo);
					// A null result (multi-argument function or failed evaluation) leaves this key
					// absent for the page, so GetCumulativeTotals yields Null, and the group total
					// stays unchanged.
					if (total != null)
					{
						EnterpriseDataEngine.Aggregates.Aggregate current = total.GetValueOrDefault();
						EnterpriseDataEngine.Aggregates.Aggregate previous;
						if (dictionary2.TryGetValue(aggregateInfo, out previous))
						{
							total = new EnterpriseDataEngine.Aggregates.Aggregate?(previous.Combine(ref current));
						}
						// The same combined value becomes both this page's snapshot and the
						// group's running total for the next page.
						dictionary[aggregateInfo] = total.Value;
						dictionary2[aggregateInfo] = total.Value;
					}
				}
			}

			public EnterpriseExpressions.Evaluation.Variant GetCumulativeTotals(int pageIndex, AggregateCalculator.AggregateInfo aggregate)
			{
				EnterpriseDataEngine.Aggregates.Aggregate total;
				// Converts the 1-based page number to a list index, so page 1 reads index 0.
				if (!this._cumulativePageTotals[pageIndex - 1].TryGetValue(aggregate, out total))
				{
					return EnterpriseExpressions.Evaluation.Variant.Null;
				}
				return total.GetValue();
			}

			/// <summary>
			/// Builds a fresh aggregate over one page's body textboxes only. It returns null for
			/// multi-argument functions and when any step throws.
			/// </summary>
			static EnterpriseDataEngine.Aggregates.Aggregate? Accumulate(ILayoutPage page, AggregateCalculator.AggregateInfo info)
			{
				EnterpriseDataEngine.Aggregates.Aggregate aggregate = EnterpriseDataEngine.Aggregates.Aggregate.Create(info.Func);
				if (!aggregate.IsSingleArgument)
				{
					return default(EnterpriseDataEngine.Aggregates.Aggregate?);
				}

				try
				{
					string text = AggregateCalculator.ResolveArgumentName(info.Argument);
					// A textbox matches when its definition's name equals the resolved argument
					// name or its definition's value expression equals the argument. The value
					// accumulated is the rendered instance's value, not the definition's.
					foreach (EnterpriseExpressions.Evaluation.Variant value in Enumerable.Select(Enumerable.Select(Enumerable.Where(Enumerable.Select(LayoutAreaExtensions2.GetTextBoxes(page.BodyArea), (t) => new { i = t, t = AggregateCalculator.GetTextBox(t) }), (pair) => pair.t != null && (pair.t.Name == text || object.Equals(pair.t.ReportItemDefinition.Value, info.Argument))), (pair) => pair.i), (tb) => EnterpriseExpressions.Evaluation.Variant.FromObject(tb.Value)))
					{
						aggregate.Accumulate(value);
					}
					return aggregate;
				}
				catch (Exception)
				{
				}

				return null;
			}

			readonly AggregateCalculator.AggregateInfo[] _cumulativeAggregates;

			/// <summary>
			/// GroupIndex mapped to the running totals carried across pages of that group.
			/// </summary>
			readonly IDictionary<int, IDictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>> _cumulativeGroupTotals = new Dictionary<int, IDictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>>();

			/// <summary>
			/// One snapshot per accumulated page, in call order, read by page number.
			/// </summary>
			readonly IList<IDictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>> _cumulativePageTotals = new List<IDictionary<AggregateCalculator.AggregateInfo, EnterpriseDataEngine.Aggregates.Aggregate>>();
		}

	}
}

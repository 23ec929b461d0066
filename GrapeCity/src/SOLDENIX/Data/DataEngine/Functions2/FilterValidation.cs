/*
 * Decides whether a filter can be applied at a given scope by scanning its main expression and
 * each of its value expressions for constructs that scope rejects. Both public extension methods
 * flatten every expression tree through Children and flag a node if it is an unqualified function
 * call whose name is in the scope's blocked set, or an unqualified ReportItems identifier. Region
 * filters block every aggregate function name plus CumulativeTotal, while group filters block only
 * CumulativeTotal, with names matched ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.DataEngine.Aggregates;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.Data.DataEngine.Functions2
{
	using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
	internal static class FilterValidation
	{
		public static bool IsInvalidForRegion(this Filter filter)
		{
			// The filter's own expression is checked together with each of its comparison values,
			// and a single flagged node anywhere makes the whole filter invalid.
			return new ExpressionInfo[]
			{
				filter.Expression
			}.Concat(filter.Values).Any(new Func<ExpressionInfo, bool>(FilterValidation.ContainsUnsupportedRegionFunction));
		}

		public static bool IsInvalidForGroup(this Filter filter)
		{
			return new ExpressionInfo[]
			{
				filter.Expression
			}.Concat(filter.Values).Any(new Func<ExpressionInfo, bool>(FilterValidation.ContainsUnsupportedGroupFunction));
		}

		private static bool ContainsUnsupportedRegionFunction(ExpressionInfo expression)
		{
			return FilterValidation.ContainsUnsupportedFunction(expression, FilterValidation.UnsupportedRegionFuncs);
		}

		private static bool ContainsUnsupportedGroupFunction(ExpressionInfo expression)
		{
			return FilterValidation.ContainsUnsupportedFunction(expression, FilterValidation.UnsupportedGroupFuncs);
		}

		private static bool ContainsUnsupportedFunction(ExpressionInfo expression, HashSet<string> unsupportedFuncs)
		{
			return expression.Flatten((ExpressionInfo node) => node.Children()).Any(delegate(ExpressionInfo node)
			{
				FunctionExpressionInfo function = node as FunctionExpressionInfo;
				if (function != null)
				{
					// A call that carries a Qualifier is never flagged, so only bare function
					// names are looked up in the blocked set.
					return function.Qualifier == null && unsupportedFuncs.Contains(function.MethodName);
				}
				// Nodes that are not function calls are flagged only when they are a bare
				// ReportItems reference, so such a reference is rejected at both region and group
				// scope.
				return FilterValidation.IsReportItemsReference(node);
			});
		}

		private static bool IsReportItemsReference(ExpressionInfo expression)
		{
			IdentifierExpressionInfo identifierExprInfo;
			return (identifierExprInfo = (expression as IdentifierExpressionInfo)) != null && (identifierExprInfo.Qualifier == null && string.Equals(identifierExprInfo.Identifier, "ReportItems", StringComparison.OrdinalIgnoreCase));
		}

		private static readonly string[] UnsupportedFuncs = new string[]
		{
			"CumulativeTotal"
		};

		/// <summary>
		/// Built once when the class is initialized from the name of every aggregate function plus
		/// CumulativeTotal, so any aggregate call in a region filter makes it invalid.
		/// </summary>
		private static readonly HashSet<string> UnsupportedRegionFuncs = new HashSet<string>((from fn in AggregateFunctions.All
		select AggregateFunctions.Name(fn)).Concat(FilterValidation.UnsupportedFuncs), StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Group filters may call aggregate functions; only CumulativeTotal is blocked here.
		/// </summary>
		private static readonly HashSet<string> UnsupportedGroupFuncs = new HashSet<string>(FilterValidation.UnsupportedFuncs, StringComparer.OrdinalIgnoreCase);
	}
}

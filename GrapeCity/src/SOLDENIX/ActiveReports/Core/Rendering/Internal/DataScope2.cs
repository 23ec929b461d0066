/*
 * Produces a data scope whose row-number values have advanced by one, and evaluates expressions
 * against a scope's stored field values. IncreaseRowNumber gathers expressions from the scope's
 * fields and from any earlier increment, then adds one to each one's stored value. It then
 * re-evaluates other fields that contain RowNumber, using the new numbers as constants. The result
 * is wrapped in a new scope that shares the old name, parents, context and Id. Evaluate prefers a
 * field's stored value over evaluating the expression.
 */
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rdl.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class DataScope2 : IDataScopeInternal, IDataScope, IExpressionEvaluatorService
	{
		/// <summary>
		/// The input scope is never modified: values are copied into a new scope, unless no
		/// expressions are collected, in which case the same instance is returned.
		/// </summary>
		public static IDataScopeInternal IncreaseRowNumber(IDataScopeInternal dataScope)
		{
			var scope = dataScope.Scope;
			object[] values = scope.Values.ToArray();
			var rowNumbers = new Dictionary<ExpressionInfo, int>();
			var expressions = CollectExpressions(dataScope).Distinct();
			if (!expressions.Any())
			{
				return dataScope;
			}

			foreach (var expression in expressions)
			{
				if (!rowNumbers.ContainsKey(expression))
				{
					int fieldIndex = dataScope.DataContent.IndexOfField(expression);
					// The stored value is read as an integer and advanced, so a field holding 3
					// becomes 4; the new number is also recorded for the substitution below.
					int num = Convert.ToInt32(scope.Values[fieldIndex], CultureInfo.InvariantCulture) + 1;
					values[fieldIndex] = num;
					rowNumbers.Add(expression, num);
				}
			}

			for (int i = 0; i < dataScope.DataContent.Fields.Length; i++)
			{
				ExpressionInfo field = dataScope.DataContent.Fields[i];
				// Fields already incremented are skipped; other fields that use RowNumber are
				// recomputed with each RowNumber call replaced by its new number.
				if (!rowNumbers.ContainsKey(field) && field.ContainsRowNumber())
				{
					ExpressionInfo info = ReplaceRowNumbers(field, rowNumbers);
					values[i] = dataScope.Evaluate(info);
				}
			}

			// The collected sequence becomes the new scope's additional expressions, so a later
			// increment of this scope collects them again; it is a deferred query, re-run on each
			// enumeration.
			return new DataScope2(dataScope, dataScope.DataContent, new DataTree<object>.Scope(values, scope.Id), expressions);
		}


		internal DataScope2(string name, IDataScope[] parents, IEvaluationContext evaluationContext, Content dataContent, DataTree<object>.Scope scope)
		{
			Name = name;
			Parents = parents;
			EvaluationContext = evaluationContext;
			DataContent = dataContent;
			Scope = scope;
		}

		/// <summary>
		/// Copies name, parents and context from the source scope; only content, values and
		/// additional expressions are supplied.
		/// </summary>
		private DataScope2(IDataScopeInternal source, Content dataContent, DataTree<object>.Scope scope, IEnumerable<ExpressionInfo> additionalExpressions)
		{
			Name = source.Name;
			Parents = source.Parents;
			EvaluationContext = source.EvaluationContext;
			DataContent = dataContent;
			Scope = scope;
			this.additionalExpressions = additionalExpressions;
		}

		public string Name
		{
			get;
			private set;
		}

		public IDataScope[] Parents
		{
			get;
			private set;
		}

		public int Id => Scope.Id;
		public DataTree<object>.Scope Scope
		{
			get;
			private set;
		}

		public Content DataContent
		{
			get;
			private set;
		}

		public IEvaluationContext EvaluationContext
		{
			get;
			private set;
		}
		/// <summary>
		/// Null for scopes built by the internal constructor; only IncreaseRowNumber sets it.
		/// </summary>
		private readonly IEnumerable<ExpressionInfo> additionalExpressions;
		private IEnumerable<ExpressionInfo> AdditionalExpressions => additionalExpressions;

		public object Evaluate(ExpressionInfo info)
		{
			if (info == null)
			{
				return null;
			}
			else if (!info.IsConstant)
			{
				// Non-constant expressions that match a field return the value already stored in
				// the scope instead of being evaluated again; constants and unmatched expressions
				// go to the evaluation context.
				var fieldIndex = DataContent.IndexOfField(info);
				if (fieldIndex >= 0)
				{
					return Scope.Values[fieldIndex];
				}
			}

			return info.Evaluate(EvaluationContext);
		}

		public bool IsValid(ExpressionInfo info)
		{
			return info.IsValid();
		}

		public object GetFieldValue(int index)
		{
			return Scope.Values[index];
		}

		public IDataScopeInternal GetRegion(string groupName)
		{
			// No regions are resolved here; every group name yields null.
			return null;
		}

		/// <summary>
		/// Rebuilds function, compound and cast nodes recursively; other nodes are returned
		/// unchanged, so a null qualifier stays null.
		/// </summary>
		private static ExpressionInfo ReplaceRowNumbers(ExpressionInfo info, Dictionary<ExpressionInfo, int> rowNumbers)
		{
			if (info is FunctionExpressionInfo func)
			{
				if (func.Qualifier == null && string.Equals(func.MethodName, "RowNumber", StringComparison.OrdinalIgnoreCase))
				{
					// An unqualified RowNumber call, matched case-insensitively, becomes an
					// integer constant; if no number was recorded for the call, TryGetValue leaves
					// 0.
					rowNumbers.TryGetValue(func, out int rowNumber);
					return new ConstantExpressionInfo("", rowNumber, ExpressionResultType.Integer, false);
				}

				var newQualifier = ReplaceRowNumbers(func.Qualifier, rowNumbers);
				var newArgs = func.Arguments.Select(a => ReplaceRowNumbers(a, rowNumbers));
				return new FunctionExpressionInfo("", info.ResultType, newQualifier, func.MethodName, newArgs.ToArray());
			}
			else if (info is CompoundExpressionInfo comp)
			{
				var newInfoLeft = ReplaceRowNumbers(comp.InfoLeft, rowNumbers);
				var newInfoRight = ReplaceRowNumbers(comp.InfoRight, rowNumbers);
				return new CompoundExpressionInfo("", info.ResultType, newInfoLeft, newInfoRight, comp.OperatorType);
			}
			else if (info is IntrinsicCastExpressionInfo intrinsic)
			{
				var newValue = ReplaceRowNumbers(intrinsic.Value, rowNumbers);
				return new IntrinsicCastExpressionInfo("", newValue, info.ResultType, intrinsic.IntrinsicType);
			}

			return info;
		}

		/// <summary>
		/// Yields earlier additional expressions first, then every node of each field's flattened
		/// expression tree; the caller removes duplicates.
		/// </summary>
		private static IEnumerable<ExpressionInfo> CollectExpressions(IDataScopeInternal dataScope)
		{
			if ((dataScope as DataScope2)?.AdditionalExpressions != null)
			{
				foreach (var expression in (dataScope as DataScope2).AdditionalExpressions)
				{
					yield return expression;
				}
			}

			foreach (var field in dataScope.DataContent.Fields)
			{
				foreach (var piece in ExpressionTreeExtensions.Flatten(field))
				{
					yield return piece;
				}
			}
		}
	}
}

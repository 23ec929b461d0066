using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interactivity;
using GrapeCity.ActiveReports.Rendering.RenderingTree.Tools;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ExpressionCompiler
	{
		#region data

		private readonly IExpressionEvaluatorService _constEvaluator;
		private readonly bool _isThemed;
		private readonly Content _dataContent;
		private readonly bool _isRenderTimeItem;

		private bool _isConst = true;
		private bool _requiresRenderingServices = false;
		private bool _staticFlag = true;
		private bool _hasThemeRefs = false;

		#endregion

		public ExpressionCompiler(IExpressionEvaluatorService constEvaluator, bool isThemed, Content dataContent, bool isRenderTimeItem = false)
		{
			_constEvaluator = constEvaluator;
			_isThemed = isThemed;
			_dataContent = dataContent;
			_isRenderTimeItem = isRenderTimeItem;
		}

		public bool IsConst { get => _isConst; private set => _isConst = value; }

		public bool RequiresRenderingServices { get => _requiresRenderingServices; private set => _requiresRenderingServices = value; }

		public bool IsStatic { get => _staticFlag; private set => _staticFlag = value; }

		public bool HasThemeRefs { get => _hasThemeRefs; private set => _hasThemeRefs = value; }

		/// <summary>
		/// Uses ValueConverter with defval as the fallback when a value cannot be converted.
		/// </summary>
		public EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval)
		{
			return this.CompileExpression(expression, (object a) => ValueConverter.ChangeType<T>(a, defval), defval);
		}

		public EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, Func<object, T> convert, T defval = default, string dataSetName = null)
		{
			// The theme check runs before the null check, so it is also called when the expression
			// is null.
			if (expression.IsThemeExpression())
				HasThemeRefs = true;

			if (expression == null)
				return ExpressionConverter.New<T>(convert(null));

			// The quoted empty literal is normalized to the shared EmptyString instance before the
			// constant check.
			if (expression.Expression == "\"\"")
				expression = ExpressionInfo.EmptyString;

			// constant expression
			if (expression.IsConstant)
			{
				// constants always produce string
				if (expression.ResultType == ExpressionResultType.String && typeof(T) == typeof(string))
				{
					// Returns defval when the constant value is null.
					var val = (T)(object)((ConstantExpressionInfo) expression).Value;
					return ExpressionConverter.New<T>(val != null ? val : defval);
				}

				// convert type at compile time
				return CompileConstExpression<T>(_constEvaluator, expression, convert);
			}

			// Any expression that is not constant clears IsConst for the whole compiler, and the
			// flag is never set back.
			IsConst = false;
			// Data-time or parameter references let a theme expression be evaluated in the current
			// data scope, but not for render-time items.
			var newIsSameDataScope = !_isRenderTimeItem && (expression.HasDataTimeRefs() || expression.HasParamsRefs());
			var isOtherScope = (expression.IsThemeExpression() && (_isThemed || newIsSameDataScope)) || (expression.IsPageLevelExpression() || expression.HasMeReferences() || expression.HasDocumentMapReferences() || expression.HasCumulativeExpressions()) || expression.HasIdentifierRefs(new[] { "PartProperties" });
			RequiresRenderingServices |= isOtherScope;
			// IsStatic stays true only while no compiled expression depends on data time, page
			// level, Me, document map, cumulative values or PartProperties.
			IsStatic &= !expression.HasDataTimeRefs() && !expression.IsPageLevelExpression() && !expression.HasMeReferences() && !expression.HasDocumentMapReferences() && !expression.HasCumulativeExpressions() && !expression.HasIdentifierRefs(new[] { "PartProperties" });

			if (!isOtherScope)
			{
				// A plain field reference becomes a direct field lookup by index; an empty scope
				// converts null instead of reading a field.
				var index = TablixExtensions2.IndexOfField(_dataContent, expression);
				if (index >= 0)
				{
					return ExpressionConverter.New<T>(new ScopeFunc<T>((scope) => !scope.Scope.IsEmpty ? convert(scope.GetFieldValue(index)) : convert(null)));
				}
			}
			else if (newIsSameDataScope)
			{
				return this.CompileThemeExpression(expression, dataSetName, convert);
			}

			// generic expression
			return CompileGenericExpression<T>(expression, convert);
		}

		private EvalFunc<T> CompileThemeExpression<T>(ExpressionInfo expression, string dataSetName, Func<object, T> convert)
		{
			// Known fields become "$hyf3d" calls with their field index, which
			// DataScopeExpressionContext resolves through GetFieldValue. CumulativeTotal calls are
			// left as they are.
			var replaced = expression.Replace(a =>
			{
				if (a.IsFunc("CumulativeTotal"))
					return Tuple.Create(a, false);
				var index = TablixExtensions2.IndexOfField(_dataContent, a);
				if (index >= 0)
					return Tuple.Create((ExpressionInfo)new FunctionExpressionInfo("", ExpressionResultType.Object, null, "$hyf3d", new ExpressionInfo[] { ExpressionInfo.Constant(index) }), false);
				return Tuple.Create(a, true);
			});

			var fn = Eval.Compile(replaced);
			return ExpressionConverter.New<T>(new ScopeFunc<T>(scope =>
			{
				var context = Eval.CreateContext(new DataScopeExpressionContext(scope, dataSetName));
				var value = fn(context).ToObject();
				return convert(value);
			}));
		}

		private static EvalFunc<T> CompileGenericExpression<T>(ExpressionInfo expression, Func<object, T> convert)
		{
			var exprFn = Eval.Compile(expression);
			return ExpressionConverter.New<T>(new ScopeFunc<T>(scope =>
			{
				object value;
				// Scopes that are expression contexts use the compiled delegate; other scopes fall
				// back to evaluating the expression.
				if (scope is IExpressionContext ctx)
				{
					var result = exprFn(Eval.CreateContext(ctx)).ToObject();
					value = result;
				}
				else
				{
					value = scope.Evaluate(expression);
				}

				return convert(value);
			}));
		}

		private static EvalFunc<T> CompileConstExpression<T>(IExpressionEvaluatorService constEvaluator, ExpressionInfo expression, Func<object, T> convert)
		{
			var value = constEvaluator.Evaluate(expression);
			return ExpressionConverter.New<T>(convert(value));
		}

		private class DataScopeExpressionContext : IExpressionContext, IDynamicObject
		{
			private readonly IDataScopeInternal original;
			private readonly string dataSetName;

			public DataScopeExpressionContext(IDataScopeInternal original, string dataSetName)
			{
				this.original = original;
				this.dataSetName = dataSetName;
			}

			public object GetValue(string name)
			{
				return original.EvaluationContext.GetValue(name);
			}

			public object Invoke(string name, object[] args)
			{
				if (name == "$hyf3d")
					return original.GetFieldValue((int)args[0]);
				// CumulativeTotal gets the data set name appended as an extra argument; the match
				// ignores case.
				return string.Equals(name, "CumulativeTotal", StringComparison.OrdinalIgnoreCase) ? original.EvaluationContext.Invoke(name, args.AddItem(dataSetName)) : original.EvaluationContext.Invoke(name, args);
			}

			public System.Globalization.CultureInfo Culture => original.EvaluationContext.Culture;
		}
	}
}

/*
 * Turns report expressions into scope-evaluating delegates. Constant expressions are evaluated
 * once, here, and wrapped in a delegate that returns that fixed result. Other expressions become
 * delegates that evaluate against whatever data scope they are invoked with.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	static class ExpressionCompiler2
	{
		/// <summary>
		/// Shared so that every constant boolean reuses one of two delegates.
		/// </summary>
		static readonly EvalFunc<bool> TrueValue = ExpressionConverter.New(new ScopeFunc<bool>(_ => true));
		static readonly EvalFunc<bool> FalseValue = ExpressionConverter.New(new ScopeFunc<bool>(_ => false));

		/// <summary>
		/// Fallback for constants whose value is not a bool: a null or empty result gives false,
		/// and anything else is true only if it equals Variant.True.
		/// </summary>
		static bool EvalLogical(ExpressionInfo expr)
		{
			var result = Eval.Compile(expr, null).Invoke(Eval.GlobalContext);
			if (result.IsNullOrEmptyString)
				return false;
			return result == Variant.True;
		}

		public static EvalFunc<bool> CompileBool(this ExpressionInfo expr)
		{
			if (expr.IsConstant)
			{
				var constResult = expr.EvalConst(false);
				return constResult is bool value ? (value ? TrueValue : FalseValue) : EvalLogical(expr) ? TrueValue : FalseValue;
			}
			return ExpressionConverter.New((IDataScopeInternal scope) => scope.EvaluateBool(expr));
		}

		public static EvalFunc<string> CompileString(this ExpressionInfo expr)
		{
			if (expr.IsConstant)
			{
				// Computed once, so each invocation returns this same string whatever the scope.
				var result = expr.EvalConstString();
				return ExpressionConverter.New((IDataScopeInternal scope) => result);
			}
			return ExpressionConverter.New((IDataScopeInternal scope) => Convert.ToString(scope.Evaluate(expr)));
		}
	}
}

/*
 * Turns report ExpressionInfo values into EvalFunc delegates that are later run against an
 * IDataScopeInternal: CompileBool gives bool results and CompileString gives string results.
 * Constant expressions are evaluated once at compile time, so the delegate returned for them
 * ignores the scope it receives. Other expressions are captured in small closure objects, and each
 * call evaluates them against the scope passed in. Constant booleans share two static delegates
 * instead of building a new one per call.
 */
using System;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal static class ExpressionCompilerExtensions
	{
		/// <summary>
		/// Every constant CompileBool result reuses TrueValue or FalseValue; both come from the
		/// single ConstantResultProvider instance and never read the scope.
		/// </summary>
		private static readonly EvalFunc<bool> TrueValue = jth.New<bool>(new jtg<bool>(ExpressionCompilerExtensions.ConstantResultProvider.Instance.ReturnTrue));

		private static readonly EvalFunc<bool> FalseValue = jth.New<bool>(new jtg<bool>(ExpressionCompilerExtensions.ConstantResultProvider.Instance.ReturnFalse));

		/// <summary>
		/// Used for constant expressions whose EvalConst result is not a bool: compiles the
		/// expression and runs it in Eval.GlobalContext. A null or empty-string result counts as
		/// false; any other result is true only when it equals Variant.True.
		/// </summary>
		private static bool EvaluateConstantBool(ExpressionInfo expression)
		{
			Variant variant = GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.Compile(expression, null).Invoke(GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation.Eval.GlobalContext);
			if (variant.IsNullOrEmptyString)
			{
				return false;
			}
			return variant == Variant.True;
		}

		public static EvalFunc<bool> CompileBool(this ExpressionInfo expr)
		{
			ExpressionCompilerExtensions.BoolExpressionClosure closure = new ExpressionCompilerExtensions.BoolExpressionClosure();
			closure.expr = expr;
			if (closure.expr.IsConstant)
			{
				object obj = closure.expr.EvalConst(false);
				bool value;
				if (obj is bool)
				{
					value = (bool)obj;
					if (!value)
					{
						return FalseValue;
					}
					return TrueValue;
				}
				// A non-bool constant is reinterpreted here; for example, a constant empty string
				// yields FalseValue.
				value = EvaluateConstantBool(closure.expr);
				if (!value)
				{
					return FalseValue;
				}
				return TrueValue;
			}
			return jth.New<bool>(new jtg<bool>(closure.EvaluateBool));
		}

		public static EvalFunc<string> CompileString(this ExpressionInfo expr)
		{
			ExpressionCompilerExtensions.StringExpressionClosure closure = new ExpressionCompilerExtensions.StringExpressionClosure();
			closure.expr = expr;
			// The constant string is computed once and kept in a ConstantStringHolder, so every
			// later call returns that same value.
			if (closure.expr.IsConstant)
			{
				ExpressionCompilerExtensions.ConstantStringHolder holder = new ExpressionCompilerExtensions.ConstantStringHolder();
				holder.result = closure.expr.EvalConstString();
				return jth.New<string>(new jtg<string>(holder.GetResult));
			}
			return jth.New<string>(new jtg<string>(closure.EvaluateString));
		}

		[Serializable]
		private sealed class ConstantResultProvider
		{
			public static readonly ExpressionCompilerExtensions.ConstantResultProvider Instance = new ExpressionCompilerExtensions.ConstantResultProvider();

			internal bool ReturnTrue(IDataScopeInternal dataScope)
			{
				return true;
			}

			internal bool ReturnFalse(IDataScopeInternal dataScope)
			{
				return false;
			}
		}

		private sealed class BoolExpressionClosure
		{
			public ExpressionInfo expr;

			internal bool EvaluateBool(IDataScopeInternal dataScope)
			{
				return EvalServiceExtension.EvaluateBool(dataScope, expr);
			}
		}

		private sealed class StringExpressionClosure
		{
			public ExpressionInfo expr;

			internal string EvaluateString(IDataScopeInternal dataScope)
			{
				// Convert.ToString turns a null evaluation result into an empty string rather than
				// null.
				return Convert.ToString(dataScope.Evaluate(expr));
			}
		}

		private sealed class ConstantStringHolder
		{
			public string result;

			internal string GetResult(IDataScopeInternal dataScope)
			{
				return result;
			}
		}
	}
}

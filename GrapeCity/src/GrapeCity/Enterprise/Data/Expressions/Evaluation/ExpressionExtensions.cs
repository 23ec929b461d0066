/*
 * Evaluates ExpressionInfo objects in two ways. EvalConst uses no caller context, and Evaluate
 * wraps a caller-supplied dynamic object as the compiler context. Both check cases in the same
 * order: null or invalid input gives null, plain non-expression text is parsed as a literal,
 * constant and Nothing nodes return directly, and only after that is the expression compiled and
 * invoked. EvalConstString formats EvalConst's result.
 */
using System;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.Data;

namespace GrapeCity.Enterprise.Data.Expressions.Evaluation
{
	/// <summary>
	/// Provides basic dynamic expression evaluation support.
	/// </summary>
	public static class ExpressionExtensions
	{
		/// <summary>
		/// Adapts an IDynamicObject to the compiler's context interface by exposing it as App.
		/// </summary>
		private class Context : GrapeCity.Data.ExpressionInfo.Compilation.ExpressionCompiler2.IContext
		{
			public Context(IDynamicObject externalContext)
			{
				App = externalContext;
			}
			public IDynamicObject App { get; }
		}

		public static object EvalConst(this ExpressionInfo expression, bool takeTypeFromExpression = false)
		{
			if (expression == null || !GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsValid(expression))
			{
				return null;
			}
			if (!expression.IsExpression)
			{
				if (!takeTypeFromExpression)
				{
					// When takeTypeFromExpression is false, only the raw text is parsed; otherwise
					// the whole expression object goes to the parser.
					return GrapeCity.Data.ExpressionInfo.Compilation.ResultParser.Parse(expression.Expression);
				}
				return GrapeCity.Data.ExpressionInfo.Compilation.ResultParser.Parse(expression);
			}
			if (expression is ConstantExpressionInfo constantExpressionInfo)
			{
				return constantExpressionInfo.Value;
			}
			if (expression is NothingExpressionInfo)
			{
				return null;
			}
			// Invoked against the global evaluation context only, so nothing supplied by a caller
			// is available here.
			return GrapeCity.Data.ExpressionInfo.Compilation.ExpressionCompiler2.Compile(expression, null).Invoke(GrapeCity.Data.ExpressionInfo.Compilation.ExpressionCompiler2.EvaluationContext2.Global).ToObject();
		}

		public static string EvalConstString(this ExpressionInfo expression)
		{
			object obj = expression.EvalConst();
			if (obj != null)
			{
				// Invariant culture keeps output independent of the thread culture, so 1.5 stays
				// "1.5".
				return Convert.ToString(obj, global::System.Globalization.CultureInfo.InvariantCulture);
			}
			return null;
		}

		public static Variant Evaluate(this ExpressionInfo expression, IDynamicObject context)
		{
			if (expression == null || !GrapeCity.Enterprise.Data.Expressions.ExpressionExtensions.IsValid(expression))
			{
				return Variant.Null;
			}
			if (!expression.IsExpression)
			{
				return Variant.FromObject(GrapeCity.Data.ExpressionInfo.Compilation.ResultParser.Parse(expression.Expression));
			}
			if (expression is ConstantExpressionInfo constantExpressionInfo)
			{
				return Variant.FromObject(constantExpressionInfo.Value);
			}
			if (expression is NothingExpressionInfo)
			{
				return Variant.Null;
			}
			// Compilation happens on every call, and a new context wrapper is built each time.
			var compiledExpression = GrapeCity.Data.ExpressionInfo.Compilation.ExpressionCompiler2.Compile(expression, null);
			Context externalContext = new Context(context);
			return compiledExpression.Invoke(externalContext);
		}
	}
}

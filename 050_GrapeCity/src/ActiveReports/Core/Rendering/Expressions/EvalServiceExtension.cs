/*
 * Evaluates report expressions through an evaluator service and converts the result to the type
 * the caller asks for. Each service-based overload returns the caller's default when the service
 * is null, the expression is empty or the result is null. Typed results go through ConvertTo,
 * which uses the invariant culture and maps the text "NaN" to float or double NaN. Enum targets
 * are evaluated as strings and parsed only when the name is defined. A separate overload compiles
 * an expression and runs it against a given context, without a service.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Expressions
{
	public static class EvalServiceExtension
	{
		public static string EvaluateLength(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, string defVal)
		{
			if (evaluator == null)
				return defVal;
			if (exp.IsNullOrEmpty())
				return defVal;
			var result = evaluator.Evaluate(exp);
			if (result == null)
				return defVal;
			// Length values use their own explicit string conversion instead of Convert.ToString.
			if (result is Length)
				return (string)(Length)result;
			return Convert.ToString(result);
		}

		public static T Evaluate<T>(this IExpressionEvaluatorService evaluator, ExpressionInfo exp)
		{
			// The fallback is default(T), so a failed int lookup yields 0 and a reference type
			// yields null.
			return evaluator.Evaluate(exp, default(T));
		}

		public static bool EvaluateBool(this IExpressionEvaluatorService evaluator, ExpressionInfo exp)
		{
			return evaluator.Evaluate(exp, false);
		}

		public static bool Evaluate(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, bool defVal)
		{
			if (evaluator == null || exp.IsNullOrEmpty())
				return defVal;

			// Constant expressions are evaluated in place, without a call to the service.
			var val = exp.IsConstant ? exp.EvalConst(false) : evaluator.Evaluate(exp);
			return (bool)ConvertTo(val, typeof(bool), defVal);
		}

		public static T Evaluate<T>(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, T defVal)
		{
			if (evaluator == null)
				return defVal;
			if (exp.IsNullOrEmpty())
				return defVal;

			var type = typeof(T);
			// For an enum, an evaluated "Left" parses only if that exact, case-sensitive name is
			// defined; otherwise defVal is returned.
			if (type.IsEnum)
			{
				var sVal = evaluator.Evaluate<string>(exp);
				if (sVal == null || !Enum.IsDefined(type, sVal))
					return defVal;
				return (T)Enum.Parse(type, sVal);
			}
			return (T)ConvertTo(evaluator.Evaluate(exp), type, defVal);
		}

		private static object ConvertTo(object refValue, Type type, object defVal)
		{
			if (refValue == null)
				return defVal;
			// Nullable targets convert to their underlying type, so an int? request runs
			// ChangeType to int and the boxed result still unboxes as int?.
			var underlyingType = Nullable.GetUnderlyingType(type);
			if (underlyingType != null)
				type = underlyingType;
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Single:
					// Only a value equal to the string "NaN" matches here; anything else falls
					// through to ChangeType.
					if (Equals(refValue, "NaN"))
						return float.NaN;
					break;
				case TypeCode.Double:
					if (Equals(refValue, "NaN"))
						return double.NaN;
					break;
				case TypeCode.String:
					// Strings skip ChangeType, so any value becomes text, formatted with the
					// invariant culture.
					return Convert.ToString(refValue, CultureInfo.InvariantCulture);
			}
			return Convert.ChangeType(refValue, type, CultureInfo.InvariantCulture);
		}

		public static object Evaluate(this ExpressionInfo expr, IExpressionContext context)
		{
			if (expr == null)
				return null;
			// The expression is compiled again on every call; nothing is cached.
			var ret = Eval.Compile(expr, null);
			return ret(Eval.CreateContext(context)).ToObject();
		}
	}
}

/*
 * Reads typed values out of report expressions and returns the caller's default when the evaluator
 * is null, the expression is empty, or the result is null. The generic and bool Evaluate overloads
 * pass their results to ConvertTo, which converts with the invariant culture; enum targets are
 * matched by name first. EvaluateLength keeps a Length result in its own string form. The last
 * Evaluate compiles the expression against an IExpressionContext and does not use the service.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Expressions
{
    /// <summary>
    ///  This class extensions encapsulates evaluate expression logic since IExpressionEvaluatorService is not expandable
    /// </summary>
    public static class EvalServiceExtension
    {
        public static string EvaluateLength(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, string defVal)
        {
            if (evaluator == null)
                return defVal;
            if (exp.IsNullOrEmpty())
                return defVal;
            var val = evaluator.Evaluate(exp);
            if (val == null)
                return defVal;
            // A PageReportModel.Length becomes text through its explicit string conversion;
            // anything else goes through Convert.ToString, which uses the current culture rather
            // than the invariant one used by ConvertTo.
            if (val is GrapeCity.ActiveReports.PageReportModel.Length l)
                return (string)l;
            return Convert.ToString(val);
        }



        public static T Evaluate<T>(this IExpressionEvaluatorService evaluator, ExpressionInfo exp)
        {
            return Evaluate(evaluator, exp, default(T));
        }

        public static bool EvaluateBool(this IExpressionEvaluatorService evaluator, ExpressionInfo exp)
        {
            return Evaluate(evaluator, exp, false);
        }

        public static bool Evaluate(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, bool defVal)
        {
            if (evaluator == null || exp.IsNullOrEmpty())
                return defVal;
            // Constant expressions are evaluated directly without calling the service, but the
            // null-evaluator check above still applies to them.
            var ret = exp.IsConstant ? GrapeCity.Enterprise.Data.Expressions.Evaluation.ExpressionExtensions.EvalConst(exp, false) : evaluator.Evaluate(exp);
            // A null result gives defVal; other values convert with the invariant culture and
            // throw if they cannot become bool.
            return (bool) ConvertTo(ret, typeof(bool), defVal);
        }

        public static T Evaluate<T>(this IExpressionEvaluatorService evaluator, ExpressionInfo exp, T defVal)
        {
            if (evaluator == null)
                return defVal;
            if (exp.IsNullOrEmpty())
                return defVal;

            var type = typeof(T);
            // Enum targets are matched by member name, so a result of "1" or a differently cased
            // name fails Enum.IsDefined and yields defVal, and Enum.Parse below cannot throw.
            if (type.IsEnum)
            {
                var str = evaluator.Evaluate<string>(exp);
                if (str == null || !Enum.IsDefined(type, str))
                    return defVal;
                return (T) Enum.Parse(type, str);
            }

            return (T)ConvertTo(evaluator.Evaluate(exp), type, defVal);
        }

        private static object ConvertTo(object value, Type type, object defVal)
        {
            if (value == null)
                return defVal;
            // Nullable targets convert to their underlying type, so an int? target receives a
            // boxed int.
            var nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                type = nullable;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Single:
                    if (object.Equals(value, "NaN"))
                        return float.NaN;
                    break;
                case TypeCode.Double:
                    if (object.Equals(value, "NaN"))
                        return double.NaN;
                    break;
                case TypeCode.String:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            // The invariant culture makes "1.5" convert to 1.5 for a double target whatever the
            // current culture is; a value with no conversion throws here instead of returning
            // defVal.
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public static object Evaluate(this ExpressionInfo expr, IExpressionContext context)
        {
            if (expr == null)
                return null;

            // The expression is compiled again on every call and run against a context built from
            // the supplied IExpressionContext.
            var compiledExpression = Eval.Compile(expr);
            var evaluationContext = Eval.CreateContext(context);
            var result = compiledExpression(evaluationContext);
            return result.ToObject();
        }
    }
}

/*
 * Compiles boolean and string expressions into EvalFunc delegates. Constants are evaluated once
 * when compiled, and everything else is evaluated by the data scope on each call.
 */
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Expression Extension methods
    /// </summary>
    internal static class ExpressionEvalExtensions
    {
        /// <summary>
        /// Shared delegates returned for every constant boolean expression, so constant expressions
        /// allocate no new ones.
        /// </summary>
        private static readonly EvalFunc<bool> TrueValue =
            EvalFuncFactory.New(dataScope => true);

        private static readonly EvalFunc<bool> FalseValue =
            EvalFuncFactory.New(dataScope => false);

        /// <summary>
        /// Evaluates the expression to boolean
        /// </summary>
        private static bool ToBoolean(ExpressionInfo expression)
        {
            // Used for constants whose value is not a bool. The expression is evaluated in the
            // global context; a null or empty-string result gives false, and only a Variant equal
            // to Variant.True gives true.
            var f = Eval.Compile(expression, null);
            Variant t = f(Eval.GlobalContext);
            if (t.IsNullOrEmptyString)
                return false;

            return t == Variant.True ;
        }

        /// <summary>
        /// Create compiled function for expression
        /// </summary>
        /// <returns>Compiled fn</returns>
        public static EvalFunc<bool> CompileBool(this ExpressionInfo expr)
        {
            // expression is constant - calculate once
            if (expr.IsConstant)
            {
                // EvalConst is tried first; ToBoolean runs only when it yields something other
                // than a bool.
                var c = expr.EvalConst(false);

                if (c is bool b)
                    return b ? TrueValue : FalseValue;

                return ToBoolean(expr) ? TrueValue : FalseValue;
            }
            return EvalFuncFactory.New(dataScope => dataScope.EvaluateBool(expr));
        }

        public static EvalFunc<string> CompileString(this ExpressionInfo expr)
        {
            if (expr.IsConstant)
            {
                // The constant string is computed once and captured. Non-constant results go
                // through Convert.ToString, which gives an empty string for null.
                var result = expr.EvalConstString();
                return EvalFuncFactory.New(dataScope => result);
            }
            return EvalFuncFactory.New(dataScope => System.Convert.ToString(dataScope.Evaluate(expr)));
        }
    }
}

/*
 * Collects the RowNumber calls without a qualifier inside an expression tree, and builds
 * field-reference expression text from a field name. Flatten recurses through function qualifiers
 * and arguments, both sides of compound expressions and cast operands, and yields matches in
 * left-to-right order; other node kinds yield nothing.
 */
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

    static class ExpressionTreeExtensions
    {
        internal static IEnumerable<ExpressionInfo> Flatten(this ExpressionInfo e)
        {
            // Casting to object lets a null node match no type pattern and yield nothing, so
            // recursing into a missing qualifier is harmless.
            switch ((object)e)
            {
                // A match is yielded whole, without searching its arguments; a RowNumber call with
                // a qualifier is searched like any other function.
                case FunctionExpressionInfo f when f.Qualifier == null && f.MethodName.Equals("RowNumber", System.StringComparison.OrdinalIgnoreCase):
                    yield return e;
                    break;
                case FunctionExpressionInfo f:
                    foreach (var expr in f.Qualifier.Flatten())
                    {
                        yield return expr;
                    }
                    foreach (var arg in f.Arguments)
                    {
                        foreach (var expr in arg.Flatten())
                        {
                            yield return expr;
                        }
                    }
                    break;
                case CompoundExpressionInfo c:
                    foreach (var expr in c.InfoLeft.Flatten()) yield return expr;
                    foreach (var expr in c.InfoRight.Flatten()) yield return expr;
                    break;
                case IntrinsicCastExpressionInfo c:
                    foreach (var expr in c.Value.Flatten()) yield return expr;
                    break;
            }

        }

        /// <summary>
        /// Quotes are doubled first; "Amount" gives =Fields!Amount.Value, while "Order Date" or
        /// "_id" fail the identifier check and give =Fields.Item("Order Date").Value.
        /// </summary>
        public static ExpressionInfo ToFieldExpression(this string name)
        {
            var escaped = name.Replace("\"", "\"\"");
            var format = IsValidVBIdentifier(escaped)
                ? "=Fields!{0}.Value"
                : "=Fields.Item(\"{0}\").Value";
            return string.Format(format, escaped);
        }

        private static bool IsValidVBIdentifier(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            if (char.IsDigit(name, 0) || name[0] == '_') return false;
            for (var i = 0; i < name.Length; ++i)
            {
                if (!char.IsLetterOrDigit(name, i) && name[i] != '_') return false;
            }
            return true;
        }
    }
}

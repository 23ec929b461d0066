/*
 * Turns text into typed values. One overload recognizes boolean words and otherwise returns the
 * string unchanged. The other converts an expression's text according to its ResultType, and
 * conversion exceptions reach the caller.
 */
using System;

using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.Data.ExpressionInfo.Compilation
{
    static class ResultParser
    {
        // Returns a boolean when the string represents one, otherwise the string itself.
        public static object Parse(string s)
		{
            // Case is ignored, so "FALSE" gives false and "TRUE" gives true. "yes" or "1" comes
            // back as the original string.
            if (string.Equals(s, bool.FalseString, StringComparison.OrdinalIgnoreCase))
				return false;
			else if (string.Equals(s, bool.TrueString, StringComparison.OrdinalIgnoreCase))
				return true;
			else
				return s;
		}

        // Converts the expression text into a value of the expression's result type.
        public static object Parse(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            switch (expression.ResultType)
            {
                case ExpressionResultType.Integer:
                    // Text "42" gives 42, while "4.2" fails to convert.
                    return Convert.ToInt32(expression.Expression);
                case ExpressionResultType.DateTime:
                    return Convert.ToDateTime(expression.Expression);
                case ExpressionResultType.Float:
                    // Yields a float rather than a double, so "0.1" becomes the nearest
                    // single-precision value.
                    return Convert.ToSingle(expression.Expression);
                case ExpressionResultType.Boolean:
                    // Unlike Parse(string), text that is not a boolean word throws here instead of
                    // being returned.
                    return Convert.ToBoolean(expression.Expression);
                default:
                    // Covers every other result type by returning the expression as text.
                    return Convert.ToString(expression.Expression);
            }
        }
    }
}

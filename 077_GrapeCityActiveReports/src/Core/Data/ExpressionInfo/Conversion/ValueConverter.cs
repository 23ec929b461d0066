/*
 * Turns raw values into typed objects: one overload maps a string to a boxed bool when it spells
 * true or false, and the other converts an expression's stored value according to its declared
 * result type.
 */
using System;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Data.ExpressionInfo.Conversion
{
    internal static class ValueConverter
    {
        public static object Parse(string s)
        {
            // The match ignores case, so "TRUE", "true" and "True" all give true; any other
            // string, null included, is returned unchanged.
            if (string.Equals(s, bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (string.Equals(s, bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return s;
        }

        public static object Parse(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            switch (expression.ResultType)
            {
                case ExpressionResultType.Integer:
                    return Convert.ToInt32(expression.Expression);
                case ExpressionResultType.DateTime:
                    return Convert.ToDateTime(expression.Expression);
                case ExpressionResultType.Float:
                    // Gives a single-precision float, not a double.
                    return Convert.ToSingle(expression.Expression);
                case ExpressionResultType.Boolean:
                    return Convert.ToBoolean(expression.Expression);
                default:
                    return Convert.ToString(expression.Expression);
            }
        }
    }
}

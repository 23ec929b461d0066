/*
 * Turns an expression into a readable name. A plain field reference becomes its field name split
 * into words. An aggregate call over a field becomes that name followed by the aggregate in
 * parentheses. Anything else falls back to the raw expression text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    internal static class ExpressionDisplayHelper
    {
        private static List<string> aggregates = new List<string> { "Empty", "Sum", "Avg", "Max", "Min", "Count", "CountDistinct", "CountRows", "StDev", "StDevP", "Var", "VarP", "First", "Last", "Aggregate", "Median", "Mode", "DistinctSum", "AggregateIf", "ToArray" };

        public static string GetDisplayName(this GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Expression)
        {
            if (Expression.IsEmptyString)
                return "stubField";
            var fieldName = GetFieldNameFromExpression(Expression);
            // A space goes before each capital that follows a character other than a capital or
            // space, so UnitPrice becomes Unit Price and SKU stays SKU.
            if (!string.IsNullOrEmpty(fieldName))
                return Regex.Replace(fieldName, "([^A-Z ])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();

            var fn = Expression as FunctionExpressionInfo;
            // Matching is by substring and the first hit in the list wins, so a method named Count
            // maps to Count rather than CountDistinct.
            var aggregate = fn != null ? aggregates.Where(x => x.Contains(fn.MethodName)).FirstOrDefault() : null;
            if (aggregate != null)
            {
                var f = GetFieldNameFromExpression(Expression.Children().FirstOrDefault() as ExpressionInfo);
                if (!String.IsNullOrEmpty(f))
                {
                    f = Regex.Replace(f, "([^A-Z ])([A-Z])", "$1 $2", RegexOptions.Compiled).Trim();
                    return f + " (" + aggregate + ")";
                }
            }
            return Expression.Expression;
        }

        private static string GetFieldNameFromExpression(ExpressionInfo expression)
        {
            // Only an identifier named Value whose qualifier resolves a Fields reference counts as
            // a field. A null or any other expression yields null, so the caller falls through to
            // the next case.
            if (expression is IdentifierExpressionInfo identifier && identifier.Identifier == "Value")
            {
                var fields = identifier.Qualifier.FindReference("Fields");
                if (fields != null)
                {
                    if (fields is ConstantExpressionInfo constant)
                    {
                        return constant.Value.ToString();
                    }
                    return fields.ToString();
                }
            }
            return null;
        }
    }
}

/*
 * Rewrites parameter references in an expression from the designer's UI notation to the
 * Parameters!Name.Value form and parses the result into an ExpressionInfo.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal static class ExpressionPatternConverter
    {
        /// <summary>
        /// Returns an empty expression when the input is null or parses as empty. Each parameter
        /// name is put into both patterns, and every occurrence of the source text is replaced by
        /// plain string replacement. For example, the target pattern with the name Region yields
        /// Parameters!Region.Value.
        /// </summary>
        private static ExpressionInfo ConvertExpressionToPattern(string expression, IEnumerable<ParameterViewModel2> parameters, string sourcePattern, string targetPattern)
        {
            if (ExpressionInfo.FromString(expression ?? string.Empty).IsNullOrEmpty())
            {
                return string.Empty;
            }

            if (parameters == null || !parameters.Any())
                return expression;
            foreach (var parameter in parameters)
            {
                var original = string.Format(sourcePattern, parameter.Name);
                if (expression.Contains(original))
                {
                    var replacement = string.Format(targetPattern, parameter.Name);
                    expression = expression.Replace(original, replacement);
                }
            }

            return ExpressionInfo.Parse(expression);
        }

        /// <summary>
        /// Null text or an empty parameter list returns the text as is, converted implicitly to
        /// ExpressionInfo without any rewrite.
        /// </summary>
        internal static ExpressionInfo PrepareExpression(string expression, IEnumerable<ParameterViewModel2> parameters)
        {
            if (expression == null || parameters == null || !parameters.Any())
                return expression;
            return ConvertExpressionToPattern(expression, parameters, ParameterSubstitutor.UIRepresentationParameterPattern, "Parameters!{0}.Value");
        }
    }
}

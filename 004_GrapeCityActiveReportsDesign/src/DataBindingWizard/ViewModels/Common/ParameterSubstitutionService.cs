/*
 * Replaces Parameters!Name.Value references in an expression with each parameter's test value, so
 * the expression can be evaluated without real parameters. The three-argument overload can first
 * turn {Name} placeholders into references through
 * ParametersRepresentationContext.PrepareExpression. Inside an expression each value is inserted
 * as a quoted string literal and the result is prefixed with '='. In plain text the value is
 * inserted as typed.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    /// <summary>
    /// Provides services for substituting parameter placeholders  in expressions with their effective values.
    /// </summary>
    internal static class ParameterSubstitutionService
    {
        /// <summary>
        /// The doubled braces are escapes for string.Format, so formatting with "Region" yields
        /// "{Region}".
        /// </summary>
        internal static string UIRepresentationParameterPattern => "{{{0}}}";

        internal static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SubstituteParameters(
            GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression,
            IEnumerable<ParameterViewModel> parameters, bool needPrepare = false)
        {
            var preparedExpression = expression;
            if (needPrepare)
                preparedExpression =
                    ParametersRepresentationContext.PrepareExpression(expression?.ToString(), parameters);
            return SubstituteParameters(preparedExpression, parameters);
        }

        internal static GrapeCity.Enterprise.Data.Expressions.ExpressionInfo SubstituteParameters(
            GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression,
            IEnumerable<ParameterViewModel> parameters)
        {
            // Null or empty input yields an empty string, not null.
            if (expression.IsNullOrEmpty())
                return string.Empty;
            // Plain text with no parameter reference has nothing to substitute and is returned as
            // its text.
            if (!expression.IsExpression && !expression.Expression.Contains("Parameters!"))
                return expression.Expression;
            if (parameters == null || !parameters.Any())
                return expression;
            var resultValue = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(expression);
            var isParametersSubstituted = false;

            // Parameters whose test value is null or blank are skipped, so their references stay
            // in the result.
            foreach (var parameter in parameters.Where(p => p != null && !string.IsNullOrWhiteSpace(p.TestingValue)))
            {
                var parameterValue = $"Parameters!{parameter.Name}.Value";
                var start = GetStartParameterIndex(resultValue, parameterValue);
                while (start != -1)
                {
                    isParametersSubstituted = true;
                    // Inner quotes are doubled to keep the literal valid: He said "hi" becomes "He
                    // said ""hi""".
                    var valueToReplace = expression.IsExpression ? $"\"{parameter.TestingValue.Replace("\"", "\"\"")}\"" : parameter.TestingValue;

                    // Each pass replaces one occurrence and searches on after the inserted value, so a
                    // test value that contains the reference itself is not matched again.
                    resultValue = resultValue.Expression.Remove(start, parameterValue.Length)
                        .Insert(start, valueToReplace);
                    start = resultValue.Expression.IndexOf(parameterValue, start + valueToReplace.Length);
                }
            }

            // The '=' prefix is added only when a substitution happened in an expression, so the
            // text is read as an expression again.
            if (!isParametersSubstituted)
                return resultValue;
            if (!expression.IsExpression)
                return resultValue;

            var exceededBorderValue = '=';
            return $"{exceededBorderValue}{resultValue}";
        }

        private static int GetStartParameterIndex(
            GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionValue,
            string parameterValue)
        {
            return expressionValue.Expression.IndexOf(parameterValue);
        }
    }
}

/*
 * Turns text that mixes literal text with Parameters!Name.Value references into an expression.
 * After ExpressionPatternConverter.PrepareExpression, each reference to a known parameter is
 * joined to the text around it with quotes and " & ", so the literals become quoted strings
 * concatenated with the parameter. The result then gets a leading "=" and outer quotes where
 * needed. With the Quotes encoding, which is the default, quotes inside literal parts are then
 * doubled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Prepares Expression Value
    /// </summary>
    internal class ParameterExpressionBuilder : IExpressionBuilder
    {
        private IEnumerable<ParameterViewModel2> _parameters;

        const char QuoteConst = '"';
        const char AmpersandConst = '&';

        public ParameterExpressionBuilder(IEnumerable<ParameterViewModel2> parameters)
        {
            _parameters = parameters ?? throw new ArgumentNullException("parameters");
        }

        public ExpressionInfo BuildExpressionValue(string expression, EncodingParameters encodingParameters = EncodingParameters.Quotes)
        {
            var expressionValue = ExpressionPatternConverter.PrepareExpression(expression, _parameters);
            var result = BuildExpressionValue(expressionValue);
            // Default skips encoding entirely.
            if (encodingParameters != EncodingParameters.Default)
            {
                result = Encode(result, encodingParameters);
            }
            return result;
        }

        /// <summary>
        /// Returns the input unchanged when there are no parameters, the text is blank, or it has
        /// no Parameters! reference. For example, a plain text value Hello Parameters!P.Value
        /// becomes ="Hello " &amp; Parameters!P.Value.
        /// </summary>
        private ExpressionInfo BuildExpressionValue(ExpressionInfo expression)
        {
            if (_parameters == null || !_parameters.Any() ||
                string.IsNullOrWhiteSpace(expression) || expression.IsEmptyString || !expression.Expression.Contains("Parameters!"))
            {
                return expression;
            }
            // Checked before any splicing; a reference at the very start needs no opening quote.
            var firstItem = expression.Expression.IndexOf("Parameters!") == 0;
            var noLastItem = false;
            var startWith = false;
            foreach (var parameter in _parameters)
            {
                var parameterText = $"Parameters!{parameter.Name}.Value";
                var parameterIndex = expression.Expression.IndexOf(parameterText);
                while (parameterIndex != -1)
                {
                    var offset = 0;
                    var replaceText = string.Empty;
                    // startWith, noLastItem and firstItem decide, after the loop, whether the "="
                    // and outer quotes are added.
                    startWith = true;
                    if (parameterIndex != 0)
                    {
                        replaceText += $@"{QuoteConst} {AmpersandConst} ";
                        // Each join string, quote-space-ampersand-space or its reverse, is 4
                        // characters long, and the offset moves the next search past the inserted
                        // text.
                        offset += 4;
                    }
                    replaceText += parameterText;
                    if (parameterIndex != expression.Expression.Length - parameterText.Length)
                    {
                        replaceText += $@" {AmpersandConst} {QuoteConst}";
                        offset += 4;
                    }
                    else
                    {
                        // A reference at the end of the text gets no trailing join, so no closing
                        // quote is added later.
                        noLastItem = true;
                    }
                    expression = (ExpressionInfo)ReplaceParameterToValue(expression.Expression, parameterText, replaceText, parameterIndex);
                    parameterIndex = expression.Expression.IndexOf(parameterText, parameterIndex + offset + parameterText.Length);
                }
            }
            if (!startWith)
            {
                return expression;
            }
            // "=" is added only when the value is not already an expression.
            var result = expression.IsExpression ? string.Empty : "=";
            if (!firstItem && !expression.Expression.StartsWith($@"{QuoteConst}"))
            {
                result += $@"""";
            }
            result += (string)expression;
            if (!noLastItem && !expression.Expression.EndsWith($@"{QuoteConst}"))
            {
                result += $@"""";
            }
            return result;
        }

        private ExpressionInfo Encode(ExpressionInfo expression, EncodingParameters encodingParameters)
        {
            if (encodingParameters == EncodingParameters.Quotes)
            {
                expression = EncodeQuotes(expression);
            }
            return expression;
        }

        /// <summary>
        /// Splits on " &amp; " and, in each piece, keeps the outer quotes while doubling the inner
        /// ones. For example, "a"b" becomes "a""b"; pieces without quotes, such as parameter
        /// references, stay unchanged.
        /// </summary>
        private ExpressionInfo EncodeQuotes(ExpressionInfo expression)
        {
            if (expression.IsNullOrEmpty() || !expression.IsExpression)
            {
                return expression;
            }
            if (!expression.Expression.Contains(QuoteConst))
            {
                return expression;
            }

            var result = "=";
            // Only the " & " joins split the expression, so an ampersand inside a literal stays as
            // typed.
            var items = expression.Expression.Split(new[] { $@" {AmpersandConst} " }, StringSplitOptions.None);

            for (var i = 0; i < items.Length; i++)
            {
                var item = items[i].Trim();
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                var replaceItem = string.Empty;
                if (item.StartsWith($@"{QuoteConst}"))
                {
                    replaceItem += $@"""";
                    item = item.Remove(0, 1);
                }
                if (item.EndsWith($@"{QuoteConst}"))
                {
                    item = item.Remove(item.Length - 1, 1);
                }
                var pSplit = item.Split(QuoteConst);
                replaceItem += string.Join($@"{QuoteConst}{QuoteConst}", pSplit);
                if (items[i].Trim().EndsWith($@"{QuoteConst}"))
                {
                    replaceItem += $@"""";
                }
                items[i] = replaceItem;
            }
            result += string.Join($@" {AmpersandConst} ", items);
            return result;
        }

        /// <summary>
        /// Replaces the reference at the given index only, not every occurrence.
        /// </summary>
        private string ReplaceParameterToValue(string expression, string parameter, string newParameter, int index)
        {
            if (index == -1)
            {
                return expression;
            }
            return expression.Remove(index, parameter.Length).Insert(index, newParameter);
        }
    }
}

/*
 * Turns wizard text that may hold {Name} placeholders into a report expression that concatenates
 * literal text with parameter values. The text is first prepared into Parameters!Name.Value
 * references. Each reference is then spliced into the text with " & " joins, and the whole is
 * wrapped as an '=' expression with outer quotes. Last, quotes inside literal pieces are doubled
 * unless the caller asks for no encoding. The constructor fixes the parameter list that every call
 * works against.
 */
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common
{
    /// <summary>
    /// Expression builder for use in the binding wizard with parameters support.
    /// </summary>
    internal class ParametersExpressionBuilder : IExpressionBuilder
    {
        /// <summary>
        /// Never null after construction, because the constructor throws on null.
        /// </summary>
        private IEnumerable<ParameterViewModel> _parameters;
        /// <summary>
        /// The quote and ampersand are used to build the " &amp; " joins that separate literal text
        /// from parameter references.
        /// </summary>
        private const char QuoteConst = '"';
        private const char AmpersandConst = '&';

        /// <summary>
        /// Initializes a new instance of the <see cref="ParametersExpressionBuilder"/> class.
        /// </summary>
        /// <param name="parameters">Report parameters to use for expression building.</param>
        /// <exception cref="ArgumentNullException"><paramref name="parameters"/> is <see langword="null"/>.</exception>
        public ParametersExpressionBuilder(IEnumerable<ParameterViewModel> parameters)
        {
            _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
        }

        /// <summary>
        /// Builds an expression value based on provided expression and encoding parameters.
        /// </summary>
        /// <remarks>
        /// The expression is initially processed to prepare it for parameter substitution.
        /// After parameter substitution, the expression is encoded according to the specified
        /// encoding parameters before being returned.
        /// </remarks>
        /// <param name="expression">Expression text to build value for.</param>
        /// <param name="encodingParameters">Encoding parameters to apply.</param>
        /// <returns>Built expression value.</returns>
        public ExpressionInfo BuildExpressionValue(string expression, EncodingParameters encodingParameters = EncodingParameters.Quotes)
        {
            var preparedExpression = ParametersRepresentationContext.PrepareExpression(expression, _parameters);
            var result = BuildExpressionValue(preparedExpression);
            // Default leaves the built text as is. Quotes, which is the default argument, doubles
            // quotes inside literals.
            if (encodingParameters != EncodingParameters.Default)
                result = Encode(result, encodingParameters);
            return result;
        }

        private ExpressionInfo BuildExpressionValue(ExpressionInfo expressionInfo)
        {
            // Text that cannot hold a known reference is returned unchanged: no parameters, blank
            // text, an empty-string literal, or no "Parameters!" in it.
            if (_parameters == null ||
                !_parameters.Any() ||
                string.IsNullOrWhiteSpace(expressionInfo) ||
                expressionInfo.IsEmptyString ||
                !expressionInfo.Expression.Contains("Parameters!"))
            {
                return expressionInfo;
            }

            // This is checked on the text before splicing. A reference at index 0 needs no opening
            // quote later.
            bool hasParameterAtStart = expressionInfo.Expression.IndexOf("Parameters!") == 0;
            bool hasParameterAtEnd = false;
            bool needParameterValueReplace = false;

            // Worked trace: "Total: Parameters!Amount.Value USD" becomes Total: " &
            // Parameters!Amount.Value & " USD. The final wrapping then gives ="Total: " &
            // Parameters!Amount.Value & " USD".
            foreach (ParameterViewModel parameterValueInfo in _parameters)
            {
                var parameterValue = $"Parameters!{parameterValueInfo.Name}.Value";
                var start = expressionInfo.Expression.IndexOf(parameterValue);
                while (start != -1)
                {
                    var rangeDelta = 0;
                    var parameterValueForReplace = string.Empty;
                    needParameterValueReplace = true;
                    // A reference not at the start closes the preceding literal with a quote
                    // followed by " & ", which is 4 characters.
                    if (start != 0)
                    {
                        parameterValueForReplace += $"{QuoteConst} {AmpersandConst} ";
                        rangeDelta += 4;
                    }

                    parameterValueForReplace += parameterValue;
                    // A reference not at the end of the current text is followed by " & " and a
                    // quote, which opens the next literal. A reference at the end marks that no
                    // closing quote is needed.
                    if (start != expressionInfo.Expression.Length - parameterValue.Length)
                    {
                        parameterValueForReplace += $" {AmpersandConst} {QuoteConst}";
                        rangeDelta += 4;
                    }
                    else
                        hasParameterAtEnd = true;

                    expressionInfo = ReplaceParameterToValue(expressionInfo.Expression, parameterValue, parameterValueForReplace, start);
                    // The search resumes just past the spliced chunk, which is start plus the
                    // added join characters plus the reference length, so the same reference is
                    // not found again.
                    start = expressionInfo.Expression.IndexOf(parameterValue, start + rangeDelta + parameterValue.Length);
                }
            }
            if (!needParameterValueReplace)
                return expressionInfo;
            // Text that is already an expression gets no extra '='. The outer quotes are added
            // only where the text does not already begin or end with a reference or a quote.
            var result = expressionInfo.IsExpression ? string.Empty : "=";
            if (!hasParameterAtStart && !expressionInfo.Expression.StartsWith($"{QuoteConst}"))
                result += "\"";
            result += expressionInfo;
            if (!hasParameterAtEnd && !expressionInfo.Expression.EndsWith($"{QuoteConst}"))
                result += "\"";
            return result;
        }

        private ExpressionInfo Encode(ExpressionInfo expressionInfo, EncodingParameters encodingParameters)
        {
            if (encodingParameters == EncodingParameters.Quotes)
                expressionInfo = EncodeQuotes(expressionInfo);
            return expressionInfo;
        }

        /// <summary>
        /// Only expressions that contain a quote need work.
        /// </summary>
        private ExpressionInfo EncodeQuotes(ExpressionInfo expressionInfo)
        {
            if (expressionInfo.IsNullOrEmpty() || !expressionInfo.IsExpression)
                return expressionInfo;
            if (!expressionInfo.Expression.Contains(QuoteConst))
                return expressionInfo;
            var result = "=";
            // Each piece between the " & " joins the builder inserts is encoded on its own, so an
            // ampersand inside literal text stays as typed.
            var workingStrings = expressionInfo.Expression.Split(new[] { " " + AmpersandConst + " " }, StringSplitOptions.None);
            for (var i = 0; i < workingStrings.Length; i++)
            {
                var currentValue = workingStrings[i].Trim();
                // Pieces that are blank after trimming are left as they were in the array.
                if (string.IsNullOrEmpty(currentValue))
                    continue;
                var currentString = string.Empty;
                if (currentValue.StartsWith($"{QuoteConst}"))
                {
                    currentString += QuoteConst;
                    currentValue = currentValue.Remove(0, 1);
                }

                if (currentValue.EndsWith($"{QuoteConst}"))
                    currentValue = currentValue.Remove(currentValue.Length - 1, 1);
                var values = currentValue.Split(QuoteConst);
                currentString += string.Join($"{QuoteConst}{QuoteConst}", values);
                // The closing quote was stripped from currentValue above, so the untrimmed
                // original piece is checked to decide whether to restore it.
                if (workingStrings[i].Trim().EndsWith($"{QuoteConst}"))
                    currentString += QuoteConst;
                workingStrings[i] = currentString;
            }

            result += string.Join(" " + AmpersandConst + " ", workingStrings);
            return result;
        }

        /// <summary>
        /// Removes the reference at index and inserts value there. An index of -1 leaves the string
        /// as it is.
        /// </summary>
        private string ReplaceParameterToValue(string sourceString, string parameterName, string value, int index)
        {
            if (index == -1)
                return sourceString;
            return sourceString.Remove(index, parameterName.Length).Insert(index, value);
        }
    }
}

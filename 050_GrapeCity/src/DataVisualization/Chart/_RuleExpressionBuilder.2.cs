/*
 * Turns rule expression text into rule expression objects. Bare or bracketed references to parent,
 * index, previous or next get a "current." prefix. The rewritten text must then have the shape of
 * a current path, and every bracketed current reference inside it is validated recursively. Valid
 * text is wrapped in a rule expression tied to the shared default builder.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Resources;
using GrapeCity.DataVisualization.TypeScript;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RuleExpressionBuilder : IRuleExpressionBuilder
    {
        #region default builder

        private static _RuleExpressionBuilder _defaultBuilder_ = null;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _RuleExpressionBuilder _defaultBuilder()
        {
            if (_defaultBuilder_ == null)
            {
                _defaultBuilder_ = new _RuleExpressionBuilder();
            }

            return _defaultBuilder_;
        }

        #endregion

        #region expression

        protected virtual IRuleExpression _createRuleExpression(string expression)
        {
            // New expressions are always tied to the shared default builder, not to the instance
            // that created them.
            return new _RuleExpression(expression, _defaultBuilder());
        }

        #endregion

        string _expression(/* in */ string expression)
        {
            string result;
            RegExpArray match;
            RegExp regexExpression = new RegExp("(^((parent)|(index)|(previous)|(next)))|((?:\\[)((parent)|(index)|(previous)|(next))(\\..+)*(?:\\]))", "g");

            result = expression;
            while ((match = regexExpression.exec(result)) != null)
            {
                // A match wrapped in brackets keeps its opening bracket, so "[parent.name]"
                // becomes "[current.parent.name]". A bare leading word becomes a path instead, so
                // "index" becomes "current.index".
                if (new RegExp("\\[.+\\]", "").test(match.@get(0)))
                {
                    result = result.replace(match.@get(0), "[current." + match.@get(0).substring(1));
                }
                else
                {
                    result = result.replace(match.@get(0), "current." + match.@get(0));
                }
            }

            return result;
        }

        /// <summary>
        /// Expression parsing
        /// </summary>
        /// <param name="expression">Retrieved rule expression.</param>
        /// <returns>Indicates converted expression by parsing retrieved expression.</returns>
        public IRuleExpression build(string expression)
        {
            if (expression == null)
            {
                return null;
            }

            // Rewriting comes before trimming and validation, so a plain reference such as "next"
            // passes the current-path check below.
            string trimmed = _EscapedCharacterStringUtility._trim(_expression(expression));

            RegExp _regexCurrent = new RegExp("^current(\\..+(\\[[^\\]]+\\])?)*$", "");
            RegExpArray match = _regexCurrent.exec(trimmed);

            // Text that does not start with current followed by dotted segments is rejected with
            // null, for example "value".
            if (match == null)
            {
                return null;
            }

            string bracketsContent = match[0];
            RegExp regex = new RegExp("\\[\\s*current\\..+\\s*\\]", "g");
            RegExpArray inner;

            while ((inner = regex.exec(bracketsContent)) != null)
            {
                // Strips the outer brackets and validates the inner text by recursion, so one
                // invalid nested reference makes the whole result null.
                string innerExpression = inner[0].substring(1, inner[0].Length - 1);
                if (build(innerExpression) == null)
                {
                    return null;
                }
            }

            // The created expression gets the rewritten, trimmed text, not the caller's original
            // string.
            return _createRuleExpression(trimmed);
        }
    }
}

/*
 * Checks rule expression text and wraps it as a rule expression. Bare references to parent, index,
 * previous or next are first prefixed with current, and the result is trimmed. The whole string
 * must then be a current-rooted path, and each bracketed current path inside it is checked by a
 * recursive call to build. Null comes back on null input or on any failed check. A shared default
 * instance is created lazily and is handed to every expression created here.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RuleExpressionBuilder : IRuleExpressionBuilder
    {

        static _RuleExpressionBuilder defaultBuilder;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _RuleExpressionBuilder _defaultBuilder()
        {
            if (defaultBuilder == null)
            {
                defaultBuilder = new _RuleExpressionBuilder();
            }

            return defaultBuilder;
        }

        /// <summary>
        /// The default instance, not necessarily this builder, is passed to the new expression.
        /// </summary>
        protected virtual IRuleExpression _createRuleExpression(string expression)
        {
            return new _RuleExpression(expression, _RuleExpressionBuilder._defaultBuilder());
        }

        private string _completeCurrentPrefix(string source)
        {
            var expression = source;

            // Matches either a keyword at the start of the string or a bracketed keyword path. For
            // example, "parent.name" becomes "current.parent.name" and "a[next.b]" becomes
            // "a[current.next.b]".
            var match = new RegExp("(^((parent)|(index)|(previous)|(next)))|((?:\\[)((parent)|(index)|(previous)|(next))(\\..+)*(?:\\]))", "g");

            RegExpArray found;

            while ((found = match.exec(expression)) != null)
            {
                var text = ArrayExtension.@get<string>(found, 0);
                // Bracketed matches keep their opening bracket and get "current." inserted right
                // after it.
                var bracket = new RegExp("\\[.+\\]", "");
                if (bracket.test(text))
                {
                    expression = expression.replace(text, "[current." + text.substring(1));
                }
                else
                {
                    expression = expression.replace(text, "current." + text);
                }
            }

            return expression;
        }

        public IRuleExpression build(string expression)
        {
            if (expression == null)
            {
                return null;
            }

            var result = _EscapedCharacterStringUtility._trim(this._completeCurrentPrefix(expression));

            // Anchored at both ends, this accepts "current" alone or "current" followed by dotted
            // segments. "current.a[current.b]" passes, while "x.y" fails and makes build return
            // null.
            var c = new RegExp("^current(\\..+(\\[[^\\]]+\\])?)*$", "");
            var d = c.exec(result);

            if (d == null)
            {
                return null;
            }

            var e = ArrayExtension.@get<string>(d, 0);
            // Finds bracketed current paths inside the accepted text. Each one, with its brackets
            // stripped, must build on its own, so nested paths are checked recursively. In
            // "current.a[current.b]", the inner "current.b" is checked.
            var f = new RegExp("\\[\\s*current\\..+\\s*\\]", "g");

            RegExpArray inner;

            while ((inner = f.exec(e)) != null)
            {
                var text = ArrayExtension.@get<string>(inner, 0);
                var g = text.substring(1, text.Length - 1);

                if (build(g) == null)
                {
                    return null;
                }
            }

            // The stored text is the prefixed and trimmed form, not the caller's original string.
            return _createRuleExpression(result);
        }
    }

}

/*
 * Parses token expressions of the form token[index].path into TokenSyntaxExpression objects, and
 * evaluates them by asking an ITokenProxy for the value. evaluate just forwards the parsed token,
 * path and index; the plugin options and collection are not consulted. One shared engine is
 * created lazily.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TokenSyntaxEngine : ISyntaxEngine<ITokenSyntaxExpression, ITokenProxy, IValue>, ISyntaxParser<ITokenSyntaxExpression>
    {
        private static _TokenSyntaxEngine defaultEngine;

        /// <summary>
        /// Synchronized locks on the type, so concurrent first calls create only one engine.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _TokenSyntaxEngine _defaultSyntaxEngine()
        {
            if (defaultEngine == null)
            {
                defaultEngine = new _TokenSyntaxEngine();
            }
            return defaultEngine;
        }

        public IValue evaluate(ITokenSyntaxExpression syntaxExpression, ITokenProxy proxy, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            if (syntaxExpression == null)
                return null;
            var expression = syntaxExpression;
            return proxy.getTokenValue(expression.token, expression.path, expression.index);
        }

        public ITokenSyntaxExpression parse(string segmentExpression)
        {
            if (segmentExpression == null)
                return null;

            // Group 1 is the token: characters other than dot, backslash, quotes, colon, brackets,
            // braces and equals, with a backslash escaping any character. Group 4 holds optional
            // digits inside brackets, group 5 holds dot-led segments, and trailing whitespace is
            // allowed. Input that does not match gives null.
            var parts = new GrapeCity.DataVisualization.TypeScript.RegExp("^((\\\\.|[^\\.\\\\\\\"\\'\\:\\[\\]\\{\\}\\=])+)(\\[(\\d+)\\])?((\\.(\\\\.|[^\\.\\\\\\\"\\'\\:\\[\\]\\{\\}\\=])*)*)\\s*$", "").exec(segmentExpression);
            if (parts != null)
            {
                var token = _EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 1));
                token = _EscapedCharacterStringUtility._normalize(token);
                System.Nullable<double> index = null;
                string path = null;

                if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 4) != null)
                {
                    // Parsed as base 10, so "sales[2]" gives index 2.
                    index = GrapeCity.DataVisualization.TypeScript.Functions.parseInt(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 4), 10);
                }

                if (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 5) != null)
                {
                    var pathText = _EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get<string>(parts, 5));
                    if (pathText != "")
                    {
                        // The pattern makes group 5 start with a dot, which substring(1) drops.
                        pathText = _EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.StringExtension.substring(pathText, 1d));
                        path = _EscapedCharacterStringUtility._normalize(pathText);
                    }
                }

                if (path == null)
                {
                    // With no path, the token's value member is used; after _trim and _normalize,
                    // "sales" gives path value, while "sales[2].total" gives path total.
                    path = "value";
                }

                return new TokenSyntaxExpression(segmentExpression, token, path, index);
            }

            return null;
        }
    }
}

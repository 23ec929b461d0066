/*
 * Parses a segment expression into a token, an optional numeric index and a property path. It
 * evaluates a parsed expression by asking a token proxy for the value behind those three parts.
 * One shared engine is created lazily under a lock on the type.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TokenSyntaxEngine : ISyntaxEngine<ITokenSyntaxExpression, ITokenProxy, IValue>, ISyntaxParser<ITokenSyntaxExpression>
    {
        static _TokenSyntaxEngine _defaultInstance;
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _TokenSyntaxEngine _defaultSyntaxEngine()
        {
            if (_defaultInstance != null)
            {
                return _defaultInstance;
            }
            else
            {
                _defaultInstance = new _TokenSyntaxEngine();
                return _defaultInstance;
            }
        }
        
        /// <summary>
        /// A null expression yields null before the proxy is touched. The plugin options and plugin
        /// collection are not consulted here.
        /// </summary>
        public IValue evaluate(ITokenSyntaxExpression syntaxExpression, ITokenProxy proxy, System.Collections.Generic.List<GrapeCity.DataVisualization.Options.IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            if (syntaxExpression == null)
            {
                return null;
            }
            else
            {
                return proxy.getTokenValue(syntaxExpression.token, syntaxExpression.path, syntaxExpression.index);
            }
        }
        
        public ITokenSyntaxExpression parse(string segmentExpression)
        {
            GrapeCity.DataVisualization.TypeScript.RegExpArray parsedSegment = default(GrapeCity.DataVisualization.TypeScript.RegExpArray);
            string token = default(string);
            System.Nullable<double> index = default(System.Nullable<double>);
            string path = default(string);
            string segmentPath = default(string);
            if (segmentExpression == null)
            {
                return null;
            }
            // The token is made of characters other than dots, backslashes, quotes, colons,
            // brackets, braces and equals signs, and a backslash may escape any character. An
            // optional [digits] index comes next, then any number of dot-led segments, then
            // trailing whitespace. Group 1 holds the token, group 4 the index digits and group 5
            // the whole dotted tail.
            GrapeCity.DataVisualization.TypeScript.RegExp segmentRegex = new GrapeCity.DataVisualization.TypeScript.RegExp("^((\\\\.|[^\\.\\\\\\\"\\\'\\:\\[\\]\\{\\}\\=])+)(\\[(\\d+)\\])?((\\.(\\\\.|[^\\.\\\\\\\"\\\'\\" +
                    "\\:\\[\\]\\{\\}\\=])*)*)\\s*$", "");
            parsedSegment = segmentRegex.exec(segmentExpression);
            // Text that does not fit the pattern, such as "a[x]" or "a=b", gives null rather than
            // an error.
            if (parsedSegment == null)
            {
                return null;
            }
            token = (_EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(parsedSegment, 1)));
            token = _EscapedCharacterStringUtility._normalize(token);
            // The index digits are read in base 10, so "series[2]" gives 2. Without brackets the
            // index stays null.
            index = (GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(parsedSegment, 4) != null ? ((System.Nullable<double>)(GrapeCity.DataVisualization.TypeScript.Functions.parseInt(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(parsedSegment, 4), 10))) : ((System.Nullable<double>)(default(System.Nullable<double>))));
            path = ((default(string)));
            if ((GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(parsedSegment, 5) != null))
            {
                // For "series[2].name.first", group 5 is ".name.first". Trimming it and dropping
                // the leading dot gives the path "name.first".
                segmentPath = _EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.ArrayExtension.@get(parsedSegment, 5));
                if (segmentPath != "")
                {
                    segmentPath = (_EscapedCharacterStringUtility._trim(GrapeCity.DataVisualization.TypeScript.StringExtension.substring(segmentPath, 1)));
                    path = _EscapedCharacterStringUtility._normalize(segmentPath);
                }
            }
            // With no dotted tail, as for "series", the path defaults to "value".
            if (path == null)
            {
                path = "value";
            }
            return new am(segmentExpression, token, path, index);
        }
    }
}

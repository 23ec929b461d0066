/*
 * Turns template strings into ordered lists of segments and evaluates them back into text.
 * `_TemplateSyntaxEngine.parse` first tries to treat the whole string as a single expression that
 * starts with "=". Otherwise it splits the string into literal runs and {…} placeholders. Each
 * expression or placeholder has an optional format, split off at its first unescaped colon, and is
 * handed to the built-in segment builder collection. `evaluate` joins the results of the segments
 * in order. Each class keeps one lazily created shared instance behind a synchronized static
 * accessor.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelTemplateSegmentBuilder : ITemplateSegmentBuilder, IQueryInterface
    {
        public ITemplateSegment buildTemplateSegment(string segmentExpression, string format = null)
        {
            // A null or empty expression yields no segment rather than an error, as does an
            // expression the engine cannot parse.
            if (segmentExpression == null || segmentExpression.Length <= 0)
            {
                return null;
            }
            var expression = this._syntaxEngine.parse(segmentExpression);
            if (expression == null)
            {
                return null;
            }
            return new _ExcelTemplateSegment(expression, this._syntaxEngine, format);
        }

        /// <summary>
        /// Only the exact name "ITemplateSegmentBuilder" resolves to this builder; any other name
        /// gives null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            if (name == "ITemplateSegmentBuilder")
            {
                return this;
            }
            return null;
        }

        private static _ExcelTemplateSegmentBuilder _defaultInstance;

        /// <summary>
        /// On a static method, Synchronized locks on the type, so concurrent first calls cannot
        /// create two instances.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _ExcelTemplateSegmentBuilder _defaultTemplateSegmentBuilder()
        {
            if (_defaultInstance == null)
            {
                _defaultInstance = new _ExcelTemplateSegmentBuilder();
            }
            return _defaultInstance;
        }

        /// <summary>
        /// Each builder takes the Excel engine's shared default instance when it is constructed.
        /// </summary>
        private readonly _ExcelSyntaxEngine _syntaxEngine = _ExcelSyntaxEngine._defaultSyntaxEngine();
    }

    /// <summary>
    /// Plain text between placeholders, or a whole template with no placeholders; it never has a
    /// format.
    /// </summary>
    public class _LiteralTemplateSegment : ITemplateSegment
    {
        public _LiteralTemplateSegment(string text)
        {
            this._syntaxExpression = new _SyntaxExpression(text);
            this._format = null;
        }

        public ISyntaxExpression syntaxExpression
        {
            get
            {
                return this._syntaxExpression;
            }
        }

        public string format
        {
            get
            {
                return this._format;
            }
        }

        public string evaluate(ITemplateProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            // The proxy and plugin arguments are ignored; the output depends only on the stored
            // text, passed through `_normalize`.
            return _EscapedCharacterStringUtility._normalize(this.syntaxExpression.syntaxExpression);
        }

        private readonly ISyntaxExpression _syntaxExpression;
        private readonly string _format;
    }

    public class _TokenTemplateSegmentBuilder : ITemplateSegmentBuilder, IQueryInterface
    {
        /// <summary>
        /// Same contract as the Excel builder, but it parses with the token engine and wraps the
        /// result in a `_TokenTemplateSegment`.
        /// </summary>
        public ITemplateSegment buildTemplateSegment(string segmentExpression, string format = null)
        {
            if (segmentExpression == null || segmentExpression.Length <= 0)
            {
                return null;
            }
            var expression = this._syntaxEngine.parse(segmentExpression);
            if (expression == null)
            {
                return null;
            }
            return new _TokenTemplateSegment(expression, this._syntaxEngine, format);
        }

        public IQueryInterface queryInterface(string name)
        {
            if (name == "ITemplateSegmentBuilder")
            {
                return this;
            }
            return null;
        }

        private static _TokenTemplateSegmentBuilder _defaultInstance;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _TokenTemplateSegmentBuilder _defaultTemplateSegmentBuilder()
        {
            if (_defaultInstance == null)
            {
                _defaultInstance = new _TokenTemplateSegmentBuilder();
            }
            return _defaultInstance;
        }

        private readonly _TokenSyntaxEngine _syntaxEngine = _TokenSyntaxEngine._defaultSyntaxEngine();
    }

    public class _TemplateSyntaxEngine : ISyntaxEngine<ITemplateSyntaxExpression, ITemplateProxy, string>, ISyntaxParser<ITemplateSyntaxExpression>
    {
        /// <summary>
        /// Three outcomes: one whole-expression segment, a list of literal and placeholder
        /// segments, or a single literal. The single literal is reached only when the segment scan
        /// finds nothing, which happens for an empty string.
        /// </summary>
        public ITemplateSyntaxExpression parse(string expression)
        {
            if (expression == null)
            {
                return null;
            }
            var wholeSegment = this._parseWholeExpression(expression);
            // If the builder collection returns null for an "=" expression, parsing falls through
            // to the placeholder scan.
            if (wholeSegment != null)
            {
                return new _TemplateSyntaxExpression(expression, new List<ITemplateSegment> { wholeSegment });
            }
            var segments = this._parseSegments(expression);
            if (segments.Count <= 0)
            {
                var segment = new _LiteralTemplateSegment(expression);
                return new _TemplateSyntaxExpression(expression, new List<ITemplateSegment> { segment });
            }
            return new _TemplateSyntaxExpression(expression, segments);
        }

        /// <summary>
        /// Segments are evaluated in list order and concatenated with no separator.
        /// </summary>
        public string evaluate(ITemplateSyntaxExpression syntaxEpression, ITemplateProxy proxy, List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection)
        {
            if (syntaxEpression == null)
            {
                return null;
            }
            return ArrayExtension.join<string>(ArrayExtension.map<string, ITemplateSegment>(syntaxEpression.segments, (segment) =>
            {
                return segment.evaluate(proxy, pluginOptions, pluginCollection);
            }), "");
        }

        private ITemplateSegment _parseWholeExpression(string text)
        {
            // Matches text whose first non-space character is "=". Since "." does not match line
            // breaks, a template spanning several lines does not match.
            var wholeRegExp = new RegExp("^\\s*\\=.+\\s*$", "g");
            var wholeMatch = wholeRegExp.exec(text);
            if (wholeMatch == null)
            {
                return null;
            }
            var content = ArrayExtension.@get<string>(wholeMatch, 0);
            string format = null;
            // Finds the leftmost colon that follows a non-backslash character. For "=value:0.00"
            // the match is "e:0.00" at index 5. `substring(2)` drops "e:" to give the format
            // "0.00", and the cut at index+1 keeps "=value".
            var formatRegExp = new RegExp("([^\\\\]\\:.+)$", "");
            var formatMatch = formatRegExp.exec(content);
            if (formatMatch != null)
            {
                format = StringExtension.substring(ArrayExtension.@get<string>(formatMatch, 0), 2);
                content = StringExtension.substring(content, 0, formatMatch.index + 1);
            }
            content = _EscapedCharacterStringUtility._trim(content);
            // The content still includes the leading "=" when it is handed to the builder
            // collection.
            return _BuildInTemplateSegmentBuilderCollection._defaultBuildInTemplateSegmentBuilders()._templateSegment(content, format, null, null);
        }

        private List<ITemplateSegment> _parseSegments(string text)
        {
            var segments = new List<ITemplateSegment>();
            // Escaped braces are replaced by marker words first, so the token pattern below cannot
            // treat "\{" or "\}" as placeholder delimiters.
            var escaped = this._escapeCurlyBrackets(text);
            // A placeholder needs at least one character, so "{}" is not a token and stays in the
            // surrounding literal text.
            var tokenRegExp = new RegExp("\\{[^\\}]+\\}", "g");
            double lastIndex = 0;
            RegExpArray token;
            while ((token = tokenRegExp.exec(escaped)) != null)
            {
                // The literal runs from the end of the previous token to the start of this one.
                // For "a{x}b", the first token is at index 1, so the literal is "a".
                if (token.index != 0)
                {
                    segments.Add(new _LiteralTemplateSegment(this._unescapeCurlyBrackets(StringExtension.substring(escaped, lastIndex, token.index))));
                }
                // exec with the "g" flag advances `lastIndex` past the match; that position both
                // drives the next search and marks where the next literal starts.
                lastIndex = tokenRegExp.lastIndex;
                var tokenText = ArrayExtension.@get<string>(token, 0);
                // Strips the outer braces and restores escaped braces inside the placeholder
                // before the format is split off.
                var content = this._unescapeCurlyBrackets(StringExtension.substring(tokenText, 1, tokenText.Length - 1));
                string format = null;
                var formatRegExp = new RegExp("([^\\\\]\\:.+)$", "");
                var formatMatch = formatRegExp.exec(content);
                if (formatMatch != null)
                {
                    format = StringExtension.substring(ArrayExtension.@get<string>(formatMatch, 0), 2);
                    content = StringExtension.substring(content, 0, formatMatch.index + 1);
                }
                content = _EscapedCharacterStringUtility._trim(content);
                var segment = _BuildInTemplateSegmentBuilderCollection._defaultBuildInTemplateSegmentBuilders()._templateSegment(content, format, null, null);
                segments.Add(segment);
            }
            // When the string ends with a placeholder, `lastIndex` equals the length and no
            // trailing literal is added.
            if (lastIndex != escaped.Length)
            {
                // Trailing text after the last placeholder is unescaped, like the literals added
                // inside the loop.
                segments.Add(new _LiteralTemplateSegment(this._unescapeCurlyBrackets(StringExtension.substring(escaped, lastIndex))));
            }
            return segments;
        }

        /// <summary>
        /// Only brace characters preceded by a backslash are replaced; the backslash itself is kept
        /// as the prefix of the marker.
        /// </summary>
        private string _escapeCurlyBrackets(string text)
        {
            var left = new RegExp("\\\\(\\{)", "g");
            var result = StringExtension.replace(text, left, "\\LEFT_CURLY_BRACKET");
            var right = new RegExp("\\\\(\\})", "g");
            return StringExtension.replace(result, right, "\\RIGHT_CURLY_BRACKET");
        }

        /// <summary>
        /// Restores the backslash-brace pairs exactly. The backslash is not removed here, so later
        /// handling such as `_normalize` sees the escape.
        /// </summary>
        private string _unescapeCurlyBrackets(string text)
        {
            var left = new RegExp("\\\\(LEFT_CURLY_BRACKET)", "g");
            var result = StringExtension.replace(text, left, "\\{");
            var right = new RegExp("\\\\(RIGHT_CURLY_BRACKET)", "g");
            return StringExtension.replace(result, right, "\\}");
        }

        private static _TemplateSyntaxEngine _defaultInstance;

        /// <summary>
        /// Lazily creates the shared engine; the lock on the type keeps concurrent first calls to
        /// one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _TemplateSyntaxEngine _defaultSyntaxEngine()
        {
            if (_defaultInstance == null)
            {
                _defaultInstance = new _TemplateSyntaxEngine();
            }
            return _defaultInstance;
        }
    }
}

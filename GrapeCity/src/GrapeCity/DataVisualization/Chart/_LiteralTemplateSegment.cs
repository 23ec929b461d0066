/*
 * Holds a stretch of plain template text that contains no placeholder. Evaluating it ignores the
 * proxy and plugin arguments and returns the stored text passed through
 * _EscapedCharacterStringUtility._normalize.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LiteralTemplateSegment : ITemplateSegment
    {
        private readonly ISyntaxExpression _syntaxExpression;
        private readonly string? _format;
        public _LiteralTemplateSegment(string text)
        {
            _syntaxExpression =new _SyntaxExpression(text);
            // A literal has no format part, so format is always null.
            _format = null;
        }
        public ISyntaxExpression syntaxExpression { get { return _syntaxExpression; } }
        public string? format { get { return _format; } }
        public string evaluate(ITemplateProxy proxy, List<IConfigPluginOption>? pluginOptions, PluginCollection? pluginCollection)
        {
            return _EscapedCharacterStringUtility._normalize(this.syntaxExpression.syntaxExpression);
        }
    }
}

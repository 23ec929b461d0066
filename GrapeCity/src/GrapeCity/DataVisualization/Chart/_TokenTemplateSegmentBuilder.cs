/*
 * Turns one placeholder expression into a token template segment. It parses the text with the
 * engine in _tokenSyntaxEngine and wraps the result with that engine and the optional format.
 * _defaultTemplateSegmentBuilder hands out one lazily created instance, and queryInterface answers
 * only to the builder role's name.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TokenTemplateSegmentBuilder : ITemplateSegmentBuilder, IQueryInterface
    {
        private readonly _TokenSyntaxEngine _tokenSyntaxEngine= _TokenSyntaxEngine._defaultSyntaxEngine();
        private static _TokenTemplateSegmentBuilder? _defaultTemplateSegmentBuilder0;
        /// <summary>
        /// Synchronized locks on the type, so concurrent first calls create exactly one builder.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _TokenTemplateSegmentBuilder _defaultTemplateSegmentBuilder()
        {
            if(_defaultTemplateSegmentBuilder0 == null) {
                _defaultTemplateSegmentBuilder0 = new _TokenTemplateSegmentBuilder();
                return _defaultTemplateSegmentBuilder0;
            }
            return _defaultTemplateSegmentBuilder0;
        }
        public ITemplateSegment? buildTemplateSegment(string segmentExpression, string? format=null)
        {
            if(segmentExpression == null) {
                return null;
            }
            if(segmentExpression.Length>0) {
                ITokenSyntaxExpression? segmentSyntaxExpression=_tokenSyntaxEngine.parse(segmentExpression);
                if(segmentSyntaxExpression!= null) {
                    return new TokenTemplateSegment(segmentSyntaxExpression, _tokenSyntaxEngine, format);
                }
                else {
                    return null;
                }
            }
            else {
                return null;
            }
        }
        /// <summary>
        /// Only the exact string "ITemplateSegmentBuilder" returns this builder. Any other name,
        /// including one that differs only in case, gets null.
        /// </summary>
        public IQueryInterface? queryInterface(string name)
        {
            if(name== "ITemplateSegmentBuilder") {
                return this;
            }
            return null;
        }
    }
}

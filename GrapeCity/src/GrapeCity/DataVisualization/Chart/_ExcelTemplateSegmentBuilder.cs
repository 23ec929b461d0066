/*
 * Turns one placeholder expression into an Excel-style template segment. The text is parsed by the
 * engine held in _excelSyntaxEngine, and a successful parse is wrapped together with that engine
 * and the optional format. _defaultTemplateSegmentBuilder hands out one lazily created instance,
 * and queryInterface lets callers find the builder role by name.
 */
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ExcelTemplateSegmentBuilder : ITemplateSegmentBuilder, IQueryInterface
    {
        private readonly _ExcelSyntaxEngine _excelSyntaxEngine= _ExcelSyntaxEngine._defaultSyntaxEngine();
        private static _ExcelTemplateSegmentBuilder? _defaultTemplateSegmentBuilder0;
        /// <summary>
        /// Synchronized locks on the type for this static method, so concurrent first calls still
        /// create only one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _ExcelTemplateSegmentBuilder _defaultTemplateSegmentBuilder()
        {
            if(_defaultTemplateSegmentBuilder0 == null) {
                _defaultTemplateSegmentBuilder0 = new _ExcelTemplateSegmentBuilder();
                return _defaultTemplateSegmentBuilder0;
            }
            return _defaultTemplateSegmentBuilder0;
        }
        public ITemplateSegment? buildTemplateSegment(string segmentExpression, string? format=null)
        {
            if(segmentExpression == null) {
                return null;
            }
            // Empty text and text the engine cannot parse both yield null instead of a segment.
            if(segmentExpression.Length>0) {
                ISyntaxExpression? segmentSyntaxExpression=_excelSyntaxEngine.parse(segmentExpression);
                if(segmentSyntaxExpression!= null) {
                    return new ExcelTemplateSegment(segmentSyntaxExpression, _excelSyntaxEngine, format);
                }
                else {
                    return null;
                }
            }
            else {
                return null;
            }
        }
        public IQueryInterface? queryInterface(string name)
        {
            if(name== "ITemplateSegmentBuilder") {
                return this;
            }
            return null;
        }
    }
}

/*
 * Coordinate system definition of type "Xy" that passes the layout, the optional alignments and
 * the shared CoordinateSystemViewBuilder instance to the base definition.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _XyCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public const string _type = "Xy";
        public _XyCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign) :
            base(layoutDefinition,_XyCoordinateSystemDefinition._type,hAlign,vAlign,CoordinateSystemViewBuilder.Instance)
        {
        }
    }
}

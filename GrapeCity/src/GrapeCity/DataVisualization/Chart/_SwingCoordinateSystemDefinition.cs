/*
 * Defines the swing coordinate system under the "MirrorCartesianXy" type and has it built by
 * _SwingLineCartesianCoordinateSystemViewBuilder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public const string _type = "MirrorCartesianXy";
        public _SwingCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition, HAlign? hAlign, VAlign? vAlign) : base(layoutDefinition, _type, hAlign, vAlign, new _SwingLineCartesianCoordinateSystemViewBuilder())
        {

        }
    }
}

/*
 * Registers a coordinate system under the mirror Cartesian type string but supplies the swing view
 * builder, so it produces swing line Cartesian views; alignment passes through unchanged.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingCoordinateSystemDefinition : _BaseCoordinateSystemDefinition
    {
        public const string _type = "MirrorCartesianXy";

        public _SwingCoordinateSystemDefinition(IPlotListLayoutDefinition layoutDefinition,
        HAlign? hAlign,
        VAlign? vAlign) : base(layoutDefinition,
            _type,
            hAlign,
            vAlign,
            new _SwingLineCartesianCoordinateSystemViewBuilder()
            )
        {
        }
    }
}

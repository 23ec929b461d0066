/*
 * Pairs a layout view with a coordinate system definition to produce a mirrored XY Cartesian view,
 * through one shared, stateless builder instance.
 */
using GrapeCity.DataVisualization.TypeScript;
#pragma warning disable CA1801
#pragma warning disable CA2208
#pragma warning disable CS0219
#pragma warning disable CS1591
#pragma warning disable CS8019
#pragma warning disable CS8632

namespace GrapeCity.DataVisualization.Chart
{


    public class _MirrorXyCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder 
    {
        public static readonly _MirrorXyCartesianCoordinateSystemViewBuilder _viewBuilder = new _MirrorXyCartesianCoordinateSystemViewBuilder();
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // Each call builds a fresh view and passes both arguments to it unchanged, so one
            // shared instance can serve every definition.
            return new _MirrorXyCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}

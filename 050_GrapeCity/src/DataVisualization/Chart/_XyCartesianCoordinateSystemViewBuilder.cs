/*
 * Stateless factory, shared as _viewBuilder, that wraps a layout view and a definition in a new XY
 * Cartesian coordinate system view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  define.
    /// </summary>
    public class _XyCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        /// <summary>
        ///  define.
        /// </summary>
        public static readonly _XyCartesianCoordinateSystemViewBuilder _viewBuilder = new _XyCartesianCoordinateSystemViewBuilder();

        /// <summary>
        ///  define.
        /// </summary>
        /// <param name="layoutView"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // Each call builds a new view and passes both arguments straight through.
            return new _XyCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}

/*
 * Stateless factory, shared as _viewBuilder, that turns a layout view and a coordinate system
 * definition into a new radial Cartesian coordinate system view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _RadialCartesianCoordinateSystemViewBuilder.
    /// </summary>
    public class _RadialCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        /// <summary>
        ///  create.
        /// </summary>
        public static readonly _RadialCartesianCoordinateSystemViewBuilder _viewBuilder = new _RadialCartesianCoordinateSystemViewBuilder();

        /// <summary>
        ///  _buildCoordinateSystemView.
        /// </summary>
        /// <param name="layoutView"></param>
        /// <param name="definition"></param>
        /// <returns></returns>
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // Each call creates a new view and passes both arguments straight to its constructor.
            return new _RadialCartesianCoordinateSystemView(layoutView, definition);
        }
    }
}

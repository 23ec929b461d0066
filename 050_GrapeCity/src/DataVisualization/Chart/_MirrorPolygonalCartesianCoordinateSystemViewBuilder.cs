/*
 * Supplies coordinate system views through the ICoordinateSystemViewBuilder contract: each build
 * call wraps the given layout view and definition in a new
 * _MirrorPolygonalCartesianCoordinateSystemView. The static constructor fills the shared
 * _viewBuilder instance. The builder holds no state, so that one instance can serve every call.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using global::System;

    ///  <internalonly/>
    public class _MirrorPolygonalCartesianCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
    {
        ///  <internalonly/>
        public static readonly _MirrorPolygonalCartesianCoordinateSystemViewBuilder _viewBuilder;

        /// <internalonly/>
        public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView layoutView, ICoordinateSystemDefinition definition)
        {
            // A new view is made on every call. No views are cached or shared between calls.
            return new _MirrorPolygonalCartesianCoordinateSystemView(layoutView, definition);
        }

        /// <internalonly/>
        public _MirrorPolygonalCartesianCoordinateSystemViewBuilder()
        {
        }

        static _MirrorPolygonalCartesianCoordinateSystemViewBuilder()
        {
            _MirrorPolygonalCartesianCoordinateSystemViewBuilder._viewBuilder = new _MirrorPolygonalCartesianCoordinateSystemViewBuilder();
        }
    }
}

/*
 * Draws a Cartesian plot list, but only during the rendering pass for its own z-level, and hands
 * the actual drawing to the owning coordinate system view. When scrolling is enabled, that drawing
 * is wrapped in a "scroll-viewport" group bounded by the list's rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    ///  define.
    /// </summary>
    public class _CartesianPlotListView : _PlotListView<ICartesianCoordinateSystemView>, ICartesianPlotListView
    {
        /// <summary>
        /// _CartesianPlotListView.
        /// </summary>
        public _CartesianPlotListView(ICartesianCoordinateSystemView ownerView)
            : base(ownerView)
        {
        }

        /// <summary>
        ///  _renderCartesianSystem define.
        /// </summary>
        /// <param name="render"></param>
        /// <param name="context"></param>
        public void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // On a pass for any other z-level, nothing is drawn.
            if (_zLevel != context._currentZLevel)
            {
                return;
            }
            if (_canScroll())
            {
                var viewport = _getRectangle();
                // The region has the same left, top, width and height as the list's rectangle.
                var viewportRegion = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(viewport.left, viewport.top, viewport.width, viewport.height);
                // The owner draws with the group's render1, not the outer render, so its output
                // ends up inside the scroll-viewport group.
                render.drawGroup("scroll-viewport", viewportRegion, null, delegate (IRender render1)
                {
                    _ownerView._renderCartesianSystem(render1, context);
                });

                return;
            }
            else
            {
                // Without scrolling, the owner draws straight onto the given render, with no
                // enclosing group.
                _ownerView._renderCartesianSystem(render, context);
            }
        }
    }
}

/*
 * Plot list for text-categories coordinate systems, with a step that renders the owner's Cartesian
 * system.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCategoriesPlotListView : _PlotListView<ITextCategoriesCoordinateSystemView>, ITextCategoriesPlotListView
    {
        public _TextCategoriesPlotListView(ITextCategoriesCoordinateSystemView ownerView)
            : base(ownerView)
        {
        }

        public void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // When scrolling is possible, drawing happens inside a group clipped to the list's
            // current rectangle, so content outside the viewport is cut off; otherwise the owner
            // draws directly.
            if (_canScroll())
            {
                IRectangle rect = _getRectangle();
                string clazz = "scroll-viewport";
                IRegion clip = RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height);
                render.drawGroup(clazz, clip, null, (r) => _ownerView._renderCartesianSystem(r, context));
            }
            else
            {
                _ownerView._renderCartesianSystem(render, context);
            }
        }
    }
}

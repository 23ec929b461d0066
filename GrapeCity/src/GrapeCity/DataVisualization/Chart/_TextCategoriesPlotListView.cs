/*
 * Plot list view for text-category coordinate systems. It delegates Cartesian rendering back to
 * its owner view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCategoriesPlotListView : _PlotListView<ITextCategoriesCoordinateSystemView>, ITextCategoriesPlotListView
    {
        public _TextCategoriesPlotListView(ITextCategoriesCoordinateSystemView ownerView) : base(ownerView)
        {
        }

        public void _renderCartesianSystem(IRender render, IRenderContext context)
        {
            // When scrolling is possible, the owner draws inside a "scroll-viewport" group whose
            // region is built from this list's rectangle. The owner then uses the nested render2.
            if (_canScroll())
            {
                var rect = _getRectangle();
                render.drawGroup("scroll-viewport", RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rect.left, rect.top, rect.width, rect.height), null,
                    render2 =>
                    {
                        _ownerView._renderCartesianSystem(render2, context);
                    });
            }
            else
            {
                // Without scrolling, the owner draws directly on the given render with no
                // enclosing group.
                _ownerView._renderCartesianSystem(render, context);
            }
        }
    }
}

/*
 * Draws the owning Cartesian coordinate system's content during the matching z-level pass. When
 * the list view can scroll, that drawing is wrapped in a "scroll-viewport" group bounded by the
 * list view's rectangle.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class _CartesianPlotListView : _PlotListView<ICartesianCoordinateSystemView>, ICartesianPlotListView
  {
    public _CartesianPlotListView(ICartesianCoordinateSystemView ownerView)
      : base(ownerView)
    {
    }

    public void _renderCartesianSystem(IRender render, IRenderContext context)
    {
      // Returns without drawing unless this list view's z-level matches the pass in progress, so
      // the content is drawn only during that pass.
      if(_zLevel != context._currentZLevel)
      {
        return;
      }
      if(_canScroll())
      {
        var rectangle = _getRectangle();
        // The owner draws through the group's render handed to the callback, not the outer render.
        render.drawGroup("scroll-viewport", RegionBuilder.defaultRegionBuilder.buildRectangleRegion(rectangle.left, rectangle.top, rectangle.width, rectangle.height), null, render1 => _ownerView._renderCartesianSystem(render1, context));
        
        return;
      }
      _ownerView._renderCartesianSystem(render, context);
    }

  }
}

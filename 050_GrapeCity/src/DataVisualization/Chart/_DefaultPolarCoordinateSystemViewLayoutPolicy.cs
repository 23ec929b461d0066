/*
 * Lays out polar coordinate system views. Any other view type converts to null, and laying out a
 * polar view returns a result built from a clone of the given rectangle and null, without using
 * render or context.
 */
namespace GrapeCity.DataVisualization.Chart
{


    public class _DefaultPolarCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IPolarCoordinateSystemView>
    {


        protected override IPolarCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
        {
            // A null view fails the is test, so null comes back for it as well.
            if (view is IPolarCoordinateSystemView)
            {

                return (view as IPolarCoordinateSystemView);
            }
            return null;
        }


        protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IPolarCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
        {
            
            return new _CoordinateSystemLayoutResult(rectangle.clone(), null);
        }
    }
}

/*
 * Lays out polar coordinate system views by giving each one a layout result that holds a clone of
 * the offered rectangle and null as its second value; views of any other type convert to null.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _DefaultPolarCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IPolarCoordinateSystemView>
	{
		protected override IPolarCoordinateSystemView _convertCoordinateSystemView(ICoordinateSystemView view)
		{
			if (view is IPolarCoordinateSystemView)
			{
				return view as IPolarCoordinateSystemView;
			}
			return null;
		}
		protected override ICoordinateSystemLayoutResult _layoutCoordinateSystemView(IPolarCoordinateSystemView coordinateSystemView, IRender render, IRenderContext context, IRectangle rectangle)
		{
			return new _CoordinateSystemLayoutResult(rectangle.clone(), null);
		}
	}
}

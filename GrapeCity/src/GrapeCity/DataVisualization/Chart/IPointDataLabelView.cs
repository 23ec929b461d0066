/*
 * Data label view that knows the point view it labels and lays itself out with a render, rectangle
 * and render context.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointDataLabelView : IDataLabelView
	{
		IPointView _getPointView();
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
	}
}

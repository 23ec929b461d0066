/*
 * Label view for an axis unit label that returns its IUnitLabelOption and rotated rectangle, with
 * the same measure-then-layout signatures as the axis title view.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisUnitLabelView : ILabelView, IView, IQueryInterface
	{
		IUnitLabelOption _getOption();
		_RectangleShape _getRotatedRectangle();
		IRectangleViewMetricsResult _measure(IRender render, ISize suggestedSize);
		void _layout(IRender render, IRectangle rectangle, IRenderContext context);
	}
}

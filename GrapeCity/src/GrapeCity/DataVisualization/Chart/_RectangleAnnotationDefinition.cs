/*
 * Defines a rectangle annotation as a base overlay definition bound to a rectangle overlay option,
 * with no behaviour of its own.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangleAnnotationDefinition : _BaseAnnotationOverlayDefinition<GrapeCity.DataVisualization.Options.IRectangleOverlayOption>
	{
		public _RectangleAnnotationDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.IRectangleOverlayOption option) : base(plotDefinition, option)
		{
		}
	}
}

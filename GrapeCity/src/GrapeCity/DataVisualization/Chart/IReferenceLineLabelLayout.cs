/*
 * Lays out reference line labels with a render and render context; an item view receives one
 * through _injectLabelLayouter.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineLabelLayout
	{
		void layout(IRender render, IRenderContext context);
	}
}

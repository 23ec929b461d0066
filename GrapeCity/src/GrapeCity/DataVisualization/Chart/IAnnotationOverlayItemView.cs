/*
 * Overlay item view holding one IAnnotation, giving access to its parent annotation overlay view
 * and letting that annotation be replaced.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotationOverlayItemView : IOverlayItemView, IView, IQueryInterface, IHoverView, IIdentityView, ISupportConditionalFormattingRuleView, IViewModel, IModel
	{
		IAnnotationOverlayView _getAnnotationOverlayView();
		IAnnotation _getAnnotation();
		void _updateAnnotation(IAnnotation value);
	}
}

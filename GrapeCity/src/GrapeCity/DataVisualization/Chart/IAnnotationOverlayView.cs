/*
 * Overlay view over annotation items: returns its definition, a type string, its item views and
 * annotation style, and generates legend item models for a given itemized legend.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotationOverlayView : IOverlayView, IView, IQueryInterface, IIdentityView, IViewModel, IModel
	{
		IAnnotationOverlayDefinition _getAnnotationOverlayDefinition();
		string _type();
		List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews();
		IStyle _annotationStyle();
		List<_ItemizedLegendItemDataModel> _generateLegendItems(_ItemizedLegendDataModel legend);
	}
}

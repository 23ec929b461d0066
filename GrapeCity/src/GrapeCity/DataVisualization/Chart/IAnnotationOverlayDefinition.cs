/*
 * Overlay definition that is also a legend overlay definition and exposes its annotation overlay
 * option.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAnnotationOverlayDefinition : IOverlayDefinition, IQueryInterface, ILegendOverlayDefinition
	{
		IAnnotationOverlayOption _getAnnotationOverlayOption();
	}
}

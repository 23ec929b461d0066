/*
 * Overlay definition for a reference line that can appear in the legend and exposes the line's
 * overlay option.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineDefinition : IOverlayDefinition, ILegendOverlayDefinition
	{
		IReferenceLineOverlayOption _option { get; }
	}
}

/*
 * Overlay definition for a reference band that can appear in the legend and exposes the band's
 * overlay option.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceBandDefinition : IOverlayDefinition, ILegendOverlayDefinition
	{
		IReferenceBandOverlayOption _option { get; }
	}
}

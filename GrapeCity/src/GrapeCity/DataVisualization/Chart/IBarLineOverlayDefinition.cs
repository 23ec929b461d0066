/*
 * Overlay definition that exposes its IBarLineOverlayOption through a read-only _option property.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarLineOverlayDefinition : IOverlayDefinition, IQueryInterface
	{
		IBarLineOverlayOption _option { get; }
	}
}

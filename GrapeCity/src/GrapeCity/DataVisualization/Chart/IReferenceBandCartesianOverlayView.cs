/*
 * Cartesian overlay view for a reference band, giving its definition, its start and end values and
 * its fill color.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceBandCartesianOverlayView : ICartesianOverlayView
	{
		IReferenceBandDefinition _referenceBandOverlayDefinition();
		double _start();
		double _end();

		IColor _fillColor();
	}
}

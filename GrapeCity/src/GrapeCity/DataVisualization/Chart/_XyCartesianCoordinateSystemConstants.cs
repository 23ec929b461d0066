/*
 * Holds one compile-time string constant identifying the "Xy" layout type.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _XyCartesianCoordinateSystemConstants
	{
		public const string _layoutType = "Xy";
	}
}

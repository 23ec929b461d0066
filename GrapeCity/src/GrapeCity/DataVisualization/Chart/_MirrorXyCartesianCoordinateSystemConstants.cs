/*
 * Holds the layout type string, which matches the literal the Mirror XY view reports.
 */
#nullable disable
namespace GrapeCity.DataVisualization.Chart;

public class _MirrorXyCartesianCoordinateSystemConstants
{
	public const string _layoutType = "MirrorXy";
}

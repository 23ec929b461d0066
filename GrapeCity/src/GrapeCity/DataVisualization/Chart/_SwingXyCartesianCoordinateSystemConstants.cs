/*
 * Holds the "SwingXy" layout type that the swing view reports.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingXyCartesianCoordinateSystemConstants
    {
        public const string _layoutType = "SwingXy";
    }
}

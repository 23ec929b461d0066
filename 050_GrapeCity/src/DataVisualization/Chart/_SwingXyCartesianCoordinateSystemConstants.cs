/*
 * Holds the layout type name reported by the swing Cartesian view.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SwingXyCartesianCoordinateSystemConstants
    {
        public const string _layoutType = "SwingXy";
    }
}

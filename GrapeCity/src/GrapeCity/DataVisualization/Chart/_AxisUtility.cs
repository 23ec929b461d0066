/*
 * Builds an axis option of the given type, with a null source and the second flag false.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisUtility
    {
        public static GrapeCity.DataVisualization.Options.IAxisOption _buildEmptyAxis(GrapeCity.DataVisualization.Options.AxisType axisType)
        {
            return new GrapeCity.DataVisualization.Options._AxisOption(null, false)
            {
                type = axisType,
            };
        }
    }
}

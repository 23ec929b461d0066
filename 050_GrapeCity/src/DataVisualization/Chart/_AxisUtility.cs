/*
 * Creates an axis option of the requested type with no further settings, using null and false as
 * constructor arguments.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisUtility
    {
        public static GrapeCity.DataVisualization.Options.IAxisOption _buildEmptyAxis(AxisType axisType)
        {
            return new _AxisOption(null, false)
            {
                type = axisType
            };
        }
    }
}

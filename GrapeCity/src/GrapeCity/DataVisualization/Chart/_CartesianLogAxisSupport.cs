/*
 * Detects whether a Cartesian axis uses a logarithmic scale and, if so, reads its log base from
 * the axis definition's options.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLogAxisSupport
    {
        /// <summary>
        /// True only when the definition has a scale option whose type is Logarithmic; a missing
        /// scale counts as linear.
        /// </summary>
        public static bool _isLogAxis(GrapeCity.DataVisualization.Chart.IAxisView axis)
        {
            if (axis._getDefinition()._option.scale != null)
            {
                if (((GrapeCity.DataVisualization.Options.ValueScaleType?)axis._getDefinition()._option.scale.type) ==
                    GrapeCity.DataVisualization.Options.ValueScaleType.Logarithmic)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null for non-log axes even when a logBase option is set, so a non-null result
        /// means the axis is logarithmic.
        /// </summary>
        public static double? _getLogBase(GrapeCity.DataVisualization.Chart.IAxisView axis)
        {
            if (_isLogAxis(axis))
            {
                return axis._getDefinition()._option.logBase;
            }
            return null;
        }
    }
}

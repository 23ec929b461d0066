/*
 * Reports whether an axis definition uses a logarithmic scale and, only for such axes, returns its
 * configured log base.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianLogAxisSupport
    {
        public static bool _isLogAxis(IAxisView axis)
        {
            // A missing scale option counts as a linear axis, so the log base is never returned
            // for it.
            if (axis._getDefinition()._option.scale != null)
            {
                return axis._getDefinition()._option.scale.type == ValueScaleType.Logarithmic;
            }
            else
            {
                return false;
            }
        }
        public static double? _getLogBase(IAxisView axis)
        {
            if (_isLogAxis(axis))
            {
                return axis._getDefinition()._option.logBase;
            }

            return null;
        }
    }
}

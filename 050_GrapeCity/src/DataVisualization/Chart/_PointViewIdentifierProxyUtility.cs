/*
 * Resolves "current" to the point view itself and "current.<path>" to the value that path binds to
 * on it; other identifiers give null.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointViewIdentifierProxyUtility
    {
        public static object getIdentifierValue(IPointView pointView, string identifier)
        {
            if (identifier == "current")
                return pointView;

            // The length check makes "current." with nothing after it give null.
            if (identifier.Length > 8 && identifier.substring(0, 8) == "current." && pointView != null)
            {
                var binding = new _AnyValueBinding(identifier.substring(8));
                return binding._getValue(pointView);
            }

            return null;
        }
    }
}

/*
 * Resolves an identifier against a point view: "current" returns the view itself, and "current."
 * plus a path reads that path from it.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PointViewIdentifierProxyUtility
    {
        public static object getIdentifierValue(IPointView pointView, string identifier)
        {
            if (identifier == "current")
            {
                return (object)pointView;
            }
            else if (identifier.Length > 8 && StringExtension.substring(identifier, 0, 8) == "current." && pointView != null)
            {
                _AnyValueBinding valueBinding = new _AnyValueBinding(StringExtension.substring(identifier, 8));
                return valueBinding._getValue(pointView);
            }
            else
            {
                return null;
            }
        }

        public _PointViewIdentifierProxyUtility(){ }
    }
}

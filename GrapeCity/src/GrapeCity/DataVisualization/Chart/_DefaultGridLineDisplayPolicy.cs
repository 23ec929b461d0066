/*
 * Decides whether grid lines are drawn. They are hidden during a label render pass and for an axis
 * whose position is None, and shown otherwise.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DefaultGridLineDisplayPolicy : IGridLineDisplayPolicy
    {
        public static readonly _DefaultGridLineDisplayPolicy _defaultGridLineDisplayPolicy;

        static _DefaultGridLineDisplayPolicy()
        {
            _defaultGridLineDisplayPolicy = new _DefaultGridLineDisplayPolicy();
        }

        public bool _shouldDisplay(AxisPosition axisPosition, IRenderContext context)
        {
            // The label check comes first. For example, a label pass on a Left axis still returns
            // false.
            if (context._renderLabel)
            {
                return false;
            }
            if (axisPosition == AxisPosition.None)
            {
                return false;
            }
            return true;
        }
    }
}

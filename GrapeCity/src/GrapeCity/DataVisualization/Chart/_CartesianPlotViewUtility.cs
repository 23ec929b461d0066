/*
 * Counts a plot's cartesian series views: the traversal hands one ZLevelHolder to each visited
 * group view, which adds its own series-view count to it.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPlotViewUtility
    {
        public static int _calculateSeriesViewCount(ICartesianPlotView plotView)
        {
            var count = new ZLevelHolder();

            plotView._traverseCartesianGroupView<IValueHolder>(
                (v, c) => { c.SetValue(c.GetValue() + v._getCartesianSeriesViewCount()); }, 
                count
            );

            return count.GetValue();
        }
    }
}

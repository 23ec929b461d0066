/*
 * Title view for text-category axes, adding nothing to the line-axis title.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAxisTitleView:_LineAxisTitleView
    {
        /// <param name="axisView"></param>
        public _TextAxisTitleView(ILineAxisView axisView) :base(axisView)
        {
        }
    }
}

/*
 * Title view for text-category line axes that adds nothing to the line-axis title view it derives
 * from.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextAxisTitleView : _LineAxisTitleView
    {
        public _TextAxisTitleView(ILineAxisView axisView) : base(axisView)
        {
        }
    }
}

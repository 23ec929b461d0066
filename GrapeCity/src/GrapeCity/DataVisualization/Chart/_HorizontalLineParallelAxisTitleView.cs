/*
 * Aligns the title of a horizontal parallel axis to the right or the left. It reads the title
 * position from the parallel axis option of the owning coordinate system's definition.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// the horizontal axis title's view
    /// </summary>
    public class _HorizontalLineParallelAxisTitleView : _BaseLineParallelAxisTitleView
	{
        public _HorizontalLineParallelAxisTitleView(ILineParallelAxisView axisView)
            : base(axisView)
        {
        }

        protected override HAlign _hAlign()
        {
            // The cast assumes the definition is a parallel one; any other definition type throws
            // `InvalidCastException`.
            var coordinateSystemDefinition = (IParallelCoordinateSystemDefinition)_ownerView._getCoordinateSystemView()._getDefinition();
            var parallelAxisOption = coordinateSystemDefinition._getParallelAxisOption();
            // With no parallel axis option, the title aligns right, the same as an End position.
            if (parallelAxisOption == null)
            {
                return HAlign.Right;
            }

            var axisTitlePosition = parallelAxisOption.titlePosition;

            if (axisTitlePosition == TitlePosition.End)
            {
                return HAlign.Right;
            }


            // Any title position other than `End` aligns the title left.
            return HAlign.Left;
        }
	}
}

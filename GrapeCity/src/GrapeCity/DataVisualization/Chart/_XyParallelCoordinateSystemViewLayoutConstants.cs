/*
 * Holds one constant, `_titleGap`, set to 15.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _XyParallelCoordinateSystemViewLayoutConstants
    {
        public const double _titleGap = 15;
    }
}

/*
 * Series view for parallel XY line plots; it adds to its base only how each point view is made.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParalleSeriesView : _LineParalleSeriesView<ILineXyParallelPlotView, ISymbolParallelPointView, IParallelSeriesDataModel>
    {
        public _LineXyParalleSeriesView(ILineXyParallelPlotView plotView, IParallelSeriesDataModel series) : base(plotView, series)
        {
        }

        /// <summary>
        /// Every point becomes a _LineXyParallelPointView tied to this series, with null as the
        /// third argument.
        /// </summary>
        protected override ISymbolParallelPointView _createPointView(IParallelPointDataModel point)
        {
            return new _LineXyParallelPointView(this, point, null);
        }
    }
}

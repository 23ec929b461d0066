/*
 * Line series view for an XY parallel plot that differs only in the kind of point view it creates.
 */
using System.Numerics;
namespace GrapeCity.DataVisualization.Chart
{
    public class _LineXyParalleSeriesView : _LineParalleSeriesView<ILineXyParallelPlotView, ISymbolParallelPointView, IParallelSeriesDataModel>
    {
        public _LineXyParalleSeriesView(ILineXyParallelPlotView plotView, IParallelSeriesDataModel series)
            : base( plotView, series)
        {
        }

        /// <summary>
        /// Passes null as the third constructor argument.
        /// </summary>
        protected override ISymbolParallelPointView _createPointView(IParallelPointDataModel point)
        {
            return new _LineXyParallelPointView(this, point, null);
        }
    }
}

/*
 * Defines the radial parallel area plot view. Layout and drawing come from the radial parallel
 * base view, and this class only decides which series view each series gets. The owner layout type
 * is generic and must be a plot-list layout view.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Infrastructure;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Chart.Exceptions;
using GrapeCity.DataVisualization.CoordinateSystem.Polar;
using GrapeCity.DataVisualization.CoordinateSystem.Rectangular.Line;
using GrapeCity.DataVisualization.Chart.Infrastructure;
using GrapeCity.DataVisualization.CoordinateSystem;
using GrapeCity.DataVisualization.Chart.Legends;
using GrapeCity.DataVisualization.ComponentModel;
using GrapeCity.DataVisualization.Components;

namespace GrapeCity.DataVisualization.Chart
{
	/// <typeparam name="TOwnerView"></typeparam>
    public class _AreaRadialParallelPlotView<TOwnerView> : _RadialParallelPlotView<TOwnerView, IParallelSeriesView, IParallelPlotDefinition, IParallelPlotDataModel>, IAreaRadialParallelPlotView where TOwnerView:IPlotListLayoutView
    {
        /// <param name="layoutView"></param>
        /// <param name="definition"></param>
        /// <param name="plotData"></param>
        public _AreaRadialParallelPlotView(TOwnerView layoutView, IParallelPlotDefinition definition, IParallelPlotDataModel plotData) : base(layoutView, definition, plotData)
        {

        }

        /// <param name="series"></param>
        /// <returns></returns>
        protected override IParallelSeriesView _createSeriesView(IParallelSeriesDataModel series)
        {
            // Each series data model becomes an area series view that holds this plot view as its
            // owner. The series view later reaches the plot definition through that owner to pick
            // its palette color.
            return new _AreaRadialParallelSeriesView(this,series);
        }
    }
}

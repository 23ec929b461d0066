/*
 * Specializes the bar plot view for waterfall charts: each group it creates is a
 * _WaterfallGroupView, which in turn creates waterfall series views, and the stored definition can
 * be read back as a waterfall definition.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.Chart.Cartesian;

namespace GrapeCity.DataVisualization.Chart
{
    /**
     * @internal
     */
    public class _WaterfallPlotView<TOwnerView> : _BarCartesianPlotView<TOwnerView>, IWaterfallPlotView where TOwnerView : IPlotListLayoutView
    {
        public _WaterfallPlotView(TOwnerView layoutView, IWaterfallPlotDefinition definition, ICartesianPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
        }

        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _WaterfallGroupView(this, data);
        }

        public IWaterfallPlotDefinition _getWaterfallPlotDefinition()
        {
            // The as cast yields null when the stored definition is not a waterfall definition.
            return this._definition as IWaterfallPlotDefinition;
        }

        public override bool _isRectangleBar() {
            // Bars count as rectangles only in cartesian axis mode.
            return this._getAxisMode() == AxisMode.Cartesian;
        }
    }
}

/*
 * Bar plot view for waterfall definitions: it makes every group a _WaterfallGroupView, and it
 * treats bars as rectangles only when the axis mode is cartesian.
 */
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _WaterfallPlotView<TOwnerView> : _BarCartesianPlotView<TOwnerView>, IWaterfallPlotView
        where TOwnerView : IPlotListLayoutView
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
            // The as-cast returns null if the stored definition does not implement
            // IWaterfallPlotDefinition.
            return _definition as IWaterfallPlotDefinition;
        }

        public override bool _isRectangleBar()
        {
            return _getAxisMode() == AxisMode.Cartesian;
        }
    }
}

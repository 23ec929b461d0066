/*
 * Cartesian plot view for area charts that creates an area group view for each group data model
 * and renders data labels with the symbol data-label renderer. When the plot is stacked, nulls and
 * NaNs are both reported as zeros. Fit-range padding and outline-rectangle changes from the base
 * view apply only when symbols are shown.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{

    public class _AreaCartesianPlotView<TOwnerView, TGroupView> : _BaseCartesianPlotView<TOwnerView, IAreaCartesianGroupView, ICartesianSeriesView, ICartesianPointView>,
        IAreaCartesianPlotView
        where TOwnerView : IPlotListLayoutView where TGroupView : IAreaCartesianGroupView
    {
        public _AreaCartesianPlotView(TOwnerView layoutView, ICartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
            : base(layoutView, definition, plotData)
        {
        }

        protected override IAreaCartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
        {
            return new _AreaCartesianGroupView<IAreaCartesianPlotView>(this, data);
        }

        public override IDataLabelsRender _getDataLabelsRender()
        {
            return new _CartesianSymbolDataLabelsRender(this);
        }

        public override ShowNulls _showNulls()
        {
            // When stacked, nulls become zeros whatever the base setting is; unstacked plots defer
            // to the base.
            if (_isStack())
            {
                return ShowNulls.Zeros;
            }
            return base._showNulls();
        }

        public override ShowNulls _showNaNs()
        {
            if (_isStack())
            {
                // NaNs follow the same stacked rule as nulls above.
                return ShowNulls.Zeros;
            }
            return base._showNaNs();
        }

        protected override void _analysisFitRangePadding()
        {
            // Without symbols this step does nothing, so no padding is added.
            if (showSymbol())
            {
                base._analysisFitRangePadding();
            }
        }

        protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect)
        {
            // Without symbols the outline rectangle is passed back unchanged.
            if (showSymbol())
            {
                return base._getModifiedOutlineRectangle(outlineRect);
            }
            else
            {
                return outlineRect;
            }
        }

    }

}

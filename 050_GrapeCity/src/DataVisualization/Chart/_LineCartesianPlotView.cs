/*
 * Provides the line variant of the cartesian plot view on top of the shared cartesian base. It
 * creates line group views and symbol-based data labels. When stacked, it shows nulls and NaNs as
 * zeros. Before the base layout, it gathers every series view into the visual views. Range padding
 * and outline changes apply only when symbols are shown.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _LineCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>, ILineCartesianPlotView where TOwnerView : IPlotListLayoutView {
        public _LineCartesianPlotView(TOwnerView layoutView, _LineCartesianPlotDefinition definition, ICartesianPlotDataModel plotData) : base(layoutView, definition, plotData) {
        }

        protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data) {
            return new _LineCartesianGroupView(this, data);
        }

        public override IDataLabelsRender _getDataLabelsRender() {

            return new _CartesianSymbolDataLabelsRender(this);
        }

        public override ShowNulls _showNulls() {

            // Stacking overrides the base null setting, so a missing value is shown as zero.
            if (_isStack()) {
                return ShowNulls.Zeros;
            }

            return base._showNulls();
        }

        public override ShowNulls _showNaNs() {

            if (_isStack()) {
                return ShowNulls.Zeros;
            }


            return base._showNaNs();
        }

        protected override void _analysisFitRangePadding() {

            // Without symbols the base fit-range padding is skipped entirely.
            if (showSymbol()) {
                base._analysisFitRangePadding();
            }
        }

        protected override void _layoutGroupViews(IRender render, IRectangle rectangle, IRenderContext context) {
            // Every series view of every group is pushed before the base layout runs.
            foreach (var groupView in _groupViews) {
                foreach (var item in groupView._getCartesianSeriesViews()) {
                    _visualViews.push(item);
                }
            }

            base._layoutGroupViews(render, rectangle, context);
        }

        protected override double _xPadding() {
            // For example, a category plot in a non-standard axis mode with swapped axes falls
            // through to the base padding.
            if (_dataModel is ICartesianCategoryPlotDataModel && (_getAxisMode() == _AxisMode.Standard || !_swapAxes())) {
                return 0.5;
            }

            return base._xPadding();
        }

        protected override IRectangle _getModifiedOutlineRectangle(IRectangle outlineRect) {
            // Without symbols the outline rectangle is returned unchanged.
            if (showSymbol()) {
                return base._getModifiedOutlineRectangle(outlineRect);
            }

            return outlineRect;
        }
    }
}

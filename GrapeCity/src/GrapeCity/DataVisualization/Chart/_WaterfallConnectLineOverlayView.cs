/*
 * Holds the waterfall connector-line definition for a bar Cartesian plot and creates one item view
 * per overlay group view; each item view draws the lines for its group. It also supplies the
 * default stroke, black with width 1.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    ///@internal
    ///@ignore
    public class _WaterfallConnectLineOverlayView : _CartesianOverlayView<IBarCartesianPlotView, IWaterfallConnectLineDefinition>, IWaterfallConnectLineOverlayView
    {
        #region interface IWaterfallConnectLineOverlayView
        #endregion

        #region constructors

        public _WaterfallConnectLineOverlayView(IBarCartesianPlotView plotView, IWaterfallConnectLineDefinition definition)
            : base(plotView, definition)
        {
        }

        #endregion

        #region protected methods

        public IWaterfallConnectLineDefinition _waterfallConnectLineOverlayDefinition()
        {
            return this._definition;
        }

        protected virtual void _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
        {
            var view = new _WaterfallConnectLineOverlayItemView(this, overlayGroupView);
            // Item views are kept in the list returned by _itemViews(), which
            // _buildOverlayItemViews fills after the base build.
            _itemViews().push(view);
        }

        protected override IStyle _createDefaultStyle()
        {
            return _StyleUtility._buildStrokeStyle(null, "#000000", 1);
        }

        #endregion

        #region public methods

        public override void _buildOverlayItemViews()
        {
            // The base build runs first, then one item view is appended for each group view.
            base._buildOverlayItemViews();

            var groupViews = _getGroupViews();
            foreach (var groupView in groupViews)
            {
                _createOverlayItemView(groupView);
            }
        }

        #endregion

        #region  implements IOverlayView

        /// <summary>
        /// Left empty; the item views read their points from the plot view while drawing.
        /// </summary>
        public override void useData()
        {
        }
        #endregion

    }
}

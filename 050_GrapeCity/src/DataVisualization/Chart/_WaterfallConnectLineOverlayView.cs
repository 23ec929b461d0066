/*
 * Owns the waterfall connect line overlay for one bar cartesian plot. It builds one item view per
 * overlay group view, and those item views do the drawing. It supplies a black, one-unit stroke as
 * the default style, and exposes the definition so items can read the user's line style option.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The view model of WaterfallConnectLineOverlayView.
    /// </summary>
    public class _WaterfallConnectLineOverlayView : _CartesianOverlayView<IBarCartesianPlotView, IWaterfallConnectLineDefinition>, IWaterfallConnectLineOverlayView
    {
        /// public ctor ///
        public _WaterfallConnectLineOverlayView(IBarCartesianPlotView plotView, IWaterfallConnectLineDefinition definition)
            : base(plotView, definition)
        {
        }

        #region IWaterfallConnectLineOverlayView members

        /// <summary>
        /// _waterfallConnectLineOverlayDefinition
        /// </summary>
        public IWaterfallConnectLineDefinition _waterfallConnectLineOverlayDefinition()
        {
            // Item views read the line style option through this definition when they draw.
            return this._definition;
        }

        #endregion

        #region IOverlayView members

        /// <summary>
        /// useData
        /// </summary>
        public override void useData()
        {
        }

        /// <summary>
        /// _createOverlayItemView
        /// </summary>
        protected virtual void _createOverlayItemView(ICartesianOverlayGroupView overlayGroupView)
        {
            // Each item view is tied to one group view and reads its axes and series from that
            // group.
            var itemView = new _WaterfallConnectLineOverlayItemView(this, overlayGroupView);
            this._itemViews().push(itemView);
        }

        /// <summary>
        /// _createDefaultStyle
        /// </summary>
        protected override IStyle _createDefaultStyle()
        {
            // The default stroke is black with width 1, and the definition's line style option is
            // applied on top of it when drawing.
            var style = _StyleUtility._buildStrokeStyle(null, "#000000", 1, null, null);
            return style;
        }

        /// <summary>
        /// _buildOverlayItemViews
        /// </summary>
        public override void _buildOverlayItemViews()
        {
            // The base build runs first, and then one connect line item is added for each group
            // view returned by _getGroupViews.
            base._buildOverlayItemViews();
            foreach (var overlayGroupView in this._getGroupViews())
            {
                this._createOverlayItemView(overlayGroupView);
            }
        }

        #endregion
    }
}

/*
 * Defines the waterfall connect line overlay. It holds a line style option, is placed in front of
 * the plot (OverlayDisplay.Front), and creates its overlay view only for bar cartesian plots.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// The definition of WaterfallConnectLine.
    /// </summary>
    public class _WaterfallConnectLineDefinition : _BaseOverlayDefinition<ILineStyleOption>, IWaterfallConnectLineDefinition
    {
        /// public ctor ///
        public _WaterfallConnectLineDefinition(IPlotDefinition plotDefinition, ILineStyleOption option)
            : base(plotDefinition, option, OverlayDisplay.Front)
        {
        }

        #region IOverlayDefinition members

        /// <summary>
        /// _buildOverlayView
        /// </summary>
        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Only bar cartesian plot views have the bar rectangles that the connecting segments
            // are drawn between.
            if (plotView is IBarCartesianPlotView)
            {
                return new _WaterfallConnectLineOverlayView(plotView as IBarCartesianPlotView, this);
            }
            // Any other plot kind gets no overlay view, so nothing is drawn for it.
            return null;
        }

        #endregion
    }
}

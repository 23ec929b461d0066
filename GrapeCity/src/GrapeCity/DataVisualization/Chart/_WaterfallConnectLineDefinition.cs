/*
 * Defines the waterfall connector-line overlay from a line style option, placed in front of the
 * plot, and builds its view only for bar Cartesian plots.
 */
namespace GrapeCity.DataVisualization.Chart
{
    ///@internal
    ///@ignore
    public class _WaterfallConnectLineDefinition : _BaseOverlayDefinition<GrapeCity.DataVisualization.Options.ILineStyleOption>, IWaterfallConnectLineDefinition
    {
        #region constructors

        public _WaterfallConnectLineDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.ILineStyleOption option)
            : base(plotDefinition, option, GrapeCity.DataVisualization.Options.OverlayDisplay.Front)
        {
        }
        #endregion

        #region public methods

        public override IOverlayView _buildOverlayView(IPlotView plotView)
        {
            // Any other kind of plot view gets null, so no connector lines are drawn for it.
            if(plotView is IBarCartesianPlotView)
            {
                return new _WaterfallConnectLineOverlayView((plotView as IBarCartesianPlotView), this);
            }
            return null;
        }

        #endregion
    }
}

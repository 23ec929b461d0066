/*
 * Polar coordinate system view for radial Sankey charts that adds one accessor for its radial
 * Sankey plot view. All other behaviour comes from _PolarCoordinateSystemView.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;

    public class _SankeyRadialCoordinateSystemView<TDefinition>
        : _PolarCoordinateSystemView<TDefinition>
        , ISankeyRadialCoordinateSystemView
        where TDefinition : ISankeyRadialCoordinateSystemDefinition
    {
        #region constructor

        public _SankeyRadialCoordinateSystemView(
            ILayoutView ownerView,
            TDefinition coordinateSystemDefinition
            )
            : base(ownerView, coordinateSystemDefinition)
        {
        }

        #endregion

        #region interface ISankeyRadialCoordinateSystemView

        public ISankeyRadialPlotView _getSankeyPlotView()
        {
            // Looks only at the first plot view; if that view is not an ISankeyRadialPlotView, the
            // as cast yields null instead of throwing.
            return _getPlotViews().get(0) as ISankeyRadialPlotView;
        }

        #endregion
    }
}

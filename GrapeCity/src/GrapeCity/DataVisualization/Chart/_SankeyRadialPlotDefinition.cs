/*
 * Plot definition for Sankey charts drawn in radial mode. It reuses _SankeyPlotDefinition with the
 * radial view and data model builders, and its constructor derives two layout values from the
 * Sankey config option. It names "SankeyRadial" as its coordinate system, which pairs it with the
 * radial coordinate system plugin.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;

    public class _SankeyRadialPlotDefinition : _SankeyPlotDefinition, ISankeyRadialPlotDefinition
    {
        public _SankeyRadialPlotDefinition(
            ILayoutDefinition layoutDefinition,
            IDataSchema schema,
            IPlotOption option
            )
            : base(
                layoutDefinition,
                schema,
                option,
                _SankeyRadialPlotViewBuilder._defaultBuilder,
                _SankeyRadialPlotDataModelBuilder._defaultBuilder)
        {
            var sankeyOption = _getSankeyPlotConfigOption();
            // Node height is the share of the radius outside the inner radius: the default
            // innerRadius of 0.85 gives 0.15, and an innerRadius of 0.7 gives 0.3.
            _nodeHeightInPercentageOfRadius = (1 - (sankeyOption.innerRadius ?? 0.85));
            // The gap is taken from node.padAngle and converted with degree2Rad; with no node
            // option, a default of 1 is converted instead.
            _nodeGapInRadian = (sankeyOption.node?.padAngle.degree2Rad() ?? 1d.degree2Rad());
        }

        #region interface ISankeyRadialPlotDefinition

        public double _nodeHeightInPercentageOfRadius { get; private set; }

        public double _nodeGapInRadian { get; private set; }

        #endregion SankeyRadialPlotDefinition

        #region override _SankeyPlotDefinition

        /// <summary>
        /// _SankeyRadialCoordinateSystemPlugin builds a definition only for this exact string.
        /// </summary>
        public override string _getCoordinateSystemType()
        {
            return "SankeyRadial";
        }

        #endregion
    }
}

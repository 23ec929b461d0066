/*
 * Sankey plot definition for the radial axis mode. It wires in the radial view and data-model
 * builders and reports "SankeyRadial" as its coordinate system type, the same string the radial
 * coordinate system plugin accepts. The constructor reads the Sankey config option once and stores
 * two derived layout values: the node's radial thickness as a fraction of the radius, and the gap
 * between nodes in radians.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyRadialPlotDefinition : _SankeyPlotDefinition, ISankeyRadialPlotDefinition, ISankeyPlotDefinition, IPlotDefinition, IQueryInterface
    {
        public double _nodeHeightInPercentageOfRadius
        {
            get
            {
                return __nodeHeightInPercentageOfRadius;
            }
            private set
            {
                __nodeHeightInPercentageOfRadius = value;
            }
        }
        public double _nodeGapInRadian
        {
            get
            {
                return __nodeGapInRadian;
            }
            private set
            {
                __nodeGapInRadian = value;
            }
        }

        /* constructor */

        public _SankeyRadialPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option) : base(layoutDefinition, schema, option, _SankeyRadialPlotViewBuilder._defaultBuilder, _SankeyRadialPlotDataModelBuilder._defaultBuilder)
        {
            var sankeyPlotConfigOption = _getSankeyPlotConfigOption();
            // Both values are fixed here, because their setters are private and nothing else in
            // this class assigns them.
            _nodeHeightInPercentageOfRadius = __evaluateNodeRadialHeight(sankeyPlotConfigOption);
            _nodeGapInRadian = __evaluateNodeGap(sankeyPlotConfigOption);
        }

        public override string _getCoordinateSystemType()
        {
            return ("SankeyRadial");
        }

        /// <summary>
        /// Node thickness fills the space from the inner radius out to the full radius. For
        /// example, innerRadius 0.7 gives 1 - 0.7 = 0.3. With no inner radius set, the default is
        /// 0.15.
        /// </summary>
        private double __evaluateNodeRadialHeight(ISankeyPlotConfigOption sankeyPlotConfigOption)
        {
            if (sankeyPlotConfigOption.innerRadius != null)
            {
                return 1 - sankeyPlotConfigOption.innerRadius.Value;
            }
            return 0.15;
        }

        /// <summary>
        /// Takes node.padAngle, in degrees, when a node option exists and otherwise 1 degree, then
        /// converts it with _Util.degree2Rad. A node option that is present always uses its
        /// padAngle, even zero.
        /// </summary>
        private double __evaluateNodeGap(ISankeyPlotConfigOption sankeyPlotConfigOption)
        {
            if (sankeyPlotConfigOption.node != null)
            {
                return _Util.degree2Rad(sankeyPlotConfigOption.node.padAngle);
            }
            return _Util.degree2Rad(1);
        }
    	private double __nodeHeightInPercentageOfRadius;
    	private double __nodeGapInRadian;
    }
}

/*
 * Holds the Cartesian Sankey plot's node gap and node width, read once from the config option
 * during construction, and reports its coordinate system type as "Xy". The base constructor
 * receives the XY view builder and data model builder and runs first, so the config option is
 * available in the constructor body.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyPlotDefinition : _SankeyPlotDefinition, ISankeyXyPlotDefinition, ISankeyPlotDefinition, IPlotDefinition, IQueryInterface
    {
        private double _nodeGapValue;
        private double _nodeWidthValue;
        public _SankeyXyPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, GrapeCity.DataVisualization.Options.IPlotOption option) : base(layoutDefinition, schema, option, _SankeyXyPlotViewBuilder._defaultBuilder, _SankeyXyPlotDataModelBuilder._defaultBuilder)
        {
            GrapeCity.DataVisualization.Options.ISankeyPlotConfigOption configOption = _getSankeyPlotConfigOption();
            _nodeGap = this._getNodeGapFromConfigOption(configOption);
            _nodeWidth = this._getNodeWidthFromConfigOption(configOption);
        }
        public double _nodeGap {
            get {
                return this._nodeGapValue;
            }private set {
                this._nodeGapValue = value;
            }
        }
        public double _nodeWidth { get { return this._nodeWidthValue; } private set { this._nodeWidthValue = value; } }
        public override string _getCoordinateSystemType()
        {
            return "Xy";
        }
        private double _getNodeGapFromConfigOption(GrapeCity.DataVisualization.Options.ISankeyPlotConfigOption option)
        {
            // Without a node option the gap defaults to 10, and the width getter below likewise
            // defaults to 20.
            if (option.node != null)
            {
                return option.node.nodeGap;
            }
            return 10;
        }
        private double _getNodeWidthFromConfigOption(GrapeCity.DataVisualization.Options.ISankeyPlotConfigOption option)
        {
            if (option.node != null)
            {
                return option.node.width;
            }
            return 20;
        }
    }
}

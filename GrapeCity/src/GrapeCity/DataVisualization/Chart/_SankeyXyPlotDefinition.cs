/*
 * Defines a Cartesian Sankey plot by handing the Xy view and data-model builders to the base
 * definition. It reads the node gap and node width once, from the plot's node config, at
 * construction.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyXyPlotDefinition : _SankeyPlotDefinition
        , ISankeyXyPlotDefinition
    {
        public _SankeyXyPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, Options.IPlotOption option) : base(layoutDefinition, schema, option,
            _SankeyXyPlotViewBuilder._defaultBuilder,
            _SankeyXyPlotDataModelBuilder._defaultBuilder)
        {
            var plotConfig = _getSankeyPlotConfigOption();

            _nodeGap = this._getNodeGap(plotConfig);
            _nodeWidth = this._getNodeWidth(plotConfig);
        }

        public double _nodeGap { get; private set; }

        public double _nodeWidth { get; private set; }

        public override String _getCoordinateSystemType()
        {
            return "Xy";
        }

        /// <summary>
        /// Falls back to a gap of 10 when the config has no node section.
        /// </summary>
        private double _getNodeGap(Options.ISankeyPlotConfigOption plotConfig)
        {
            var nodeOption = plotConfig.node;
            if (nodeOption != null)
            {
                return nodeOption.nodeGap;
            }
            return 10;
        }

        /// <summary>
        /// Falls back to a width of 20 when the config has no node section.
        /// </summary>
        private double _getNodeWidth(Options.ISankeyPlotConfigOption plotConfig)
        {
            var nodeOption = plotConfig.node;
            if (nodeOption != null)
            {
                return nodeOption.width;
            }
            return 20;
        }
    }
}

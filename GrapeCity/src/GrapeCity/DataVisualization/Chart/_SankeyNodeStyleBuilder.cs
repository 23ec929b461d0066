/*
 * Builds Sankey node styles in layers. Each public method starts from a base style and then
 * applies option styles in a fixed order. The chart-wide option comes before the plot option, and
 * the Sankey node option comes last. The normal style layers a palette fill, the node option style
 * and the node's own internal style onto a default style. Hover, selected and unselected styles
 * start from an empty style, so they carry no palette fill. Each method reads the options afresh
 * through the node view's plot view, so they can be called independently and in any order.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SankeyNodeStyleBuilder : ISankeyNodeStyleBuilder
    {
        /// <summary>
        /// Falls back to a new _SankeyNodeColorBuilder when none is passed, so _nodeColorBuilder is
        /// never null after construction.
        /// </summary>
        public _SankeyNodeStyleBuilder(ISankeyNodeColorBuilder nodeColorBuilder = null)
        {
            _nodeColorBuilder = nodeColorBuilder ?? new _SankeyNodeColorBuilder();
        }

        public ISankeyNodeColorBuilder _nodeColorBuilder { get; private set; }


        /// <summary>
        /// The palette color is set as the fill before the option styles, so the node option style
        /// and the node's internal style are applied after it.
        /// </summary>
        public IStyle _buildNodeStyle(ISankeyNodeView nodeView)
        {
            var style = this._buildDefaultStyle();
            this._applyPaletteColor(style, nodeView._paletteColor);
            this._applyNodeStyleOption(style, nodeView);
            return style;
        }

        public IStyle _buildNodeHoverStyle(ISankeyNodeView nodeView)
        {
            // Hover has no chart-wide layer; it combines only the plot-level hover style with the
            // Sankey node hover style.
            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyDataPointStyleOption(style, nodeView._getSankeyPlotView()._getDefinition()._plotConfigOption.hoverStyle);
            var nodeoption = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            // With no node option configured, only the plot-level hover style is applied.
            if (nodeoption != null)
            {
                _OptionUtility._applyDataPointStyleOption(style, nodeoption.hoverStyle);
            }

            return style;
        }

        public IStyle _buildNodeSelectedStyle(ISankeyNodeView nodeView)
        {
            var style = _StyleUtility._buildStyle();
            // Chart-wide selected style goes first, then the plot's, then the node option's, so
            // the most specific layer is applied last.
            _OptionUtility._applyDataPointStyleOption(style, nodeView._getSankeyPlotView()._getDefinition()._dvConfigOption.selectedStyle);
            _OptionUtility._applyDataPointStyleOption(style, nodeView._getSankeyPlotView()._getDefinition()._plotConfigOption.selectedStyle);
            var nodeoption = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            if (nodeoption != null)
            {
                _OptionUtility._applyDataPointStyleOption(style, nodeoption.selectedStyle);
            }

            return style;
        }

        public IStyle _buildNodeUnselectedStyle(ISankeyNodeView nodeView)
        {
            var style = _StyleUtility._buildStyle();
            _OptionUtility._applyDataPointStyleOption(style, nodeView._getSankeyPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
            _OptionUtility._applyDataPointStyleOption(style, nodeView._getSankeyPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
            var nodeoption = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            if (nodeoption != null)
            {
                _OptionUtility._applyDataPointStyleOption(style, nodeoption.unselectedStyle);
            }

            return style;
        }


        private IStyle _buildDefaultStyle()
        {
            // Base style for normal rendering; the fill is left for _applyPaletteColor to set.
            return _StyleUtility._buildStyle(1, null, 1, "none", 1, "none");
        }

        private void _applyPaletteColor(IStyle style, IColor value)
        {
            style.fill = value;
        }

        private void _applyNodeStyleOption(IStyle style, ISankeyNodeView nodeView)
        {
            var nodeoption = nodeView._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            if (nodeoption != null)
            {
                _OptionUtility._applyDataPointStyleOption(style, nodeoption.style);
            }
            // The node's internal style is applied last, and it is applied even when no node
            // option exists.
            _OptionUtility._applyDataPointStyleOption(style, nodeView._internalStyle());
        }
    }
}

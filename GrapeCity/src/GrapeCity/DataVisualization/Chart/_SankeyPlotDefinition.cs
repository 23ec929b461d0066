/*
 * Builds the Sankey plot definition on top of the base plot definition. The constructor turns the
 * plot config into a Sankey config. From it, it derives separate node and flow palette providers,
 * value color providers and color iterators. It then builds the node label overlay from the
 * node-scoped text option and picks the node and flow tooltip options by scope. The constructor's
 * order matters: _config must be set before every resolver that reads it, and _nodeTextOption
 * before the overlay is built. The public accessors only return these resolved values, falling
 * back to the base palette or iterator where no node or flow override exists.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _SankeyPlotDefinition : _BasePlotDefinition<ISankeyEncodingsDefinition>, ISankeyPlotDefinition
    {
        /// <summary>
        /// Assigned first in the constructor; the node and flow providers, text option and tooltip
        /// options are all derived from it.
        /// </summary>
        private readonly ISankeyPlotConfigOption _config;
        private IPaletteColorProvider _nodePaletteColorProviderOption;
        private IPaletteColorProvider _flowPaletteColorProviderOption;
        private IColorIterator _nodeColoItrOption;
        private IColorIterator _flowColorIteratorOption;
        private ISankeyNodeLabelOverlayDefinitionBuilder _nodeLabelOverlayDefinitionBuilder;
        private IPlotConfigTextOption _nodeTextOption;
        private IPlotConfigTooltipOption _nodeTooltipOption;
        private IPlotConfigTooltipOption _flowTooltipOption;

        private ISankeyNodeLabelOverlayDefinition _nodeLabelOverlayDefinitionApply;

        private IComparer<IView> _visualViewOrderComparerApply;

        private IValueColorProvider _nodeValueColorProviderApply;
        private IValueColorProvider _flowValueColorProviderApply;

        public IComparer<IView> _visualViewOrderComparer => _visualViewOrderComparerApply;
        public ISankeyNodeLabelOverlayDefinition _nodeLabelOverlayDefinition 
        { 
            get => _nodeLabelOverlayDefinitionApply; 
            private set => _nodeLabelOverlayDefinitionApply = value;
        }
        public IValueColorProvider _nodeValueColorProvider
        {
            get => _nodeValueColorProviderApply;
            private set => _nodeValueColorProviderApply = value;
        }
        /// <summary>
        /// Uses the node palette from config when one was built; otherwise it falls back to the
        /// base _paletteColorProvider, for example when the config has no node section.
        /// </summary>
        public IPaletteColorProvider _nodePaletteColorProvider => _nodePaletteColorProviderOption != null
                ? _nodePaletteColorProviderOption
                : _paletteColorProvider;

        public IValueColorProvider _flowValueColorProvider { 
            get => _flowValueColorProviderApply; 
            private set => _flowValueColorProviderApply = value;
        }

        /// <summary>
        /// Prefers the provider built from config.flow.palette and falls back to the base
        /// _paletteColorProvider only when that field is null.
        /// </summary>
        public IPaletteColorProvider _flowPaletteColorProvider => _flowPaletteColorProviderOption != null
                ? _flowPaletteColorProviderOption
                : _paletteColorProvider;

        public _SankeyPlotDefinition(
            ILayoutDefinition layoutDefinition,
            IDataSchema schema,
            IPlotOption option,
            IPlotViewBuilder plotViewBuilder,
            IPlotDataBuilder plotDataBuilder) : base(
                layoutDefinition,
                schema,
                option,
                plotViewBuilder,
                plotDataBuilder,
                new _SankeyEncodingsDefinitionBuilder(null),
                null,
                null)
        {
			// Must run before every following line, since they all read _config either directly or
			// through the resolvers.
			_config = _resolveSankeyPlotConfigOption(option.config);
            _nodePaletteColorProviderOption = _config.node == null
                ? null
                : _createPaletteColorProvider(_config.node.palette);
            // With no node section, node value colors reuse the base _valueColorProvider
            // unchanged; otherwise the base provider is combined with the node palette.
            _nodeValueColorProviderApply = _config.node == null
                ? _valueColorProvider
                : _createValueColorProvider(_valueColorProvider, _config.node.palette);
            _flowPaletteColorProviderOption = _createPaletteColorProvider(_config.flow.palette);
            _flowValueColorProviderApply = _createValueColorProvider(_valueColorProvider, _config.flow.palette);
            // Built from the option fields, not the public fallback properties, so a missing node
            // palette here is later covered by the fallback in _nodeColorIterator.
            _nodeColoItrOption = _createColorIterator(_nodePaletteColorProviderOption);
            _flowColorIteratorOption = _createColorIterator(_flowPaletteColorProviderOption);
            _nodeLabelOverlayDefinitionBuilder = new _SankeyNodeLabelOverlayDefinitionBuilder();
            _nodeTextOption = _resolveNodeTextOption(option);
            // Depends on _nodeTextOption from the previous line, and passes this definition so the
            // builder can read its other settings.
            _nodeLabelOverlayDefinitionApply = _nodeLabelOverlayDefinitionBuilder._buildNodeLabelOverlayDefinition(this, _nodeTextOption);
            _nodeTooltipOption = _resolveNodeTooltipOption(option);
            _flowTooltipOption = _resolveFlowTooltipOption(option);
            _visualViewOrderComparerApply = new CompositeViewComparer2(this);
        }

        protected override ISankeyEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            // Collection slots get empty lists while the single-valued encodings are left null.
            return new _SankeyEncodingsDefinition(
                null,
                new List<IDetailEncodingDefinition>(),
                new List<IValueEncodingDefinition>(),
                null,
                null,
                null,
                null,
                null,
                new List<IContentEncodingDefinition>(),
                new List<IContentEncodingDefinition>()
            );
        }

        /// <summary>
        /// A config that already implements the Sankey interface is used as is; any other config
        /// has its raw option() wrapped in a new _SankeyPlotConfigOption, constructed with false.
        /// </summary>
        private ISankeyPlotConfigOption _resolveSankeyPlotConfigOption(IPlotConfigOption configOption)
        {
            if (configOption is ISankeyPlotConfigOption)
            {
                return configOption as ISankeyPlotConfigOption;
            }

            return new _SankeyPlotConfigOption(configOption.option(), false);
        }

        /// <summary>
        /// Returns the first text option whose scope is exactly "Node", in list order, or null when
        /// none matches.
        /// </summary>
        private IPlotConfigTextOption _resolveNodeTextOption(IPlotOption option)
        {
            foreach (var opt in _config.text)
            {
                if (opt.scope == "Node")
                {
                    return opt;
                }
            }

            return null;
        }

        private IPlotConfigTooltipOption _resolveNodeTooltipOption(IPlotOption option)
        {
            foreach (var opt in _config.tooltip)
            {
                if (opt.scope == "Node")
                {
                    return opt;
                }
            }

            return null;
        }

        /// <summary>
        /// Accepts either "Flow" or "DataPoint" as the flow scope and takes the first match in list
        /// order; for tooltips scoped [Node, DataPoint, Flow], the DataPoint entry is returned.
        /// </summary>
        private IPlotConfigTooltipOption _resolveFlowTooltipOption(IPlotOption option)
        {
            foreach (var opt in _config.tooltip)
            {
                if (opt.scope == "Flow" || opt.scope == "DataPoint")
                {
                    return opt;
                }
            }

            return null;
        }

        /// <summary>
        /// Fallback chain: the iterator derived from the node palette, then the base
        /// colorIterator(), otherwise null.
        /// </summary>
        public IColorIterator _nodeColorIterator()
        {
            if (_nodeColoItrOption != null)
            {
                return _nodeColoItrOption;
            }

            if (colorIterator() != null)
            {
                return colorIterator();
            }

            return null;
        }

        /// <summary>
        /// Same fallback chain as _nodeColorIterator, but it starts from the iterator built on the
        /// flow palette.
        /// </summary>
        public IColorIterator _flowColorIterator()
        {
            if (_flowColorIteratorOption != null)
            {
                return _flowColorIteratorOption;
            }

            if (colorIterator() != null)
            {
                return colorIterator();
            }

            return null;
        }

        public IPlotConfigTextOption _getNodeTextOption()
        {
            return _nodeTextOption;
        }

        public IPlotConfigTooltipOption _getNodeTooltipOption()
        {
            return _nodeTooltipOption;
        }

        public IPlotConfigTooltipOption _getFlowTooltipOption()
        {
            return _flowTooltipOption;
        }

        public ISankeyPlotConfigOption _getSankeyPlotConfigOption()
        {
            return _config;
        }

        /// <summary>
        /// Reports the data model type as "Relation".
        /// </summary>
        public override string _getDataModelType()     
        {
            return "Relation";
        }
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.Options;
    using System.Collections.Generic;
    using System.Text.Json;

    /// <valid xmlns="">
    /// Defines the properties that specify what data to show, how to show them, at what position in the layout, and with what appearance.
    /// </valid>
    /// <default xmlns="" />
    /// <static xmlns="" />
    public abstract class _SankeyPlotDefinition : _BasePlotDefinition<ISankeyEncodingsDefinition>, ISankeyPlotDefinition
    {
        private ISankeyNodeLabelOverlayDefinition _nodeLabelOverlayDefinitionField;

        private IComparer<IView> _visualViewOrderComparerField;

        private IPaletteColorProvider _nodePaletteColorProviderField;

        private IValueColorProvider _nodeValueColorProviderField;

        private IPaletteColorProvider _flowPaletteColorProviderField;

        private IValueColorProvider _flowValueColorProviderField;

        private readonly ISankeyPlotConfigOption _sankeyPlotConfigOptionField;

        private IColorIterator _nodeColorIteratorField;

        private IColorIterator _flowColorIteratorField;

        private ISankeyNodeLabelOverlayDefinitionBuilder _layoutNodeLabelOverlayDefinitionBuilderField;

        private IPlotConfigTextOption _nodeTextOptionField;

        private IPlotConfigTooltipOption _nodeTooltipOptionField;

        private IPlotConfigTooltipOption _flowTooltipOptionField;

        /// <valid xmlns="">
        /// Gets or sets the property definition that describes what data to show with their appearance and behaviors for the node label overlay at all levels.
        /// </valid>
        /// <default xmlns="" />
        /// <static xmlns="" />
        public ISankeyNodeLabelOverlayDefinition _nodeLabelOverlayDefinition
        {
            get
            {
                return this._nodeLabelOverlayDefinitionField;
            }
            private set
            {
                this._nodeLabelOverlayDefinitionField = value;
            }
        }

        /// <valid xmlns="">
        /// Gets or sets the comparer used to sort sub views assigned to a view of the <see cref="T:GrapeCity.DataVisualization.Chart.ISankeyPlotDefinition" /> for visual order. The comparer must not change location or size of the plot view however draw it. Size and location of the plot view should be defined by the builder of the <see cref="T:GrapeCity.DataVisualization.Chart.ISankeyPlotDefinition" />.
        /// </valid>
        /// <default xmlns="">Undefined</default>
        /// <static xmlns="" />
        public IComparer<IView> _visualViewOrderComparer
        {
            get
            {
                return this._visualViewOrderComparerField;
            }
            private set
            {
                this._visualViewOrderComparerField = value;
            }
        }

        /// <valid xmlns="">
        /// Gets a provider to specify palette colors of the node.
        /// </valid>
        /// <default xmlns="">Undefined</default>
        /// <static xmlns="" />
        public IPaletteColorProvider _nodePaletteColorProvider
        {
            get
            {
                // Falls back to the plot-wide palette when no node palette was created. The same
                // holds for flows, so both can end up sharing one provider.
                if ((this._nodePaletteColorProviderField == null))
                {
                    return this._paletteColorProvider;
                }
                else
                {
                    return this._nodePaletteColorProviderField;
                }
            }
        }

        /// <valid xmlns="">
        /// Gets or sets a provider to specify value colors of the node.
        /// </valid>
        /// <default xmlns="" />
        /// <static xmlns="" />
        public IValueColorProvider _nodeValueColorProvider
        {
            get
            {
                return this._nodeValueColorProviderField;
            }
            private set
            {
                this._nodeValueColorProviderField = value;
            }
        }

        /// <valid xmlns="">
        /// Gets a provider to specify palette colors of the flow.
        /// </valid>
        /// <default xmlns="">Undefined</default>
        /// <static xmlns="" />
        public IPaletteColorProvider _flowPaletteColorProvider
        {
            get
            {
                if ((this._flowPaletteColorProviderField == null))
                {
                    return this._paletteColorProvider;
                }
                else
                {
                    return this._flowPaletteColorProviderField;
                }
            }
        }

        /// <valid xmlns="">
        /// Gets or sets a provider to specify value colors of the flow.
        /// </valid>
        /// <default xmlns="" />
        /// <static xmlns="" />
        public IValueColorProvider _flowValueColorProvider
        {
            get
            {
                return this._flowValueColorProviderField;
            }
            private set
            {
                this._flowValueColorProviderField = value;
            }
        }

        /// <summary>
        /// Returns the color iterator for the node.
        /// </summary>
        /// <returns>
        /// The color iterator.
        /// </returns>
        public IColorIterator _nodeColorIterator()
        {
            // Checks in order: the node iterator, then the plot iterator, then null. The plot
            // iterator is called twice, so a method that returns a new iterator each time would
            // hand back a second instance.
            if ((this._nodeColorIteratorField != null))
            {
                return this._nodeColorIteratorField;
            }
            else if ((this.colorIterator() != null))
            {
                return this.colorIterator();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the color iterator for the flow.
        /// </summary>
        /// <returns>
        /// The color iterator.
        /// </returns>
        public IColorIterator _flowColorIterator()
        {
            if ((this._flowColorIteratorField != null))
            {
                return this._flowColorIteratorField;
            }
            else if ((this.colorIterator() != null))
            {
                return this.colorIterator();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the option for the <see cref="T:GrapeCity.DataVisualization.Chart.ITextDefinition" /> for the data labels of nodes.
        /// </summary>
        /// <returns>
        /// The text option of nodes.
        /// </returns>
        public IPlotConfigTextOption _getNodeTextOption()
        {
            return this._nodeTextOptionField;
        }

        /// <summary>
        /// Gets the option for the <see cref="T:GrapeCity.DataVisualization.Chart.ITextDefinition" /> for the tooltip of nodes.
        /// </summary>
        /// <returns>
        /// The tooltip option of nodes.
        /// </returns>
        public IPlotConfigTooltipOption _getNodeTooltipOption()
        {
            return this._nodeTooltipOptionField;
        }

        /// <summary>
        /// Gets the option for the <see cref="T:GrapeCity.DataVisualization.Chart.ITextDefinition" /> for the tooltip of flows.
        /// </summary>
        /// <returns>
        /// The tooltip option of flows.
        /// </returns>
        public IPlotConfigTooltipOption _getFlowTooltipOption()
        {
            return this._flowTooltipOptionField;
        }

        /// <valid xmlns="">
        /// Gets the <see cref="T:GrapeCity.DataVisualization.Options.ISankeyPlotConfigOption" /> that configures plot <see cref="T:GrapeCity.DataVisualization.Chart.ISankeyPlotDefinition" />.
        /// </valid>
        /// <default xmlns="">Undefined</default>
        /// <static xmlns="" />
        public ISankeyPlotConfigOption _getSankeyPlotConfigOption()
        {
            return this._sankeyPlotConfigOptionField;
        }

        /// <returns>
        /// The type name as a string.
        /// </returns>
        public override string _getDataModelType()
        {
            // This name tells the base definition that the data model is relational, meaning nodes
            // joined by flows, rather than a series.
            return "Relation";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:GrapeCity.DataVisualization.Chart._SankeyPlotDefinition" /> class by using the layout definition, data schema, plot option, plot view builder, plot data builder.
        /// </summary>
        /// <param name="layoutDefinition">
        /// A given <see cref="T:GrapeCity.DataVisualization.Chart.ILayoutDefinition" />.
        /// </param>
        /// <param name="schema">
        /// A given data schema.
        /// </param>
        /// <param name="option">
        /// A given <see cref="T:GrapeCity.DataVisualization.Chart.IPlotOption" />.
        /// </param>
        /// <param name="plotViewBuilder">
        /// A given <see cref="T:GrapeCity.DataVisualization.Chart.IPlotViewBuilder" />.
        /// </param>
        /// <param name="plotDataBuilder">
        /// A given <see cref="T:GrapeCity.DataVisualization.Chart.IPlotDataBuilder" />.
        /// </param>
        public _SankeyPlotDefinition(ILayoutDefinition layoutDefinition, IDataSchema schema, IPlotOption option, IPlotViewBuilder plotViewBuilder, IPlotDataBuilder plotDataBuilder)
            : base(layoutDefinition, schema, option, plotViewBuilder, plotDataBuilder, new _SankeyEncodingsDefinitionBuilder(null), null, null)
        {
            // Every later step reads this field, so it has to be set first. The node and flow
            // palettes, value colours, text and tooltip options all come from it.
            this._sankeyPlotConfigOptionField = this.getSankeyPlotConfigOption(option.config);
            // A null node setting leaves this field null. The node palette getter and the node
            // colour iterator then fall back to the shared plot palette.
            this._nodePaletteColorProviderField = (_sankeyPlotConfigOptionField.node == null ? null : _createPaletteColorProvider(_sankeyPlotConfigOptionField.node.palette));
            // With no node setting, nodes reuse the plot's value colour provider as it stands.
            // Otherwise the node palette is layered over that provider.
            this._nodeValueColorProvider = (_sankeyPlotConfigOptionField.node == null ? this._valueColorProvider : _createValueColorProvider(_valueColorProvider, _sankeyPlotConfigOptionField.node.palette));
            // The flow setting is dereferenced with no null check, unlike the node setting above.
            // The config must therefore always supply a flow entry.
            this._flowPaletteColorProviderField = _createPaletteColorProvider(_sankeyPlotConfigOptionField.flow.palette);
            this._flowValueColorProvider = _createValueColorProvider(_valueColorProvider, _sankeyPlotConfigOptionField.flow.palette);
            // Built from the field rather than the property, so the iterator gets null when there
            // is no node palette. The plot's own iterator is then used instead.
            this._nodeColorIteratorField = _createColorIterator(_nodePaletteColorProviderField);
            this._flowColorIteratorField = _createColorIterator(_flowPaletteColorProviderField);
            this._layoutNodeLabelOverlayDefinitionBuilderField = new _SankeyNodeLabelOverlayDefinitionBuilder();
            this._nodeTextOptionField = getNodeTextOption(option);
            // Must follow the node text lookup, because the overlay is built from that option.
            // Passing this exposes a partly built definition to the builder, so the comparer and
            // the flow tooltip are not set yet.
            this._nodeLabelOverlayDefinition = _layoutNodeLabelOverlayDefinitionBuilderField._buildNodeLabelOverlayDefinition(this, _nodeTextOptionField);
            this._nodeTooltipOptionField = getNodeTooltipOption(option);
            this._flowTooltipOptionField = getFlowTooltipOption(option);
            // Created last, once the options it might read are already in place.
            this._visualViewOrderComparer = new _SankeyPlotDefinition_visualViewOrderComparer(this);
        }

        /// <returns> 
        /// The <see cref="T:GrapeCity.DataVisualization.Chart.ISankeyEncodingsDefinition" />.
        /// </returns>
        protected override ISankeyEncodingsDefinition _createEmptyEncodingsDefinition()
        {
            return new _SankeyEncodingsDefinition(null, new List<IDetailEncodingDefinition>(), new List<IValueEncodingDefinition>(), null, null, null, null, null, new List<IContentEncodingDefinition>(), new List<IContentEncodingDefinition>());
        }

        private ISankeyPlotConfigOption getSankeyPlotConfigOption(IPlotConfigOption configOption)
        {
            object obj = configOption;
            // A config already in the Sankey shape is used as given. Any other config is rebuilt
            // from its raw JSON.
            if (((obj as ISankeyPlotConfigOption) != null))
            {
                return (ISankeyPlotConfigOption)(obj);
            }
            // With no JSON, the options are built from null, so every setting takes its default.
            // The false flag goes to the option constructor in both branches.
            JsonElement? element = configOption.option();
            if ((!element.HasValue))
            {
                return new _SankeyPlotConfigOption(null, false);
            }
            else
            {
                return new _SankeyPlotConfigOption(element, false);
            }
        }

        /// <summary>
        /// The option parameter is not used; the lookup reads only the parsed Sankey config. The
        /// first text option scoped "Node" wins, and null means no node labels.
        /// </summary>
        private IPlotConfigTextOption getNodeTextOption(IPlotOption option)
        {
            // The text collection must be non-null, since it is enumerated with no check.
            foreach (var textOption in _sankeyPlotConfigOptionField.text)
            {
                if ((textOption.scope == "Node"))
                {
                    return textOption;
                }
            }
            return null;
        }

        private IPlotConfigTooltipOption getNodeTooltipOption(IPlotOption option)
        {
            // Only the first "Node"-scoped tooltip is kept, and any later duplicates are ignored.
            foreach (var tooltipOption in _sankeyPlotConfigOptionField.tooltip)
            {
                if ((tooltipOption.scope == "Node"))
                {
                    return tooltipOption;
                }
            }
            return null;
        }

        private IPlotConfigTooltipOption getFlowTooltipOption(IPlotOption option)
        {
            foreach (var tooltipOption in _sankeyPlotConfigOptionField.tooltip)
            {
                // A "DataPoint" scope also counts as the flow tooltip, so a generic data point
                // tooltip applies to flows. Whichever matching entry comes first is used.
                if ((tooltipOption.scope == "Flow") || (tooltipOption.scope == "DataPoint"))
                {
                    return tooltipOption;
                }
            }
            return null;
        }
    }
}

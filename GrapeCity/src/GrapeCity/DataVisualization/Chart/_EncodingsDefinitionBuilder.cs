/*
 * Turns a plot definition and its encoding options into an encodings definition in three steps: a
 * subclass makes a context, the shared fill step writes into it, and the subclass makes the final
 * definition from the filled context. The fill step asks the built-in legend builder collection
 * for one legend per color, shape, size, background color and lightness option. It then turns each
 * text and tooltip option into a content definition through one shared content builder. The steps
 * besides the public entry point are protected, and most can be overridden, so subclasses can
 * replace single pieces while the order of the steps stays fixed.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _EncodingsDefinitionBuilder<
        TEncodingsDefinition, TEncodingsDefinitionContext> :
        IEncodingsDefinitionBuilder<TEncodingsDefinition>
        where TEncodingsDefinition : IEncodingsDefinition
        where TEncodingsDefinitionContext : IEncodingsDefinitionContext
    {
        /// <summary>
        /// Called once per _buildEncodingsDefinition call; whatever it returns is filled in place
        /// and then passed to _createEncodingsDefinition, so returning one shared instance would
        /// carry one build's values into the next.
        /// </summary>
        protected abstract TEncodingsDefinitionContext _createEncodingsDefinitionContext();

        /// <summary>
        /// Gets the context only after the fill step has run, with every legend, text and tooltip
        /// slot written, including null for an absent text or tooltip option list.
        /// </summary>
        protected abstract TEncodingsDefinition _createEncodingsDefinition(TEncodingsDefinitionContext context);

        public TEncodingsDefinition _buildEncodingsDefinition(
            IPlotDefinition plotDefinition,
            IPlotEncodingsOption option)
        {
            var context = _createEncodingsDefinitionContext();
            // _buildEncodingDefinitions writes the legend, text and tooltip definitions (and, in
            // subclasses, the category, detail and value ones) into the context.
            _buildEncodingDefinitions(plotDefinition, option, context);
            // The builder keeps no reference to the context, so each call to this method works on
            // a context of its own.
            return _createEncodingsDefinition(context);
        }

        /// <summary>
        /// Fills the shared part of the context: the five legends, then the text and tooltip
        /// contents. Subclasses put their category, detail and value encodings into the context
        /// first, since legend builders read them.
        /// </summary>
        protected virtual void _buildEncodingDefinitions(
            IPlotDefinition plotDefinition,
            IPlotEncodingsOption option,
            TEncodingsDefinitionContext context)
        {
            // Legends are set in this fixed order and the same context goes to each builder, so a
            // legend built later is handed a context that already holds the legends assigned
            // before it; text and tooltip contents come last.
            context._colorEncodingDefinition = _createColorLegendEncodingDefinition(plotDefinition, option.color, context);
            context._shapeEncodingDefinition = _createShapeLegendEncodingDefinition(plotDefinition, option.shape, context);
            context._sizeEncodingDefinition = _createSizeLegendEncodingDefinition(plotDefinition, option.size, context);
            context._backgroundColorEncodingDefinition = _createBackgroundColorLegendEncodingDefinition(plotDefinition, option.backgroundColor, context);
            context._lightnessEncodingDefinition = _createLightnessLegendEncodingDefinition(plotDefinition, option.lightness, context);
            // A null text or tooltip option list stores null here, replacing the empty list the
            // context may have started with.
            context._textEncodingDefinitions = _createTextContentEncodingDefinitions(plotDefinition, option.text, context);
            context._tooltipEncodingDefinitions = _createTooltipContentEncodingDefinitions(plotDefinition, option.tooltip, context);
        }

        protected virtual ILegendDefinition _createColorLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IColorEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            // Reads the plugins from the plot area option and the plugin collection, then asks the
            // built-in legend builders for the definition, passing the plot's legend adopter
            // along; the other four legend methods do the same and differ only in the declared
            // type of the option they pass.
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;
            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders().
                _legendDefinition(plotDefinition, encodingOption, context,
                    plotDefinition._legendAdopter, plugins, pluginCollection);
        }

        /// <summary>
        /// Same pattern as the color legend, for the shape option; overriding it changes only this
        /// legend.
        /// </summary>
        protected virtual ILegendDefinition _createShapeLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IShapeEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;
            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders().
                _legendDefinition(plotDefinition, encodingOption, context,
                    plotDefinition._legendAdopter, plugins, pluginCollection);
        }

        /// <summary>
        /// Same pattern for the size option.
        /// </summary>
        protected virtual ILegendDefinition _createSizeLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            ISizeEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;
            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders().
                _legendDefinition(plotDefinition, encodingOption, context,
                    plotDefinition._legendAdopter, plugins, pluginCollection);
        }

        /// <summary>
        /// Same pattern for the background color option.
        /// </summary>
        protected virtual ILegendDefinition _createBackgroundColorLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IBackgroundColorEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;
            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders().
                _legendDefinition(plotDefinition, encodingOption, context,
                    plotDefinition._legendAdopter, plugins, pluginCollection);
        }

        /// <summary>
        /// Same pattern for the lightness option.
        /// </summary>
        protected virtual ILegendDefinition _createLightnessLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            ILightnessEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;
            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders().
                _legendDefinition(plotDefinition, encodingOption, context,
                    plotDefinition._legendAdopter, plugins, pluginCollection);
        }

        /// <summary>
        /// Virtual, so a subclass can change how the whole text list is made, while
        /// _createTextContentEncodingDefinition, which builds one item, cannot be overridden.
        /// </summary>
        protected virtual List<IContentEncodingDefinition> _createTextContentEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IContentEncodingOption> encodingOptions,
            TEncodingsDefinitionContext context)
        {
            // Null options give null rather than an empty list, while an empty option list gives
            // an empty list.
            if (encodingOptions == null) return null;
            var definitions = new List<IContentEncodingDefinition>();
            foreach (var encodingOption in encodingOptions)
            {
                var definition = _createTextContentEncodingDefinition(plotDefinition, encodingOption, context);
                // Items the content builder returns as null are dropped and the rest keep their
                // order: three options whose second yields null give a two-item list of the first
                // and third.
                if (definition != null)
                    definitions.push(definition);
            }
            return definitions;
        }

        protected IContentEncodingDefinition _createTextContentEncodingDefinition(
            IPlotDefinition plotDefinition,
            IContentEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            // Text and tooltip items go through the same shared content builder, which gets only
            // the plot definition and the option.
            return _AggregateContentEncodingDefinitionBuilder._contentEncodingDefinitionBuilder._buildContentEncodingDefinition(
                plotDefinition, encodingOption);
        }

        /// <summary>
        /// Unlike the text list method this one is not virtual; a subclass changes tooltips by
        /// overriding _createTooltipContentEncodingDefinition, which this loop calls once per
        /// option.
        /// </summary>
        protected List<IContentEncodingDefinition> _createTooltipContentEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IContentEncodingOption> encodingOptions,
            TEncodingsDefinitionContext context)
        {
            // Same null and empty handling as for the text list.
            if (encodingOptions == null) return null;
            var definitions = new List<IContentEncodingDefinition>();
            foreach (var encodingOption in encodingOptions)
            {
                var definition = _createTooltipContentEncodingDefinition(plotDefinition, encodingOption, context);
                if (definition != null)
                    definitions.push(definition);
            }
            return definitions;
        }

        protected virtual IContentEncodingDefinition _createTooltipContentEncodingDefinition(
            IPlotDefinition plotDefinition,
            IContentEncodingOption encodingOption,
            TEncodingsDefinitionContext context)
        {
            // By default a tooltip item is built exactly like a text item; overriding this method
            // is how a subclass gives tooltips definitions of their own.
            return _AggregateContentEncodingDefinitionBuilder._contentEncodingDefinitionBuilder._buildContentEncodingDefinition(
                plotDefinition, encodingOption);
        }
    }
}

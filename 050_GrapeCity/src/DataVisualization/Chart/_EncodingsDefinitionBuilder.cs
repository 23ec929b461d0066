/*
 * Builds an encodings definition in three ordered steps. A subclass creates an empty context,
 * _buildEncodingDefinitions fills it from the plot definition and options, and the subclass then
 * turns the filled context into the final definition. The five legend helpers (color, shape, size,
 * background color, lightness) all hand their option to the shared built-in legend builders,
 * together with the plot's legend adopter, plot-area plugins and plugin collection. The content
 * helpers map each text or tooltip option through the shared aggregate content builder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _EncodingsDefinitionBuilder<TEncodingsDefinition, TEncodingsDefinitionContext> : IEncodingsDefinitionBuilder<TEncodingsDefinition>
        where TEncodingsDefinition : IEncodingsDefinition
        where TEncodingsDefinitionContext : IEncodingsDefinitionContext
    {
        protected abstract TEncodingsDefinitionContext _createEncodingsDefinitionContext();
        protected abstract TEncodingsDefinition _createEncodingsDefinition(TEncodingsDefinitionContext context);

        /// <summary>
        /// The order is fixed: the context must exist before the build step writes into it.
        /// _createEncodingsDefinition sees only what that step stored, so anything a subclass needs
        /// in the final definition has to be placed in the context first.
        /// </summary>
        public TEncodingsDefinition _buildEncodingsDefinition(IPlotDefinition plotDefinition, IPlotEncodingsOption option)
        {
            var context = this._createEncodingsDefinitionContext();

            this._buildEncodingDefinitions(plotDefinition, option, context);

            return this._createEncodingsDefinition(context);
        }

        /// <summary>
        /// This method is virtual, so a subclass can replace color legend creation. The default
        /// forwards the option and the current context to the built-in legend builder set. The
        /// other four legend helpers follow the same body and differ only in the option type they
        /// pass.
        /// </summary>
        protected virtual ILegendDefinition _createColorLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IColorEncodingOption encodingOption,
            TEncodingsDefinitionContext context
            )
        {
            // Plugins are read from the plot-area option, while the plugin collection comes from
            // the plot definition itself. Both go to the legend builder alongside the legend
            // adopter.
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;

            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders()._legendDefinition(
                plotDefinition,
                encodingOption,
                context,
                plotDefinition._legendAdopter,
                plugins,
                pluginCollection
                );
        }

        protected virtual ILegendDefinition _createShapeLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IShapeEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;

            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders()._legendDefinition(
                plotDefinition,
                encodingOption,
                context,
                plotDefinition._legendAdopter,
                plugins,
                pluginCollection
            );
        }

        protected virtual ILegendDefinition _createSizeLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            ISizeEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;

            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders()._legendDefinition(
                plotDefinition,
                encodingOption,
                context,
                plotDefinition._legendAdopter,
                plugins,
                pluginCollection
                );
        }

        protected virtual ILegendDefinition _createBackgroundColorLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            IBackgroundColorEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;

            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders()._legendDefinition(
                plotDefinition,
                encodingOption,
                context,
                plotDefinition._legendAdopter,
                plugins,
                pluginCollection
                );
        }

        protected virtual ILegendDefinition _createLightnessLegendEncodingDefinition(
            IPlotDefinition plotDefinition,
            ILightnessEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {
            var plugins = plotDefinition._plotAreaOption.plugins;
            var pluginCollection = plotDefinition._pluginCollection;

            return _BuildInLegendDefinitionBuilderCollection._buildInLegendDefinitionBuilders()._legendDefinition(
                plotDefinition,
                encodingOption,
                context,
                plotDefinition._legendAdopter,
                plugins,
                pluginCollection
                );
        }

        /// <summary>
        /// A null option list gives an empty list, not null, so callers can iterate the result
        /// without checking. Options whose definition comes back null are dropped. For example,
        /// three options where the second yields null produce a list of two.
        /// </summary>
        protected virtual List<IContentEncodingDefinition> _createTextContentEncodingDefinitions(
            IPlotDefinition plotDefinition,
            List<IContentEncodingOption> encodingOptions,
            TEncodingsDefinitionContext context
        )
        {
            var result = new List<IContentEncodingDefinition>();

            if (encodingOptions != null)
                foreach (var encodingOption in encodingOptions)
                {
                    var encoding = this._createTextContentEncodingDefinition(plotDefinition, encodingOption, context);
                    if (encoding != null)
                        result.push(encoding);
                }

            return result;
        }

        /// <summary>
        /// This method is not virtual, so subclasses change text handling only through the virtual
        /// list method above. It uses the same aggregate builder and arguments as the tooltip
        /// version.
        /// </summary>
        protected IContentEncodingDefinition _createTextContentEncodingDefinition(
            IPlotDefinition plotDefinition,
            IContentEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {

            return _AggregateContentEncodingDefinitionBuilder._contentEncodingDefinitionBuilder._buildContentEncodingDefinition(
                plotDefinition,
                encodingOption
            );
        }

        /// <summary>
        /// Unlike the text list method, this one is not virtual. Tooltip customisation goes through
        /// the virtual per-option method below. Null handling is the same: a null list gives an
        /// empty result, and null definitions are skipped.
        /// </summary>
        protected List<IContentEncodingDefinition> _createTooltipContentEncodingDefinitions(
        IPlotDefinition plotDefinition,
        List<IContentEncodingOption> encodingOptions,
        TEncodingsDefinitionContext context
    )
        {
            var result = new List<IContentEncodingDefinition>();

            if (encodingOptions != null)
                foreach (var encodingOption in encodingOptions)
                {
                    var encoding = this._createTooltipContentEncodingDefinition(plotDefinition, encodingOption, context);
                    if (encoding != null)
                        result.push(encoding);
                }
            return result;
        }

        /// <summary>
        /// This method is virtual, so a subclass can build tooltip definitions differently from
        /// text. By default it calls the same shared content builder with the plot definition and
        /// option.
        /// </summary>
        protected virtual IContentEncodingDefinition _createTooltipContentEncodingDefinition(
            IPlotDefinition plotDefinition,
            IContentEncodingOption encodingOption,
            TEncodingsDefinitionContext context
        )
        {
            return _AggregateContentEncodingDefinitionBuilder._contentEncodingDefinitionBuilder._buildContentEncodingDefinition(
                plotDefinition,
                encodingOption
            );
        }
    }
}

/*
 * Gathers the legend data models for a plot definition. It takes the color, shape, size,
 * background-color and lightness encoding definitions and has each one's own model builder build a
 * model under the given pick policy. It then adds an overlay model from the default built-in
 * overlay builders and sorts the whole list with _LegendComparer. Interface queries are passed
 * straight to the plot definition.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    /// <summary>
    /// Defines LegendModelBuilder class
    /// </summary>
    public class _LegendModelBuilder : ILegendModelBuilder, IQueryInterface
    {
        //Private Field _definition: IPlotDefinition
        private readonly IPlotDefinition _definition;

        //Constructor
        /// <devdoc>
        //Constructor(definition: IPlotDefinition)
        /// </devdoc>
        public _LegendModelBuilder(IPlotDefinition definition)
        {
            this._definition = definition;
        }

        //Method _build(legendOptionPickPolicy: ILegendOptionPickPolicy): Array<ILegendDataModel>
        //Implementation of ILegendModelBuilder.build(legendOptionPickPolicy: ILegendOptionPickPolicy): Array<ILegendDataModel>
        public List<ILegendDataModel> _build(ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            var _List = new List<ILegendDataModel>();
            var plotDef = _definition;
            var encDef = plotDef._getEncodingsDefinition();
            var definitions = new List<ILegendDefinition>
            {
                encDef._getColorEncodingDefinition(),
                encDef._getShapeEncodingDefinition(),
                encDef._getSizeEncodingDefinition(),
                encDef._getBackgroundColorEncodingDefinition(),
                encDef._getLightnessEncodingDefinition()
            };
            // Encodings that are absent or have no model builder are skipped, and so are models
            // that come back null.
            foreach (var legend in definitions)
            {
                if (legend == null || legend._legendDataModelBuilder == null)
                {
                    continue;
                }
                var model = legend._legendDataModelBuilder._buildLegendDataModel(legend, legendOptionPickPolicy);
                if (model != null)
                {
                    _List.push(model);
                }
            }
            // The overlay model is appended after the encoding models, but the sort below decides
            // its final position.
            ILegendDataModel overlayModel = _BuildInOverlayLegendDataModelBuilderCollection._defaultBuildInOverlayLegendDataModelBuilders()._overlayLegendDataModel(plotDef, legendOptionPickPolicy, null, plotDef._pluginCollection);
            if (overlayModel != null)
            {
                _List.push(overlayModel);
            }
            // An empty result returns null rather than an empty list, so callers must check for
            // null.
            if (_List.Count > 0)
            {
                var comparer = new _LegendComparer();
                _List.sort((a, b) => comparer.compare(a, b));
                return _List;
            }
            return null;
        }

        /// <devdoc>
        /// Returns the <see cref="IQueryInterface"/> object that the plot definition provides for the given name
        /// </devdoc>
        //Method queryInterface(name: string): IQueryInterface
        public IQueryInterface queryInterface(string name)
        {
            return this._definition.queryInterface(name);
        }

    }
}

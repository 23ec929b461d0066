/*
 * Collects the legend data models for a plot. The color, shape, size, background-color and
 * lightness encoding definitions are tried in that order, and each contributes one model when it
 * has a builder that returns one. The built-in overlay builders may then add one more. The list is
 * sorted with _LegendComparer, and null is returned instead of an empty list when nothing was
 * built. Interface queries are forwarded to the plot definition.
 */
using System.Collections.Generic;
namespace GrapeCity.DataVisualization.Chart
{
    using TypeScript;
    public class _LegendModelBuilder : ILegendModelBuilder, IQueryInterface
    {
        readonly IPlotDefinition definition;
        public _LegendModelBuilder(IPlotDefinition definition)
        {
            this.definition = definition;
        }
        public List<ILegendDataModel> _build(ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            var legendDataModels = new List<ILegendDataModel>();
            var plotDefinition = this.definition;
            var encodingsDefinition = plotDefinition._getEncodingsDefinition();
            var legendDefinitions = new List<ILegendDefinition> { encodingsDefinition._getColorEncodingDefinition(), encodingsDefinition._getShapeEncodingDefinition(), encodingsDefinition._getSizeEncodingDefinition(), encodingsDefinition._getBackgroundColorEncodingDefinition(), encodingsDefinition._getLightnessEncodingDefinition() };
            foreach (var legendDefinition in legendDefinitions)
            {
                // A missing definition, builder or model just skips that encoding; nothing is
                // thrown.
                if (legendDefinition == null)
                    continue;
                var legendDataModelBuilder = legendDefinition._legendDataModelBuilder;
                if (legendDataModelBuilder == null)
                    continue;
                var legendDataModel = legendDataModelBuilder._buildLegendDataModel(legendDefinition, legendOptionPickPolicy);
                if (legendDataModel == null)
                    continue;
                ArrayExtension.push(legendDataModels, legendDataModel);
            }
            var overlayLegendData = _BuildInOverlayLegendDataModelBuilderCollection._defaultBuildInOverlayLegendDataModelBuilders()._overlayLegendDataModel(plotDefinition, legendOptionPickPolicy, null, plotDefinition._pluginCollection);
            if (overlayLegendData != null)
            {
                ArrayExtension.push(legendDataModels, overlayLegendData);
            }
            if (legendDataModels.Count > 0)
            {
                // Sorting happens after the overlay model is added, so its place comes from the
                // comparer, not from being appended last.
                var comparer = new _LegendComparer();
                ArrayExtension.sort(legendDataModels, (x, y) => comparer.compare(x, y));
                return legendDataModels;
            }
            // Callers receive null, not an empty list, when no legend applies.
            return null;
        }
        /// <summary>
        /// Delegates to the plot definition, so this builder exposes the same interfaces it does.
        /// </summary>
        public IQueryInterface queryInterface(string name) { return this.definition.queryInterface(name); }
    }
}

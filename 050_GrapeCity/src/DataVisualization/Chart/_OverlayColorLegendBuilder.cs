/*
 * Builds an overlay legend data model for a plot from its overlay definitions. Only overlays that
 * carry a legend definition are gathered, and the merger picks the first of them. The result is
 * wrapped with the legend option chosen for the plot's option name and the Overlay legend type.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _OverlayColorLegendBuilder : IOverlayLegendDataModelBuilder, IQueryInterface
    {
        public ILegendDataModel _buildOverlayLegendDataModel(IPlotDefinition plotDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            ILegendDefinition legendDefinition = this._getLegendDefinition(plotDefinition._overlayDefinitions());
            // Returns null when no overlay supplies a legend definition, which lets the builder
            // collection try the next builder.
            if (legendDefinition != null)
            {
                return new _OverlayItemizedLegendDataModel(legendDefinition, legendOptionPickPolicy._getOption(legendDefinition._plotDefinition._plotOption.name, LegendType.Overlay));
            }
            return null;
        }
        protected ILegendDefinition _getLegendDefinition(List<IOverlayDefinition> overlayDefinitions)
        {
            List<ILegendDefinition> result = new List<ILegendDefinition>();
            foreach (var definition in overlayDefinitions)
            {
                if (definition is ILegendOverlayDefinition)
                {
                    var legendDefinition = definition as ILegendOverlayDefinition;
                    ArrayExtension.push(result, new ILegendDefinition[] { legendDefinition._legendOverlayDefinition });
                }
            }
            // When several legend overlays exist, only the first one found is used.
            return new LegendOverlayDefinitionsMerger()._merge(result);
        }
        public IQueryInterface queryInterface(string name)
        {
            // Answers only to its builder interface name; any other name gives null.
            if (name == "IOverlayLegendDataModelBuilder")
            {
                return this;
            }
            return null;
        }
    }
}

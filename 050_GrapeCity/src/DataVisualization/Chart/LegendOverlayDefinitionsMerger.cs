/*
 * Reduces a list of legend definitions to one by taking the first, or returns null when the list
 * is empty.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class LegendOverlayDefinitionsMerger: ILegendDefinitionsMerger
    {
        public ILegendDefinition _merge(List<ILegendDefinition> definitions)
        {
            if (definitions.Count == 0)
            {
                return null;
            }
            return definitions[0];
        }
    }
}

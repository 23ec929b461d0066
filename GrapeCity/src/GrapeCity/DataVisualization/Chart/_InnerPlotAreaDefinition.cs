/*
 * Holds an inner plot area's layout definitions, computed once in the constructor by the shared
 * list builder from the definition, plot options and axis options, and never reassigned
 * afterwards.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _InnerPlotAreaDefinition : IInnerPlotAreaDefinition
    {
        public _InnerPlotAreaDefinition(IDefinition definition, List<IPlotOption> plotOptions, List<IAxisOption> axisOptions)
        {
            _layoutDefinitions = _LayoutDefinitionListBuilder.__layoutDefinitionListBuilder._buildLayoutDefinitions(definition, plotOptions, axisOptions);
        }
        public List<ILayoutDefinition> _layoutDefinitions
        {
            get;
            private set;
        }
    }
}

/*
 * Turns a hierarchical legend encoding definition into an itemized legend data model. The legend
 * option is picked by the plot option's name and the legend type, and any other kind of definition
 * yields null.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalColorLegendBuilder : ILegendDataModelBuilder
    {
        public ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _HierarchicalLegendEncodingDefinition)
            {
                var hopt = ((_HierarchicalLegendEncodingDefinition)legendEncodingDefinition)._plotDefinition as _HierarchicalPlotDefinition;
                // A definition whose plot definition isn't hierarchical falls through to null
                // instead of building a model.
                if (hopt is _HierarchicalPlotDefinition)
                {
                    ILegendOption option = legendOptionPickPolicy._getOption(hopt._plotOption.name, ((_HierarchicalLegendEncodingDefinition)legendEncodingDefinition)._legendType);
                    return new _HierarchicalDataPointItemizedLegendDataModel((legendEncodingDefinition as _HierarchicalLegendEncodingDefinition), option);
                }
            }
            return null;
        }
    }
}

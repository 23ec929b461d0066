/*
 * Turns a hierarchical color legend definition into an itemized legend data model, with the legend
 * option chosen through the supplied pick policy.
 */
using GrapeCity.DataVisualization.Chart;using GrapeCity.DataVisualization.Options;using GrapeCity.DataVisualization.TypeScript;using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;namespace GrapeCity.DataVisualization.Chart{
public class _HierarchicalColorLegendBuilder:ILegendDataModelBuilder{public ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition,ILegendOptionPickPolicy legendOptionPickPolicy)
{
// Only definitions whose plot definition is hierarchical are handled. Any other definition,
// including null, yields null.
if(!(legendEncodingDefinition is _HierarchicalLegendEncodingDefinition)||!((legendEncodingDefinition as _HierarchicalLegendEncodingDefinition)._plotDefinition is _HierarchicalPlotDefinition)){return null;}
// The option is looked up by the plot option's name together with the definition's legend type.
var legendOption=legendOptionPickPolicy._getOption(((((legendEncodingDefinition as _HierarchicalLegendEncodingDefinition)._plotDefinition as _HierarchicalPlotDefinition)._plotOption.name)),((legendEncodingDefinition as _HierarchicalLegendEncodingDefinition)._legendType));return new _HierarchicalDataPointItemizedLegendDataModel(legendEncodingDefinition as _HierarchicalLegendEncodingDefinition,legendOption);}}
}

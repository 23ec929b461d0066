 /*
  * Defines the itemized legend for a single data field of any kind. It passes every argument to
  * its base and fixes the legend visual type to "Default".
  */
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public class _ItemizedSingleDataFieldLegendEncodingDefinition : _SingleDataFieldLegendEncodingDefinition
 	{

		public _ItemizedSingleDataFieldLegendEncodingDefinition(
			IPlotDefinition plotDefinition,
			LegendType type,
			IDataFieldDefinition fieldDefinition,
			Aggregate aggregate, 
			ISortDefinition sortDefinition, 
			ILegendDataModelBuilder legendDataModelBuilder
			) :
			base(plotDefinition, type, "Default", fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
		{
		}

 
	}
}

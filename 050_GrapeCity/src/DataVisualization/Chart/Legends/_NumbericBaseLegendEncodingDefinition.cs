 /*
  * Provides the abstract base for numeric legends over one data field. Its only addition is the
  * rule that each subclass must expose the number field behind its field definition.
  */
 using GrapeCity;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart.Legends
{
	public abstract class _NumbericBaseLegendEncodingDefinition : _SingleDataFieldLegendEncodingDefinition
	{
		public abstract INumberDataField _numberFieldInfo();

		public _NumbericBaseLegendEncodingDefinition(IPlotDefinition plotDefinition, LegendType legendType, string legendVisualType,
			IDataFieldDefinition fieldDefinition,
			Aggregate aggregate,
			ISortDefinition sortDefinition,
			ILegendDataModelBuilder legendDataModelBuilder) :
				base(plotDefinition, legendType, legendVisualType, fieldDefinition, aggregate, sortDefinition, legendDataModelBuilder)
		{
		}
	}
}

/*
 * Narrows the data-point itemized legend model to values-name encoding definitions, forwarding
 * every argument unchanged to the base and adding no behavior.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ValuesNameDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
	{
		public _ValuesNameDataPointItemizedLegendDataModel(IValuesNameLegendEncodingDefinition encodingDefinition, ILegendOption legendOption, ILegendAdopter adopter = null) : base(encodingDefinition, legendOption, adopter)
		{
		}
	}
}

/*
 * An itemized data point legend model for value-series names. It adds nothing of its own and
 * passes the values-name encoding definition, the option and the adopter to its base.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameDataPointItemizedLegendDataModel : _DataPointItemizedLegendDataModel
    {
        public _ValuesNameDataPointItemizedLegendDataModel(
            IValuesNameLegendEncodingDefinition encodingDefinition,
            ILegendOption legendOption,
            ILegendAdopter adopter = null
        ) : base(encodingDefinition, legendOption, adopter) {
        }
    }
}

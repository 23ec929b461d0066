/*
 * Builds an itemized legend model for values-name legend encoding definitions, using the color
 * legend option picked for the plot's name.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ValuesNameLegendBuilder : _LegendDataModelBuilder
    {
        public _ValuesNameLegendBuilder(ILegendAdopter adopter = null) :base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            // Any other definition type yields null. The option is looked up by the plot option
            // name together with LegendType.Color.
            if (legendEncodingDefinition is IValuesNameLegendEncodingDefinition valuesNameLegendEncodingDefinition)
            {
                var option = legendOptionPickPolicy._getOption(legendEncodingDefinition._plotDefinition._plotOption.name, LegendType.Color);
                var model = new _ValuesNameDataPointItemizedLegendDataModel(valuesNameLegendEncodingDefinition, option, _adopter);
                return model;
            }
            return null;
        }
    }
}

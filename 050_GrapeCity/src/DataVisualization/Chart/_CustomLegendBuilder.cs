/*
 * Builds an itemized legend model for custom legend encoding definitions, using the color legend
 * option picked for the plot's name.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript.DataVisualization;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomLegendBuilder:_LegendDataModelBuilder
    {
        public _CustomLegendBuilder(ILegendAdopter adopter = null) :base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            
            // Any other definition type yields null. The option is looked up by the plot option
            // name together with LegendType.Color.
            if (legendEncodingDefinition is ICustomLegendEncodingDefinition customLegendEncodingDefinition)
            {
                var option = legendOptionPickPolicy._getOption(legendEncodingDefinition._plotDefinition._plotOption.name, LegendType.Color);
                var model = new _CustomValueDataPointItemizedLegendDataModel(customLegendEncodingDefinition, option, _adopter);
                return model;
            }
            return null;
        }
    }
}

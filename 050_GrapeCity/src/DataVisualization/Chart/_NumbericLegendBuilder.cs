/*
 * Chooses a legend data model for numeric legend definitions. The choice depends on the color
 * option the pick policy holds for the plot option's name.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _NumbericLegendBuilder : _LegendDataModelBuilder
    {
        public _NumbericLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(
            ILegendDefinition legendEncodingDefinition,
            ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _NumbericLegendEncodingDefinition)
            {
                var colorOption = legendOptionPickPolicy._getOption((legendEncodingDefinition as _NumbericLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Color);
                // Explicit ranges take priority: with a color option whose ranges are set, values
                // are shown as itemized ranges.
                if (colorOption != null && colorOption.ranges != null)
                {
                    return new _RangeDataPointItemizedLegendDataModel(
                        legendEncodingDefinition as _NumbericLegendEncodingDefinition,
                        colorOption, _adopter);
                }
                else if (colorOption == null || colorOption.gradient.enabled)
                {
                    // Reached when there is no color option or its gradient is enabled. The null
                    // check comes first, so gradient is read only on a non-null option, and a null
                    // option is passed on to the linear model.
                    return new _ColorLinearPointLegendDataModel(
                        legendEncodingDefinition as _NumbericLegendEncodingDefinition,
                        colorOption, _adopter);
                }

                // A color option with neither ranges nor an enabled gradient falls back to
                // itemized values.
                return new _ValueDataPointItemizedLegendDataModel(
                    legendEncodingDefinition as _NumbericLegendEncodingDefinition,
                    colorOption, _adopter);
            }
            // Other definition types get null.
            return null;
        }
    }
}

/*
 * Builds a range itemized legend data model from an itemized range legend definition, passing the
 * builder's adopter along.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedRangeLegendBuilder : _LegendDataModelBuilder
    {
        public _ItemizedRangeLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(
            ILegendDefinition legendEncodingDefinition,
            ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            if (legendEncodingDefinition is _ItemizedRangeLegendEncodingDefinition)
            {
                // The option is always requested as LegendType.Size, keyed by the plot option's
                // name, whatever legend type the definition itself carries.
                return new _RangeDataPointItemizedLegendDataModel(
                    legendEncodingDefinition as _ItemizedRangeLegendEncodingDefinition,
                    legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedRangeLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Size), _adopter);
            }
            // Definitions of any other type get null.
            return null;
        }
    }
}

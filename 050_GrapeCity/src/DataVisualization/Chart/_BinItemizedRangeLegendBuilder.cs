/*
 * Builds a legend data model for binned itemized range legends. It looks up the legend option
 * stored under the plot option's name and the definition's own legend type, then wraps the
 * definition, that option and the builder's adopter in a range itemized model.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _BinItemizedRangeLegendBuilder : _LegendDataModelBuilder
    {
        public _BinItemizedRangeLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(
            ILegendDefinition legendEncodingDefinition,
            ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            // Any other definition type gets null, so only bin range definitions produce a model
            // here.
            if (legendEncodingDefinition is _BinItemizedRangeLegendEncodingDefinition)
            {
                return new _RangeDataPointItemizedLegendDataModel(
                    legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition,
                    legendOptionPickPolicy._getOption((legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition)._plotDefinition._plotOption.name, (legendEncodingDefinition as _BinItemizedRangeLegendEncodingDefinition)._legendType), _adopter);
            }
            return null;
        }
    }
}

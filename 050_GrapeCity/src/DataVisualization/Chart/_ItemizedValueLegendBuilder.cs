/*
 * Turns single-data-field itemized legend definitions into value itemized legend data models. The
 * definition's legend type picks the branch. Each branch asks the pick policy for the option
 * stored under the plot option's name and that same type. It then hands the definition, the option
 * and the builder's adopter to the model.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _ItemizedValueLegendBuilder : _LegendDataModelBuilder
    {
        public _ItemizedValueLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
        {
        }

        public override ILegendDataModel _buildLegendDataModel(
            ILegendDefinition legendEncodingDefinition,
            ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            // Only this definition type is handled; anything else falls through to the null at the
            // end.
            if (legendEncodingDefinition is _ItemizedSingleDataFieldLegendEncodingDefinition)
            {
                // Shape, BackgroundColor and Color are the only types matched; any other legend
                // type leaves the switch and returns null.
                switch ((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._legendType)
                {
                    case LegendType.Shape:
                        return new _ValueDataPointItemizedLegendDataModel(
                            legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition,
                            legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Shape), _adopter);

                    case LegendType.BackgroundColor:
                        return new _ValueDataPointItemizedLegendDataModel(
                            legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition,
                            legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.BackgroundColor), _adopter);
                    case LegendType.Color:
                        return new _ValueDataPointItemizedLegendDataModel(
                            legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition,
                            legendOptionPickPolicy._getOption((legendEncodingDefinition as _ItemizedSingleDataFieldLegendEncodingDefinition)._plotDefinition._plotOption.name, LegendType.Color), _adopter);
                }
            }
            // Reached both for other definition types and for legend types the switch does not
            // match.
            return null;
        }
    }
}

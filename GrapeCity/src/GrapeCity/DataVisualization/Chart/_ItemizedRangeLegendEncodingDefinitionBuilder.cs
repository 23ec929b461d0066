/*
 * Builds an itemized range legend for size encodings only. The field is built through the number
 * field builder, and the definition is made only when that builder returns an
 * INumberDataFieldDefinition. Every other legend type, a missing field, or a non-numeric result
 * yields null.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// for size encoding legend
    /// different logics than common color legend
    /// </summary>
    public class _ItemizedRangeLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
    {
        /// <summary>
        /// Holds no state, so a single shared instance is enough.
        /// </summary>
        public static readonly _ItemizedRangeLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _ItemizedRangeLegendEncodingDefinitionBuilder();

        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            var legendType = _legendType(option);
            if (!legendType.HasValue)
            {
                return null;
            }

            switch(legendType.Value)
            {
                case LegendType.Size:
                    // A size legend needs a field; without one no legend is built.
                    if (option.field == null)
                    {
                        return null;
                    }

                    // An `as` cast, so a non-size option becomes null here and the next line
                    // throws NullReferenceException on accessing .sort.
                    var symbolSizeEncodingOption = option as ISizeEncodingOption;
                    ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                                         symbolSizeEncodingOption.sort, plotDefinition._dataSchema, symbolSizeEncodingOption.field, null);
                    // Uses the number field builder, unlike the binned builder, so only numeric
                    // fields can pass the check below.
                    var field = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(
                        symbolSizeEncodingOption.field, plotDefinition._dataSchema, symbolSizeEncodingOption.label);

                    if (!(field is INumberDataFieldDefinition))
                        return null;
                    var fieldDefinition = field as INumberDataFieldDefinition;

                    // The aggregate falls back to Aggregate.List through _toNonNullEnum. The
                    // legend data model comes from a new _ItemizedRangeLegendBuilder around the
                    // adopter.
                    return new _ItemizedRangeLegendEncodingDefinition(plotDefinition,
                                                           legendType.Value,
                                                           fieldDefinition,
                                                           symbolSizeEncodingOption.aggregate._toNonNullEnum(Aggregate.List),
                                                           sortDefinition,
                                                           new _ItemizedRangeLegendBuilder(adopter));
            }

            // Color and all other legend types are not handled by this builder.
            return null;
        }
    }
}

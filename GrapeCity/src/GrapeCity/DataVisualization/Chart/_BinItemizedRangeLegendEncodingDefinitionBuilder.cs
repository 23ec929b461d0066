/*
 * Turns a color or size encoding option into a binned legend definition. Each branch builds a sort
 * definition, then builds the field through the bin field builder. It returns null unless that
 * builder yields an IBinDataFieldDefinition. Null also comes back for an unresolved legend type, a
 * missing field, or a type outside Color and Size. The result carries a fresh
 * _BinItemizedRangeLegendBuilder wrapping the adopter, which produces the legend's data model.
 */
using System.Collections.Generic;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// for coloring encoding/size encoding legend
    /// different logics than common color legend
    /// </summary>
    public class _BinItemizedRangeLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
    {
        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        public static readonly _BinItemizedRangeLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _BinItemizedRangeLegendEncodingDefinitionBuilder();

        public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
        {
            var legendType = _legendType(option);
            // Stops when the option maps to no legend type.
            if (!legendType.HasValue)
            {
                return null;
            }

            switch(legendType.Value)
            {
                case LegendType.Color:
                    // A color legend without a field has nothing to bin, so no legend is produced.
                    if (option.field == null)
                    {
                        return null;
                    }
                    // This is a direct cast, so it throws InvalidCastException if an option
                    // reporting the Color legend type does not implement IColorEncodingOption.
                    var coloringEncodingOption = (IColorEncodingOption)option;

                    //legendType: LegendType.Color
                    //option: IColorEncodingOption
                    ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                                           coloringEncodingOption.sort, plotDefinition._dataSchema, option.field, null);

                    // The field is built from the raw field, the plot's data schema and the
                    // option's label. The sort definition above uses the same field and schema.
                    var colorField = _BinDataFieldDefinitionBuilder._binDataFieldDefinitionBuilder._buildDataFieldDefinition(
                       option.field, plotDefinition._dataSchema, option.label);


                    // Falls back to null when the field does not resolve to a bin definition. That
                    // keeps plain fields out of this legend kind.
                    if (!(colorField is IBinDataFieldDefinition))
                        return null;

                    var colorBinField = colorField as IBinDataFieldDefinition;

                    // The option's aggregate is passed through _toNonNullEnum with Aggregate.List
                    // as the fallback value.
                    return new _BinItemizedRangeLegendEncodingDefinition(plotDefinition,
                                                            legendType.Value,
                                                            colorBinField,
                                                            coloringEncodingOption.aggregate._toNonNullEnum(Aggregate.List),
                                                            sortDefinition,
                                                            new _BinItemizedRangeLegendBuilder(adopter));
                // The size branch mirrors the color branch, differing only in the option interface
                // it casts to.
                case LegendType.Size:
                    if (option.field == null)
                    {
                        return null;
                    }

                    // A direct cast, like the color branch, so a mismatched option throws instead
                    // of returning null.
                    var sizeEncodingOption = (ISizeEncodingOption)option;

                    // Reuses the sortDefinition variable declared in the color case, since switch
                    // sections share one scope.
                    sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(
                                           sizeEncodingOption.sort, plotDefinition._dataSchema, option.field, null);

                    var field = _BinDataFieldDefinitionBuilder._binDataFieldDefinitionBuilder._buildDataFieldDefinition(
                       option.field, plotDefinition._dataSchema, option.label);

                    if (!(field is IBinDataFieldDefinition))
                        return null;

                    var binField = field as IBinDataFieldDefinition;

                    return new _BinItemizedRangeLegendEncodingDefinition(plotDefinition,
                                                            legendType.Value,
                                                            binField,
                                                            sizeEncodingOption.aggregate._toNonNullEnum(Aggregate.List),
                                                            sortDefinition,
                                                            new _BinItemizedRangeLegendBuilder(adopter));
            }

            // Any legend type other than Color or Size gets no binned legend.
            return null;
        }
    }
}

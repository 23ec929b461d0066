/*
 * Builds a numeric legend definition for a color encoding bound to a numeric data field, and is
 * reached through a shared static instance. Only LegendType.Color produces a result; any other
 * resolved type, a missing type or a missing field returns null.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart;

public class _NumbericLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
{
    public static readonly _NumbericLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder =
        new _NumbericLegendEncodingDefinitionBuilder();

    public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option,
        ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
    {
        var legendType = _legendType(option);
        if (legendType == null || option.@field == null)
            return null;

        switch (legendType.Value)
        {
            case LegendType.Color:
            {
                var colorEncodingOption = option as IColorEncodingOption;

                var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorEncodingOption.sort,
                    plotDefinition._dataSchema, colorEncodingOption.field);
                var fieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(colorEncodingOption.field,
                    plotDefinition._dataSchema, colorEncodingOption.label);

                // The type test also rejects a null result, so a field the numeric builder cannot
                // resolve yields no legend.
                if (fieldDefinition is not INumberDataFieldDefinition)
                    return null;

                // The visual type is fixed to "Default", and a missing aggregate goes through
                // _toNonNullEnum with Aggregate.List as the fallback argument.
                return new _NumbericLegendEncodingDefinition(plotDefinition, legendType.Value, "Default",
                    fieldDefinition as INumberDataFieldDefinition,
                    colorEncodingOption.aggregate._toNonNullEnum(Aggregate.List), sortDefinition,
                    new _NumbericLegendBuilder(adopter));
            }
        }

        return null;
    }
}

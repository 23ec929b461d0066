/*
 * Turns a shape, background-color or color encoding option into an itemized legend definition tied
 * to one data field. _buildLegendDefinition resolves the legend type, rejects options without a
 * type or field, reads sort and aggregate from the matching option interface, and hands them to
 * buildLegendDefinitionCore. That helper builds the sort and field definitions against the plot's
 * data schema. It then wraps them, with an _ItemizedValueLegendBuilder for the adopter, into an
 * _ItemizedSingleDataFieldLegendEncodingDefinition. Callers reach it through a shared static
 * instance.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart;

public class _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
{
    public static readonly _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder =
        new _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder();

    private ILegendDefinition buildLegendDefinitionCore(IPlotDefinition plotDefinition, LegendType legendType,
        string field, string label, ISortEncodingOption sortEncodingOption, Aggregate? aggregate,
        ILegendAdopter adopter)
    {
        var sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(sortEncodingOption,
            plotDefinition._dataSchema, field);

        var fieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(field,
            plotDefinition._dataSchema, label);
        // A field the schema cannot resolve, either a null definition or one holding an
        // INullDataField, produces no legend.
        if (fieldDefinition == null || fieldDefinition._dataField is INullDataField)
            return null;

        // A missing aggregate goes through _toNonNullEnum with Aggregate.List as the fallback
        // argument.
        return new _ItemizedSingleDataFieldLegendEncodingDefinition(plotDefinition, legendType, fieldDefinition,
            aggregate._toNonNullEnum(Aggregate.List),sortDefinition, 
            new _ItemizedValueLegendBuilder(adopter));
    }

    public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option,
        ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
    {
        var legendType = _legendType(option);
        if (legendType == null || option.@field == null)
            return null;

        switch (legendType.Value)
        {
            case LegendType.Shape:
            {
                var shapeEncoding = option as IShapeEncodingOption;
                return buildLegendDefinitionCore(plotDefinition, legendType.Value, option.@field, option.label,
                    shapeEncoding.sort, shapeEncoding.aggregate, adopter);
            }
            case LegendType.BackgroundColor:
            {
                var backgroundColorEncoding = option as IBackgroundColorEncodingOption;
                return buildLegendDefinitionCore(plotDefinition, legendType.Value, option.@field, option.label, 
                    backgroundColorEncoding.sort, backgroundColorEncoding.aggregate, adopter);
            }
            case LegendType.Color:
            {
                var colorEncoding = option as IColorEncodingOption;
                return buildLegendDefinitionCore(plotDefinition, legendType.Value, option.@field, option.label,
                    colorEncoding.sort, colorEncoding.aggregate, adopter);
            }
        }

        // Legend types other than the three handled cases yield no legend.
        return null;
    }
}

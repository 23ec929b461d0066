/*
 * Builds a numeric color legend definition. Only a Color legend with a field qualifies. The field
 * is resolved through the number data field builder, and the legend is produced only when that
 * yields an INumberDataFieldDefinition. The result uses the "Default" visual type, and its legend
 * data comes from a numeric legend builder wrapped around the adopter.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart;

public class _NumbericLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
{
    public static readonly _NumbericLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _NumbericLegendEncodingDefinitionBuilder();

    public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
    {
        LegendType? type = _legendType(option);
        if (!type.HasValue)
        {
            return null;
        }

        LegendType legendType = type.Value;
        // Shape and background-color encodings never get a numeric legend here; they return null.
        if (legendType != LegendType.Color || option.field == null)
        {
            return null;
        }

        IColorEncodingOption colorEncodingOption = option as IColorEncodingOption;
        ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(colorEncodingOption.sort, plotDefinition._dataSchema, colorEncodingOption.field, null);
        IDataFieldDefinition dataFieldDefinition = _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(colorEncodingOption.field, plotDefinition._dataSchema, colorEncodingOption.label);
        // A field that cannot be resolved as numeric gives no legend rather than an error.
        if (dataFieldDefinition == null || !(dataFieldDefinition is INumberDataFieldDefinition))
        {
            return null;
        }

        // As in the itemized builder, a missing aggregate falls back to Aggregate.List.
        return new _NumbericLegendEncodingDefinition(plotDefinition, legendType, "Default", dataFieldDefinition as INumberDataFieldDefinition, _NativeExtension._toNonNullEnum(colorEncodingOption.aggregate, global::GrapeCity.DataVisualization.Options.Aggregate.List), sortDefinition, new _NumbericLegendBuilder(adopter));
    }
}

/*
 * Builds itemized legend definitions for color, shape or background-color encodings bound to a
 * single field. The public override first resolves the legend type and requires a field. It then
 * reads sort and aggregate through the option interface matching that type and passes everything
 * to the private helper. The helper builds sort and field definitions from the plot's data schema
 * and wraps the adopter in an itemized value legend builder. Any unresolved step yields null,
 * meaning no legend, rather than an exception.
 */
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart;

public class _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder : _LegendEncodingDefinitionBuilder
{
    public static readonly _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder _legendEncodingDefinitionBuilder = new _ItemizedSingleDataFieldLegendEncodingDefinitionBuilder();

    private ILegendDefinition buildLegendDefinition(IPlotDefinition plotDefinition, LegendType legendType, string field, string label, ISortEncodingOption sort, global::GrapeCity.DataVisualization.Options.Aggregate? aggregate, ILegendAdopter adopter)
    {
        // The sort definition is built before the field is validated, with null passed as the
        // final argument.
        ISortDefinition sortDefinition = _SortDefinitionBuilder._sortDefinitionBuilder._buildSortDefinition(sort, plotDefinition._dataSchema, field, null);
        IDataFieldDefinition dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(field, plotDefinition._dataSchema, label);
        if (dataFieldDefinition == null)
        {
            return null;
        }

        // A field that resolves to a null data field is treated like an unresolved field, and no
        // legend is produced.
        if (dataFieldDefinition._dataField is INullDataField)
        {
            return null;
        }

        // A missing aggregate is made non-nullable with Aggregate.List as the fallback.
        return new _ItemizedSingleDataFieldLegendEncodingDefinition(plotDefinition, legendType, dataFieldDefinition, _NativeExtension._toNonNullEnum(aggregate, global::GrapeCity.DataVisualization.Options.Aggregate.List), sortDefinition, new _ItemizedValueLegendBuilder(adopter));
    }

    public override ILegendDefinition _buildLegendDefinition(IPlotDefinition plotDefinition, IEncodingOption option, ILegendAdopter adopter, IEncodingsDefinitionContext context, IConfigPluginOption pluginOption)
    {
        LegendType? type = _legendType(option);
        if (!type.HasValue)
        {
            return null;
        }

        LegendType legendType = type.Value;
        // This branch relies on an option reporting a Color legend type also implementing
        // IColorEncodingOption, because the cast result is dereferenced without a check.
        if (legendType == LegendType.Color && option.field != null)
        {
            IColorEncodingOption colorEncodingOption = option as IColorEncodingOption;
            return this.buildLegendDefinition(plotDefinition, legendType, option.field, option.label, colorEncodingOption.sort, colorEncodingOption.aggregate, adopter);
        }

        if (legendType == LegendType.Shape && option.field != null)
        {
            IShapeEncodingOption shapeEncodingOption = option as IShapeEncodingOption;
            return this.buildLegendDefinition(plotDefinition, legendType, option.field, option.label, shapeEncodingOption.sort, shapeEncodingOption.aggregate, adopter);
        }

        if (legendType == LegendType.BackgroundColor && option.field != null)
        {
            IBackgroundColorEncodingOption backgroundColorEncodingOption = option as IBackgroundColorEncodingOption;
            return this.buildLegendDefinition(plotDefinition, legendType, option.field, option.label, backgroundColorEncodingOption.sort, backgroundColorEncodingOption.aggregate, adopter);
        }

        // Reached for any other legend type or when the option has no field.
        return null;
    }
}

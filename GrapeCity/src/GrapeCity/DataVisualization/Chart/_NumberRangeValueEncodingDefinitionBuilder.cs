/*
 * Turns a range value-encoding option into a number range encoding definition. The lower and upper
 * field names are each resolved against the plot's data schema by the number field builder, and
 * each may be given an optional label. The definition is created only when both sides resolve to
 * number field definitions; every other case returns null.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _NumberRangeValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        /// <summary>
        /// Shared instance; the builder holds no state, so callers can reuse it.
        /// </summary>
        public static readonly _NumberRangeValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _NumberRangeValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            GrapeCity.DataVisualization.Options.IValueEncodingOption option
        )
        {
            if (option != default)
            {
                // Dispatch is by the option's type string, so a null option or an option of any
                // other type yields null.
                if (option.type == "IRangeFieldValueEncodingOption")
                {
                    var rangeOption = (option as GrapeCity.DataVisualization.Options.IRangeFieldValueEncodingOption);
                    // Labels are optional. Without a label object the list is empty and neither
                    // field gets a label; otherwise index 0 is the lower label and index 1 the
                    // upper.
                    var rangeLabel = rangeOption.label != null ? new System.Collections.Generic.List<string>() { rangeOption.label.lower, rangeOption.label.upper } : (new System.Collections.Generic.List<string>() { });
                    var _nullableField = rangeOption.field.lower == null ? null : _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(
                        rangeOption.field.lower, plotDefinition._dataSchema, rangeLabel.Count > 0 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(rangeLabel, 0) : null);
                    var _nonNullableField = rangeOption.field.upper == null ? null : _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder._buildDataFieldDefinition(
                        rangeOption.field.upper, plotDefinition._dataSchema, rangeLabel.Count > 1 ? GrapeCity.DataVisualization.TypeScript.ArrayExtension.get(rangeLabel, 1) : null);

                    // A missing field name, or a name that does not resolve to a number field,
                    // leaves that side null. So a range with only a lower field returns null
                    // rather than a half-open range.
                    if (_nullableField != default && _nullableField is INumberDataFieldDefinition && _nonNullableField != default && _nonNullableField is INumberDataFieldDefinition)
                    {
                        var range = new _NumberRangeValueEncodingDefinition(
                            plotDefinition,
                            _nullableField as INumberDataFieldDefinition,
                            _nonNullableField as INumberDataFieldDefinition,
                            rangeOption.excludeNulls);

                        return range;
                    }
                }
            }

            return default;
        }
    }
}

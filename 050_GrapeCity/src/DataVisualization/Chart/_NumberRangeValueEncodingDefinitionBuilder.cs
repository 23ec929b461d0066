/*
 * Builds a numeric range value encoding from an option whose type tag marks it as a range-field
 * option. The option's lower and upper field names are resolved into number field definitions
 * against the plot's data schema. Any other option yields null. A range also yields null when
 * either bound is missing or does not resolve to a number field.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    [Implements(typeof(IValueEncodingDefinitionBuilder))]
    public class _NumberRangeValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _NumberRangeValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder =
                           new _NumberRangeValueEncodingDefinitionBuilder();

        public IValueEncodingDefinition _buildValueEncodingDefinition(
            IPlotDefinition plotDefinition, IValueEncodingOption option)
        {
            if (option != null && option.type == "IRangeFieldValueEncodingOption")
            {
                IRangeFieldValueEncodingOption field = option as IRangeFieldValueEncodingOption;
                List<string> labels;
                // Labels are paired by position: index 0 labels the lower bound and index 1 the
                // upper. With no label object, both bounds get a null label.
                if (field.label != null)
                    labels = new List<string>(new string[] { field.label.lower, field.label.upper });
                else
                    labels = new List<string>();

                // A missing lower field name skips the builder and leaves lower null, which makes
                // the method fall through to return null.
                IDataFieldDefinition lower = field.field.lower != null
                    ? _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder
                        ._buildDataFieldDefinition(field.field.lower, plotDefinition._dataSchema,
                        labels.Count > 0 ? labels[0] : null)
                    : null;
                IDataFieldDefinition upper = field.field.upper != null
                    ? _NumberDataFieldDefinitionBuilder._numberDataFieldDefinitionBuilder
                        ._buildDataFieldDefinition(field.field.upper, plotDefinition._dataSchema,
                        labels.Count > 1 ? labels[1] : null)
                    : null;
                // Both bounds must be number field definitions. If the builder returns a
                // definition of any other kind for either bound, no range is built.
                if (lower != null && lower is INumberDataFieldDefinition && upper != null && upper is INumberDataFieldDefinition)
                {
                    return new _NumberRangeValueEncodingDefinition(plotDefinition, lower as INumberDataFieldDefinition, upper as INumberDataFieldDefinition, field.excludeNulls);
                }
            }
            return null;
        }
    }
}

/*
 * Builds a date range value encoding from a range-field option by resolving its lower and upper
 * field names to date field definitions in the plot's data schema. It returns null unless the
 * option is a range-field option, a lower field is named, and both resolved definitions are date
 * field definitions. Labels, when given, are matched by position, lower first and upper second. A
 * single shared instance is exposed for reuse.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _DateRangeValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        public static readonly _DateRangeValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _DateRangeValueEncodingDefinitionBuilder();
        public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
        {
            if (option == null)
            {
                return null;
            }

            if (option.type != nameof(IRangeFieldValueEncodingOption))
            {
                return null;
            }

            var rangeFieldOption = (IRangeFieldValueEncodingOption)option;


            System.Collections.Generic.List<string> labels;

            if (rangeFieldOption.label != null)
            {
                // Both entries are added even when one is null, so the count checks below pass and
                // a null label is handed on.
                labels = new System.Collections.Generic.List<string>() { rangeFieldOption.label.lower, rangeFieldOption.label.upper };
            }
            else
            {
                labels = new System.Collections.Generic.List<string>();
            }

            if (rangeFieldOption.@field.lower != null)
            {
                var lowerDataFieldDefinition = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder._buildDataFieldDefinition(rangeFieldOption.@field.lower, plotDefinition._dataSchema, labels.Count > 0 ? labels[0] : null);
                IDataFieldDefinition upperDataFieldDefinition;

                if (rangeFieldOption.@field.upper != null)
                {
                    upperDataFieldDefinition = _DateDataFieldDefinitionBuilder._dateDataFieldDefinitionBuilder._buildDataFieldDefinition(rangeFieldOption.@field.upper, plotDefinition._dataSchema, labels.Count > 1 ? labels[1] : null);
                }
                else
                {
                    // A missing upper field leaves this null, which fails the date type test
                    // below, so the whole method returns null.
                    upperDataFieldDefinition = null;
                }

                if (!(lowerDataFieldDefinition is IDateDataFieldDefinition))
                {
                    return null;
                }

                if (!(upperDataFieldDefinition is IDateDataFieldDefinition))
                {
                    return null;
                }
                var lowerOption = (IDateDataFieldDefinition)lowerDataFieldDefinition;
                var upperOption = (IDateDataFieldDefinition)upperDataFieldDefinition;

                return new _DateRangeValueEncodingDefinition(plotDefinition, lowerOption, upperOption, rangeFieldOption.excludeNulls);
            }

            // Reached only when no lower field is named.
            return null;
        }
    }
}

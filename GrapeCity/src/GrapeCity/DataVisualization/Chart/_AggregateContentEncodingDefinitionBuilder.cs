/*
 * Turns a content encoding option into an aggregate encoding for a plot. The option's field text
 * is split on commas, but only the first field name and first label are used. The name is resolved
 * against the plot's data schema, and the result is wrapped with the option's aggregate.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AggregateContentEncodingDefinitionBuilder : IContentEncodingDefinitionBuilder
    {
        public IContentEncodingDefinition _buildContentEncodingDefinition(IPlotDefinition plotDefinition, IContentEncodingOption option)
        {
            // A field value whose runtime type is not string yields no encoding rather than an
            // error.
            if (Functions.TypeOf((DataValueType)option.field) != "string")
            {
                return null;
            }
            List<string> names = _EscapedCharacterStringUtility._split(option.field, ",");
            List<string> labels;
            if (option.label != null)
            {
                labels = StringExtension.split(option.label, ",");
            }
            else
            {
                labels = new List<string>();
            }
            if (names.Count <= 0)
            {
                return null;
            }
            _DataFieldDefinitionBuilder builder = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder;
            string name = ArrayExtension.get(names, 0);
            IDataSchema dataSchema = plotDefinition._dataSchema;
            // For field "a,b" and label "X", only "a" and "X" reach the builder; an empty label
            // list passes null instead.
            string label = labels.Count > 0 ? ArrayExtension.get(labels, 0) : null;
            IDataFieldDefinition dataFieldDefinition = builder._buildDataFieldDefinition(name, dataSchema, label);
            if (dataFieldDefinition == null)
            {
                return null;
            }
            // Aggregate.List is supplied as the fallback when the option's aggregate is converted.
            return new _AggregateContentEncodingDefinition(plotDefinition, dataFieldDefinition, _NativeExtension._toNonNullEnum<GrapeCity.DataVisualization.Options.Aggregate>(option.aggregate, GrapeCity.DataVisualization.Options.Aggregate.List));
        }

        public static readonly _AggregateContentEncodingDefinitionBuilder _contentEncodingDefinitionBuilder = new _AggregateContentEncodingDefinitionBuilder();
    }
}

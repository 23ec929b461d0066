/*
 * Builds the ordered levels of a hierarchical encoding from a field string such as "Region>City"
 * and an optional comma-separated label string. Each level goes through the shared base builder,
 * so any supported field type is accepted. The result is reversed, so the last listed level comes
 * first.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDataFieldDefinitionListBuilder
    {
        public static readonly _HierarchicalDataFieldDefinitionListBuilder _dataFieldDefinitionListBuilder = new _HierarchicalDataFieldDefinitionListBuilder();

        public List<IDataFieldDefinition> _buildHierarchicalDataFieldDefinitionList(IEncodingOption encodingOption, IDataSchema dataSchema)
        {
            List<IDataFieldDefinition> dataFieldDefinitions;
            List<string> fields;
            List<string> labels;
            int index, count;
            string field;
            string label;
            IDataFieldDefinition dataFieldDefinition;
            dataFieldDefinitions = new List<IDataFieldDefinition>();
            // Splitting on '>' gives one entry per hierarchy level, and each entry may still carry
            // a ":format" suffix.
            fields = _EscapedCharacterStringUtility._split(encodingOption.field, ">");
            // Without labels the list is empty, and every level then gets a null label.
            labels = encodingOption.label != null ? StringExtension.split(encodingOption.label, ",") : new List<string>();
            index = 0;
            count = fields.Count;
            while (index < count)
            {
                field = ArrayExtension.get<string>(fields, index);
                // Labels pair by position in the field list, not in the result. A level that fails
                // to build still uses up its label, so the later labels stay aligned.
                label = index < labels.Count ? ArrayExtension.get<string>(labels, index) : null;
                dataFieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(field, dataSchema, label);
                // Levels that fail to build are dropped, so the result can be shorter than the
                // field list.
                if (dataFieldDefinition != null) ArrayExtension.push<IDataFieldDefinition>(dataFieldDefinitions, dataFieldDefinition);
                ++index;
            }
            // With "Region>City" and label "R,C", the result is [City(C), Region(R)].
            ArrayExtension.reverse<IDataFieldDefinition>(dataFieldDefinitions);
            return dataFieldDefinitions;
        }
    }
}

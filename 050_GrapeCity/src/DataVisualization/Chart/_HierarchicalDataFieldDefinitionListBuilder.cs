/*
 * Builds the list of field definitions for a hierarchical encoding, where the field option holds
 * levels separated by ">" and the label option holds matching labels separated by ",". Each level
 * is parsed by the shared base builder.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _HierarchicalDataFieldDefinitionListBuilder
    {
        public static readonly _HierarchicalDataFieldDefinitionListBuilder _dataFieldDefinitionListBuilder = new _HierarchicalDataFieldDefinitionListBuilder();

        public List<IDataFieldDefinition> _buildHierarchicalDataFieldDefinitionList(IEncodingOption encodingOption, IDataSchema dataSchema)
        {
            var list = new List<IDataFieldDefinition>();
            var fields = _EscapedCharacterStringUtility._split(encodingOption.field, ">");

            List<string> labels;
            if (encodingOption.label == null)
            {
                labels = new List<string>();
            }
            else
            {
                labels = encodingOption.label.split(",");
            }
            
            // Labels pair with levels by position in the original text. A level that fails to
            // resolve is skipped, but its label is still consumed. Levels without a label get
            // null.
            for (double i = 0, l = fields.Count; i < l; i++)
            {
                var fieldMeasure = fields.get((int)i);
                var label = i < labels.Count ? labels.get((int)i) : null;
                var fieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(fieldMeasure, dataSchema, label);
                if(fieldDefinition != null)
                {
                    list.push(fieldDefinition);
                }
            }

            // The result is in reverse order, last level first; for example, "Country>City" yields
            // [City, Country].
            list.reverse();
            return list;
        }
    }
}

/*
 * Turns an IFieldsValueEncodingOption into a parallel value encoding definition. It splits the
 * option's field text into names and its label text into per-field labels. Each name is resolved
 * against the plot's data schema, and the definition is created only when at least two fields
 * resolve. In every other case it returns null.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// _ParallelValueEncodingDefinitionBuilder
    /// </summary>
    public class _ParallelValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
    {
        /// <summary>
        /// _valueEncodingDefinitionBuilder
        /// </summary>
        public static readonly _ParallelValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder =
            new _ParallelValueEncodingDefinitionBuilder();
        /// <inheritdoc />
        public IValueEncodingDefinition _buildValueEncodingDefinition(
            IPlotDefinition plotDefinition,
            IValueEncodingOption option)
        {
            if (option == null)
            {
                return null;
            }

            // Options of any other type are rejected by returning null rather than by throwing.
            if (option.type != "IFieldsValueEncodingOption")
            {
                return null;
            }

            var obj = option as IFieldsValueEncodingOption;
            // Field names are separated by "|", while labels use ","; for example, "a|b|c" gives
            // three field names.
            var fields = _EscapedCharacterStringUtility._split(obj.field, "|");
            var label = obj.label;

            var labels = label != null
                ? _EscapedCharacterStringUtility._split(label, ",")
                : new List<string>();

            var fieldDefinitions = new List<IDataFieldDefinition>();

            for (var j = 0; j < fields.Count; j++)
            {
                // Labels pair with fields by position: with fields "a|b|c" and label "X,Y", field
                // c gets a null label.
                var fieldLabel = j < labels.Count ? labels[j] : null;
                var df = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(
                    fields[j],
                    plotDefinition._dataSchema,
                    fieldLabel);
                // Fields that fail to resolve are dropped, so later fields shift down but keep the
                // label of their original position.
                if (df != null)
                {
                    fieldDefinitions.push(df);
                }
            }

            // Zero or one resolved field does not form a parallel dimension, so null is returned.
            if (fieldDefinitions.Count <= 1)
            {
                return null;
            }

            // The whole raw label text, not the split parts, becomes the definition's label.
            return new _ParallelValueEncodingDefinition(
                plotDefinition,
                fieldDefinitions,
                obj.excludeNulls,
                label);
        }
    }
}

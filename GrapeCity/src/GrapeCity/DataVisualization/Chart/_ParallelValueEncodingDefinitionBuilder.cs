/*
 * Turns a fields value-encoding option into a parallel value encoding definition, or returns null
 * when the option does not apply. Fields are split on "|" and labels on ",", paired by position,
 * and resolved against the plot's data schema.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelValueEncodingDefinitionBuilder : IValueEncodingDefinitionBuilder
	{
		public static readonly _ParallelValueEncodingDefinitionBuilder _valueEncodingDefinitionBuilder = new _ParallelValueEncodingDefinitionBuilder();

		public IValueEncodingDefinition _buildValueEncodingDefinition(IPlotDefinition plotDefinition, IValueEncodingOption option)
		{
			if (option == null)
			{
				return null;
			}
			// Only options whose type tag is IFieldsValueEncodingOption are handled, and anything
			// else yields null.
			if (!(option.type == "IFieldsValueEncodingOption"))
			{
				return null;
			}
			IFieldsValueEncodingOption fieldsOption = option as IFieldsValueEncodingOption;
			List<string> fields = _EscapedCharacterStringUtility._split(fieldsOption.field, "|");
			string label = fieldsOption.label;
			List<string> labels = label == null ? new List<string>() : _EscapedCharacterStringUtility._split(label, ",");
			List<IDataFieldDefinition> fieldDefinitions = new List<IDataFieldDefinition>();
			for (int i = 0; i < fields.Count; i++)
			{
				// Labels are matched to fields by index, and extra fields get a null label. For
				// example, fields "a|b|c" with label "A,B" leave c unlabeled.
				string fieldLabel = i < labels.Count ? ArrayExtension.get<string>(labels, i) : null;
				IDataFieldDefinition fieldDefinition = _DataFieldDefinitionBuilder._dataFieldDefinitionBuilder._buildDataFieldDefinition(ArrayExtension.get<string>(fields, i), plotDefinition._dataSchema, fieldLabel);
				if (fieldDefinition != null)
				{
					ArrayExtension.push<IDataFieldDefinition>(fieldDefinitions, new IDataFieldDefinition[] { fieldDefinition });
				}
			}
			// Unresolved fields are dropped, and fewer than two remaining fields yield null, so a
			// single field never forms a parallel encoding.
			if (fieldDefinitions.Count <= 1)
			{
				return null;
			}
			return new _ParallelValueEncodingDefinition(plotDefinition, fieldDefinitions, fieldsOption.excludeNulls, label);
		}
	}
}

/*
 * Flattens JSON schema trees into an ordered field list for a data reader. The constructor walks
 * each root's object properties depth-first and records every non-object node under its path. It
 * keeps FieldsInfo (ordinal to field) and FieldsIndexes (path to ordinal) in step. If nothing is
 * found, one field describing the first root is made. DetermineFieldType resolves expressions
 * against the first root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	/// <summary>
	/// Builds the list of field definitions from JSON schema elements.
	/// </summary>
	internal sealed class JsonDataReaderSchema : IFieldInfoProvider
	{
		private readonly IList<JsonSchemaElement> _schema;

		public IDictionary<int, JsonFieldInfo> FieldsInfo
		{
			get; private set;
		}

		public IDictionary<string, int> FieldsIndexes
		{
			get; private set;
		}

		public JsonDataReaderSchema(IList<JsonSchemaElement> elements)
		{
			_schema = elements;
			FieldsInfo = new Dictionary<int, JsonFieldInfo>();
			FieldsIndexes = new Dictionary<string, int>();

			if (_schema != null && _schema.Count > 0)
			{
				foreach (var element in _schema)
				{
					AddElement(element, true);
				}

				// Reached when every root is a leaf or an array, because roots themselves are
				// never registered and arrays are not descended into; the first root then becomes
				// the only field, at ordinal 0.
				if (FieldsInfo.Count == 0)
				{
					var type = JsonValueConverter.ToJTokenType(_schema[0].Type);
					if (type == JTokenType.Array)
					{
						var field = new JsonFieldInfo("[*]", type, "$");
						field.ItemType = JsonValueConverter.ToJTokenType(_schema[0].Items.Type);
						FieldsInfo[0] = field;
						FieldsIndexes[field.Name] = 0;
					}
					else
					{
						var field = new JsonFieldInfo("Field1", type, "$");
						FieldsInfo[0] = field;
						FieldsIndexes[field.Name] = 0;
					}
				}
			}
		}

		/// <summary>
		/// Determines the type of the field.
		/// </summary>
		/// <returns>The field type.</returns>
		/// <param name="expression">Expression.</param>
		public JTokenType DetermineFieldType(string expression)
		{
			// This method reads _schema[0], so the list must be non-null and non-empty; with
			// several roots, String is returned without resolving.
			if (_schema.Count > 1)
			{
				return JTokenType.String;
			}

			var tmp = _schema[0].Select(expression);
			var fieldElement = tmp?.FirstOrDefault();
			if (fieldElement == null)
			{
				return JTokenType.String;
			}

			return JsonValueConverter.ToJTokenType(fieldElement.Type);
		}

		/// <summary>
		/// Traverses the Schema and puts all field's definitions to the FieldsInfo map.
		/// </summary>
		/// <param name="jsonSchema">Schema element.</param>
		/// <param name="isRoot">If set to <c>true</c>, root schema element.</param>
		private void AddElement(JsonSchemaElement jsonSchema, bool isRoot = false)
		{
			// Roots are skipped here. Nested objects contribute only their children, while an
			// array becomes one field whose ItemType comes from Items.
			if (jsonSchema.Type != JsonSchemaElementType.Object
				&& !isRoot
				)
			{
				var fieldinfo = new JsonFieldInfo(jsonSchema.Path, JsonValueConverter.ToJTokenType(jsonSchema.Type), jsonSchema.Path);
				
				if (fieldinfo.Type == JTokenType.Array)
				{
					fieldinfo.ItemType = JsonValueConverter.ToJTokenType(jsonSchema.Items.Type);
				}
				// The first node seen for a path wins. The right side reads Count before the
				// insert, so both maps get the same ordinal: fields at $.a then $.b get 0 and 1.
				if (!FieldsIndexes.ContainsKey(jsonSchema.Path))
				{
					FieldsInfo[FieldsIndexes.Count] = fieldinfo;
					FieldsIndexes[jsonSchema.Path] = FieldsIndexes.Count;
				}
			}

			if (jsonSchema.Type == JsonSchemaElementType.Object)
			{
				foreach (var field in jsonSchema.Properties)
				{
					AddElement(field.Value);
				}
			}
		}
	}
}

/*
 * Converts JsonSchemaElementType to and from JSON strings using two lookup tables built once from
 * the enum. Each member maps to its EnumMember value when it has one, otherwise to its lowercase
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal class JsonSchemaElementTypeConverter : JsonConverter<JsonSchemaElementType>
	{
		private readonly Dictionary<JsonSchemaElementType, string> _toPropNameDict = new Dictionary<JsonSchemaElementType, string>();
		private readonly Dictionary<string, JsonSchemaElementType> _fromPropNameDict = new Dictionary<string, JsonSchemaElementType>();

		public JsonSchemaElementTypeConverter()
		{
			var type = typeof(JsonSchemaElementType);
			foreach (JsonSchemaElementType field in Enum.GetValues(type))
			{
				// Looking the member up by the value's name finds the declared field that carries
				// the attribute.
				var member = type.GetMember(field.ToString())[0];
				var attribute = member.GetCustomAttributes(typeof(EnumMemberAttribute), false)
					.Cast<EnumMemberAttribute>().FirstOrDefault();

				if (attribute?.Value != null)
				{
					_toPropNameDict.Add(field, attribute.Value);
					_fromPropNameDict.Add(attribute.Value, field);
				}
				else
				{
					_fromPropNameDict.Add(field.ToString().ToLower(), field);
					_toPropNameDict.Add(field, field.ToString().ToLower());
				}
			}
		}

		public override JsonSchemaElementType Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
		{
			// A non-string token is skipped along with any nested content and read as Null, as is
			// any unknown string; the lookup is case-sensitive.
			if (reader.TokenType != JsonTokenType.String)
			{
				reader.Skip();
				return JsonSchemaElementType.Null;
			}
			string str = reader.GetString();
			if (str != null&& _fromPropNameDict.TryGetValue(str, out var value))
			{
				return value;
			}

			return JsonSchemaElementType.Null;
		}

		public override void Write(Utf8JsonWriter writer, JsonSchemaElementType value, JsonSerializerOptions options)
		{
			// A value not declared in the enum has no entry, so the indexer throws
			// KeyNotFoundException.
			writer.WriteStringValue(_toPropNameDict[value]);
		}
	}
}

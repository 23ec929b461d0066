/*
 * Reads and writes JsonSchemaElement trees as JSON and transforms them. The element converter
 * writes name, type, properties and items, skipping an empty name, an empty properties map and
 * null items. It reads them back by comparing property names with looked-up strings. The type
 * converter maps enum values to strings through EnumMember values or lower-cased names. The
 * extensions rebuild trees with rewritten names, collect leaf nodes stored under a label, and
 * resolve a path to the matching schema node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal class JsonSchemaElementConverter : JsonConverter<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>
	{
		/// <summary>
		/// Starts after the element's StartObject and stops at its EndObject. Nested properties and
		/// items values are consumed whole by the inner Deserialize calls, so the loop only sees
		/// names at this level. Fields absent from the input keep their defaults: an empty name,
		/// the Null type, and null properties and items.
		/// </summary>
		public override GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			string fieldName = string.Empty;
			GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType type = GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Null;
			IDictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> properties = null;
			GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement items = null;
			while (reader.Read())
			{
				if (reader.TokenType == JsonTokenType.EndObject)
				{
					break;
				}
				if (reader.TokenType == JsonTokenType.PropertyName)
				{
					var jsonSchemaElementPropertyName = reader.GetString();
					// Advances from the property name onto its value, which the branches below
					// read.
					reader.Read();
					if (jsonSchemaElementPropertyName == ResourceLookup.LookupString(22666))
					{
						fieldName = reader.GetString();
					}
					else if (jsonSchemaElementPropertyName == ResourceLookup.LookupString(22707))
					{
						// This goes through the options' converters, so the registered type
						// converter maps the string back to the enum.
						type = JsonSerializer.Deserialize<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType>(ref reader, options);
					}
					else if (jsonSchemaElementPropertyName == ResourceLookup.LookupString(22710))
					{
						properties = JsonSerializer.Deserialize<IDictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>>(ref reader, options);
					}
					else if (jsonSchemaElementPropertyName == ResourceLookup.LookupString(22691))
					{
						items = JsonSerializer.Deserialize<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>(ref reader, options);
					}
				}
			}

			return new GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement(fieldName, type, properties, items);
		}

		/// <summary>
		/// The name is written only when non-empty, so roots produced by the generator carry no
		/// name. Properties are written only when the map has entries, and items only when set;
		/// type is always written. Property names are the looked-up strings in lower case.
		/// </summary>
		public override void Write(Utf8JsonWriter writer, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement value, JsonSerializerOptions options)
		{
			writer.WriteStartObject();
			if (!string.IsNullOrEmpty(value.Name))
			{
				writer.WriteString(ResourceLookup.LookupString(22693).ToLower(), value.Name);
			}
			writer.WritePropertyName(ResourceLookup.LookupString(22696).ToLower());
			JsonSerializer.Serialize(writer, value.Type, value.Type.GetType(), options);
			if (value.Properties != null && value.Properties.Count > 0)
			{
				writer.WritePropertyName(ResourceLookup.LookupString(22611).ToLower());
				JsonSerializer.Serialize(writer, value.Properties, value.Properties.GetType(), options);
			}
			if (value.Items != null)
			{
				writer.WritePropertyName(ResourceLookup.LookupString(22620).ToLower());
				JsonSerializer.Serialize(writer, value.Items, value.Items.GetType(), options);
			}
			writer.WriteEndObject();
		}
	}

	internal static class JsonSchemaElementExtensions
	{
		/// <summary>
		/// Uses the element's own name as the prefix removed from it and from every descendant. It
		/// returns a new tree and leaves the input tree unchanged.
		/// </summary>
		public static GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement StripRootName(this GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement element)
		{
			if (element == null)
			{
				return null;
			}
			return RenamePaths(element, element.Name, "");
		}

		public static IList<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> StripRootNames(this IList<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> elements)
		{
			if (elements == null || elements.Count < 0)
			{
				return null;
			}

			return elements.Select((element) => element.StripRootName()).ToList();
		}

		/// <summary>
		/// Builds a renamed copy recursively through properties and items. Each name must be at
		/// least as long as prefixToStrip, since StripPrefix cuts that many characters without
		/// checking that they match. Dictionary keys are kept as they are; only each element's Name
		/// is rewritten.
		/// </summary>
		public static GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement RenamePaths(this GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement element, string prefixToStrip, string prefixToAdd)
		{
			string newFieldName = element.Name;
			if (!string.IsNullOrEmpty(prefixToStrip))
			{
				newFieldName = StripPrefix(newFieldName, prefixToStrip);
			}

			if (!string.IsNullOrEmpty(prefixToAdd))
			{
				newFieldName = AddPrefix(newFieldName, prefixToAdd);
			}

			return new GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement(newFieldName, element.Type, element.Properties != null ? NormalizeProperties(element.Properties, prefixToStrip, prefixToAdd) : null, element.Items != null ? RenamePaths(element.Items, prefixToStrip, prefixToAdd) : null);
		}

		private static IDictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> NormalizeProperties(this IEnumerable<KeyValuePair<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>> properties, string prefixToStrip, string prefixToAdd)
		{
			var normalizedProperties = new Dictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>();
			foreach (var entry in properties)
			{
				normalizedProperties[entry.Key] = entry.Value.RenamePaths(prefixToStrip, prefixToAdd);
			}

			return normalizedProperties;
		}

		/// <summary>
		/// Collects, depth first, every scalar property keyed exactly by exclusionLabel, searching
		/// through objects and the item schemas of arrays found under other keys. Take a root with
		/// properties a: {x: integer} and x: string, and label x. It returns the integer schema
		/// from a, then the string schema, in dictionary order. A label entry that is an object or
		/// array is neither added nor searched.
		/// </summary>
		private static IList<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> GetLeaves(GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement element, string exclusionLabel)
		{
			var items = new List<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>();

			if (element == null || element.Properties == null)
			{
				return items;
			}

			foreach (var entry in element.Properties)
			{
				if (entry.Key != exclusionLabel)
				{
					GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement schemaOfInterest = null;
					switch (entry.Value.Type)
					{
						case GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Object:
							schemaOfInterest = entry.Value;
							break;
						case GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Array:
							schemaOfInterest = entry.Value.Items;
							break;
					}

					var childItems = GetLeaves(schemaOfInterest, exclusionLabel);
					items.AddRange(childItems);
				}
				else if (entry.Value.Type != GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Object && entry.Value.Type != GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Array)
				{
					items.Add(entry.Value);
				}
			}

			return items;
		}

		/// <summary>
		/// Returns a one-item list holding the schema node at the given path, or null when the path
		/// does not match. A name starting with one looked-up marker is treated as a leaf search
		/// for its second segment. Otherwise the element's own path must be a prefix of the
		/// requested path. Segments that both start with another looked-up marker count as
		/// matching, and the remaining segments then walk down the tree.
		/// </summary>
		public static IList<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement> FindByPath(this GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement element, string name)
		{
			if (element == null)
			{
				return null;
			}

			string[] selectedPaths = JsonPathParser.SplitPath(name, true);
			if (name.StartsWith(ResourceLookup.LookupString(22605)))
			{
				return GetLeaves(element, selectedPaths[1]);
			}

			string[] schemaPaths = JsonPathParser.SplitPath(element.Name, true);
			if (schemaPaths.Length > selectedPaths.Length)
			{
				return null;
			}

			for (int i = 0; i < schemaPaths.Length; i++)
			{
				if (selectedPaths[i].StartsWith(ResourceLookup.LookupString(22641)) && schemaPaths[i].StartsWith(ResourceLookup.LookupString(22641)))
				{
					continue;
				}

				if (!string.Equals(selectedPaths[i], schemaPaths[i]))
				{
					return null;
				}
			}

			var res = element;
			// These are the segments past the element's own path. For example, an element path of
			// two segments and a request of four leaves the last two to walk.
			var pathsDiff = selectedPaths.Where((x, index) => index >= schemaPaths.Length).ToArray();
			foreach (var pathSegment in pathsDiff)
			{
				// A marker segment on an array steps into its item schema, and a name segment on
				// an object steps into that property.
				if (res.Type == GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Array && pathSegment.StartsWith(ResourceLookup.LookupString(22641)))
				{
					res = res.Items;
					continue;
				}

				if (res.Type == GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Object && res.Properties.ContainsKey(pathSegment))
				{
					res = res.Properties[pathSegment];
					continue;
				}

				return null;
			}

			return new List<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElement>() { res };
		}

		/// <summary>
		/// Removes prefix.Length characters without checking that they equal the prefix. It then
		/// drops three more when the rest starts with one looked-up marker and is not exactly it,
		/// and one more when it starts with another.
		/// </summary>
		private static string StripPrefix(string fieldName, string prefix)
		{
			var tail = fieldName.Substring(prefix.Length);
			if (tail.StartsWith(ResourceLookup.LookupString(22651)) && tail != ResourceLookup.LookupString(22651))
			{
				tail = tail.Substring(3);
			}
			if (tail.StartsWith(ResourceLookup.LookupString(22655)))
			{
				return tail.Substring(1);
			}

			return tail;
		}

		/// <summary>
		/// Inserts a looked-up separator between prefix and name, except when the name is empty or
		/// already starts with a different looked-up string.
		/// </summary>
		private static string AddPrefix(string fieldName, string prefix)
		{
			var lead = !string.IsNullOrEmpty(fieldName) && !fieldName.StartsWith(ResourceLookup.LookupString(22633)) ? ResourceLookup.LookupString(22544) : string.Empty;
			return prefix + lead + fieldName;
		}
	}

	internal class JsonSchemaElementTypeConverter : JsonConverter<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType>
	{
		/// <summary>
		/// Forward and reverse tables are built once per converter instance. Dictionary.Add throws
		/// if two enum members end up with the same string.
		/// </summary>
		private readonly Dictionary<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType, string> typesMap = new Dictionary<GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType, string>();
		private readonly Dictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType> reverseTypesMap = new Dictionary<string, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType>();

		public JsonSchemaElementTypeConverter()
		{
			var enumType = typeof(GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType);
			// Each member uses its EnumMember value when it has one, otherwise its lower-case
			// name, and the same string serves both directions.
			foreach (var enumValue in Enum.GetValues(enumType))
			{
				var memInfo = enumType.GetMember(enumValue.ToString());
				var attr = memInfo[0].GetCustomAttributes(typeof(System.Runtime.Serialization.EnumMemberAttribute), false).Cast<System.Runtime.Serialization.EnumMemberAttribute>().FirstOrDefault();
				if (attr?.Value != null)
				{
					typesMap.Add((GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType)enumValue, attr.Value);
					reverseTypesMap.Add(attr.Value, (GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType)enumValue);
				}
				else
				{
					reverseTypesMap.Add((enumValue.ToString()).ToLower(), (GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType)enumValue);
					typesMap.Add((GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType)enumValue, (enumValue.ToString()).ToLower());
				}
			}
		}
		/// <summary>
		/// Null or unknown strings map to Null instead of failing. GetString still throws if the
		/// current token is neither a string nor null.
		/// </summary>
		public override GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType Read(ref Utf8JsonReader reader, Type objectType, JsonSerializerOptions options)
		{
			var type = reader.GetString();
			if (type != null)
			{
				if (reverseTypesMap.TryGetValue(type, out GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType value))
				{
					return value;
				}
			}
			return GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType.Null;
		}

		public override void Write(Utf8JsonWriter writer, GrapeCity.BI.Data.DataProviders.Json.Schema.JsonSchemaElementType value, JsonSerializerOptions options)
		{
			// The indexer throws for a value that is not a defined member, such as an arbitrary
			// integer cast to the enum.
			writer.WriteStringValue(typesMap[value]);
		}
	}
}

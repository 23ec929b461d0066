/*
 * An immutable node of an inferred JSON schema. It holds a type plus named child properties for
 * objects or an item schema for arrays, and a path locating the node. The shorter constructors fix
 * the type to Object or Array.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	[DataContract]
	internal sealed class JsonSchemaElement
	{
		/// <summary>
		/// Carries no DataMember attribute, unlike the other properties.
		/// </summary>
		public string Path { get; private set; }

		[DataMember(Name = "type")]
		public JsonSchemaElementType Type { get; private set; }

		[DataMember(Name = "properties")]
		public IDictionary<string, JsonSchemaElement> Properties { get; private set; }

		[DataMember(Name = "items")]
		public JsonSchemaElement Items { get; private set; }

		public JsonSchemaElement(string path, JsonSchemaElementType type)
		{
			Path = path;
			Type = type;
		}

		public JsonSchemaElement(string path, IDictionary<string, JsonSchemaElement> properties)
			: this(path, JsonSchemaElementType.Object)
		{
			Properties = properties;
		}

		public JsonSchemaElement(string path, JsonSchemaElement items)
			: this(path, JsonSchemaElementType.Array)
		{
			Items = items;
		}

		public JsonSchemaElement(
				string path, JsonSchemaElementType type, IDictionary<string, JsonSchemaElement> properties,
				JsonSchemaElement items
			)
			: this(path, type)
		{
			Properties = properties;
			Items = items;
		}
	}
}

/*
 * Turns a JSON Schema document into a tree of JsonSchemaElement nodes, each named by a
 * JSONPath-like path, and adds two JSONPath index filters. The ReadJsonSchema overloads parse the
 * text, clone the root and recurse through ReadJsonSchemaCore. ReadJsonSchemaCore reads each
 * node's type, properties, items, definitions and $ref keywords into a SchemaNode. Object and
 * array nodes carry a dictionary of definitions, inherited from their ancestors plus their own,
 * which is used to resolve "$ref" lookups. The filters walk a sequence of current elements and
 * yield the array items they select.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Globalization;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal static class JsonSchemaParser
    {
        /// <summary>
        /// Only references starting with this prefix can be resolved; for example,
        /// "#/definitions/Address" looks up the key "Address".
        /// </summary>
        const string JsonRootReference = "#/definitions/";

        /// <summary>
        /// Holds the keywords read from one schema node. Keywords that are absent keep the default
        /// JsonElement, whose ValueKind is Undefined, so callers check ValueKind before
        /// enumerating.
        /// </summary>
        private struct SchemaNode
        {
            public JsonSchemaElementType Type;
            public JsonElement Properties;
            public JsonElement Items;
            public JsonElement Definitions;
            public string Reference;
        }

        public static JsonSchemaElement ReadJsonSchema(TextReader reader) => ReadJsonSchema(reader.ReadToEnd());

        public static JsonSchemaElement ReadJsonSchema(string jElement)
        {
            // The root is cloned because the document is disposed when the using block ends; the
            // clone stays valid after that.
            using (var json = JsonDocument.Parse(jElement, new JsonDocumentOptions { AllowTrailingCommas = true }))
            {
                var root = json.RootElement;
                return ReadJsonSchema(root.Clone());
            }
        }

        public static JsonSchemaElement ReadJsonSchema(JsonElement jObject) =>
            ReadJsonSchemaCore(jObject, "", null);

        /// <summary>
        /// A node with "$ref" is resolved at once and its other keywords are ignored. Definitions
        /// are parsed in document order with an empty prefix, so a definition can only refer to
        /// ones listed before it or inherited from ancestors. A reference to a later one throws.
        /// </summary>
        static JsonSchemaElement ReadJsonSchemaCore(
            JsonElement jObject, string prefix = "", Dictionary<string, JsonSchemaElement> definitions = null)
        {
            var schema = ReadJsonSchemaDefinition(jObject);
            if (!string.IsNullOrEmpty(schema.Reference))
                return GetReferencedSchema(schema.Reference, prefix, definitions);
            var fullDefinitions = default(Dictionary<string, JsonSchemaElement>);
            if (schema.Type == JsonSchemaElementType.Object || schema.Type == JsonSchemaElementType.Array)
            {
                fullDefinitions = new Dictionary<string, JsonSchemaElement>();
                // The ancestors' definitions are copied into a new dictionary, so this node's own
                // definitions can shadow them without changing the parent's dictionary.
                if (definitions != null)
                    fullDefinitions.AddRange(definitions);
                if (schema.Definitions.ValueKind == JsonValueKind.Object)
                {
                    foreach (var prop in schema.Definitions.EnumerateObject())
                        fullDefinitions[prop.Name] = ReadJsonSchemaCore(prop.Value, definitions: fullDefinitions);
                }
            }
            if (schema.Type == JsonSchemaElementType.Object)
            {
                var children = new Dictionary<string, JsonSchemaElement>();
                if (schema.Properties.ValueKind == JsonValueKind.Object)
                {
                    // Each child's path comes from CombinePrefix; for example, prefix "order" and
                    // property "id" give "order.id".
                    foreach (var prop in schema.Properties.EnumerateObject())
                        children[prop.Name] = ReadJsonSchemaCore(prop.Value, CombinePrefix(prefix, prop.Name), fullDefinitions);
                }
                return new JsonSchemaElement(prefix, children);
            }
            else if (schema.Type == JsonSchemaElementType.Array)
            {
                // If "items" is missing, Items is Undefined and the element is read as a default
                // node. Its path is the array path plus "[*]", for example "order.lines[*]".
                var element = ReadJsonSchemaCore(schema.Items, $"{prefix}[*]", fullDefinitions);
                return new JsonSchemaElement(prefix, element);
            }
            else
            {
                var element = new JsonSchemaElement(prefix, schema.Type);
                return element;
            }
        }

        static JsonSchemaElementType ConvertType(string type)
        {
            // Matching ignores case through invariant upper-casing, and "date-time" is accepted as
            // a type. A null or unlisted type throws a JsonException.
            switch (type?.ToUpperInvariant())
            {
                case "OBJECT":
                    return JsonSchemaElementType.Object;
                case "ARRAY":
                    return JsonSchemaElementType.Array;
                case "NUMBER":
                    return JsonSchemaElementType.Number;
                case "STRING":
                    return JsonSchemaElementType.String;
                case "BOOLEAN":
                    return JsonSchemaElementType.Boolean;
                case "NULL":
                    return JsonSchemaElementType.Null;
                case "INTEGER":
                    return JsonSchemaElementType.Integer;
                case "DATE-TIME":
                    return JsonSchemaElementType.Datetime;
            }
            throw new JsonException("Unknown element type: " + (type ?? "<null>"));
        }

        static SchemaNode ReadJsonSchemaDefinition(JsonElement json)
        {
            var result = new SchemaNode();
            // A null or missing node gives a default SchemaNode. Keywords not listed below are
            // ignored.
            if (json.ValueKind == JsonValueKind.Null || json.ValueKind == JsonValueKind.Undefined)
                return result;
            foreach (var property in json.EnumerateObject())
            {
                switch (property.Name)
                {
                    case "type":
                        result.Type = ConvertType(property.Value.GetString());
                        break;
                    case "properties":
                        // Cloned so each stored element stays valid on its own, apart from the
                        // document it was read from.
                        result.Properties = property.Value.Clone();
                        break;
                    case "items":
                        result.Items = property.Value.Clone();
                        break;
                    case "definitions":
                        result.Definitions = property.Value.Clone();
                        break;
                    case "$ref":
                        result.Reference = property.Value.GetString();
                        break;
                }
            }
            return result;
        }

        static JsonSchemaElement GetReferencedSchema(
            string reference, string prefix, Dictionary<string, JsonSchemaElement> definitions)
        {
            // The reference is trimmed before the prefix check. Any other form, such as
            // "other.json#/x", throws.
            reference = reference.Trim();
            if (reference.StartsWith(JsonRootReference))
            {
                var name = reference.Substring(JsonRootReference.Length);
                if (definitions != null && definitions.ContainsKey(name))
                    return definitions[name].DeepClone("", prefix);
                throw new Exception("Can not get schema by reference " + reference);
            }
            throw new Exception("Can not get schema by reference " + reference + "! Only '#/definitions/' references are supported");
        }

        static string CombinePrefix(string prefix, string name)
        {
            // Names made only of letters and digits use dot notation: "name" under "order" gives
            // "order.name", and under an empty prefix just "name". Any other name, including
            // "first_name", uses brackets with single quotes escaped, so "it's" gives
            // "order['it\'s']".
            if (name.All(x => char.IsLetterOrDigit(x)))
                return $"{prefix}{(prefix.Length > 0 ? "." : "")}{name}";
            return prefix + $"['{name.Replace("'", "\\'")}']";
        }
    }

    /// <summary>
    /// When Index is set, each current element is passed to MapEnumerable with that index, and the
    /// non-null results are yielded. When Index is null, the filter acts as the wildcard "[*]": it
    /// yields every item of array elements and skips other elements, or throws for them if
    /// errorWhenNoMatch is set.
    /// </summary>
    internal class IndexFilter : JsonFilter
    {
        public int? Index { get; set; }

        /// <inheritdoc />
        public override IEnumerable<JsonElement> ExecuteFilter(JsonElement root, IEnumerable<JsonElement> current, bool errorWhenNoMatch)
        {
            foreach (var element in current)
            {
                if (Index.HasValue)
                {
                    var result = JsonFilter.MapEnumerable(element, errorWhenNoMatch, Index.GetValueOrDefault());
                    if (result != null)
                        yield return result.Value;
                }
                else if (element.ValueKind == JsonValueKind.Array)
                {
                    foreach (var item in element.EnumerateArray())
                        yield return item;
                }
                else if (errorWhenNoMatch)
                {
                    throw new JsonException("Index * not valid on {0}.".FormatWith(CultureInfo.InvariantCulture, element.GetType().Name));
                }
            }
        }
    }

    /// <summary>
    /// Results come element by element, and within each element in the order of the indexes list. A
    /// repeated index calls MapEnumerable again and can yield the same item twice.
    /// </summary>
    internal class IndexListFilter : JsonFilter
    {
        internal List<int> indexes;

        public IndexListFilter(List<int> indexes)
        {
            this.indexes = indexes;
        }

        /// <inheritdoc />
        public override IEnumerable<JsonElement> ExecuteFilter(JsonElement root, IEnumerable<JsonElement> current, bool errorWhenNoMatch)
        {
            foreach (var element in current)
            {
                foreach (var index in indexes)
                {
                    var result = JsonFilter.MapEnumerable(element, errorWhenNoMatch, index);
                    if (result != null)
                        yield return result.Value;
                }
            }
        }
    }
}

/*
 * Copies and queries JSON schema trees. DeepClone rebuilds a tree while rewriting every node's
 * Path, first cutting a prefix and then prepending a new one. Select resolves a JSON path by
 * walking down from an element whose Path matches the path's prefix. For a $.. path it instead
 * runs a recursive name search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal static class JsonSchemaElementExtensions
	{
		public static JsonSchemaElement DeepClone(this JsonSchemaElement element)
		{
			if (element == null)
			{ 
				return null;
			}

			// Removing the element's own path makes the clone's root path empty and its
			// descendants relative: under root $.a, $.a.b becomes b.
			return element.DeepClone(element.Path, "");
		}

		public static IList<JsonSchemaElement> DeepClone(this IList<JsonSchemaElement> elements)
		{
			if (elements == null || elements.Count < 0)
			{
				return null;
			}

			return elements.Select(DeepClone).ToList();
		}

		public static JsonSchemaElement DeepClone(this JsonSchemaElement element, string removePath, string addPath)
		{
			var newPath = element.Path;
			// Removal runs before addition, so a subtree can be moved: with removePath $.a and
			// addPath $.b, $.a.c becomes $.b.c.
			if (!string.IsNullOrEmpty(removePath))
			{
				newPath = RemoveFromPath(newPath, removePath);
			}
			if (!string.IsNullOrEmpty(addPath))
			{
				newPath = AddFromPath(newPath, addPath);
			}

			return
				new JsonSchemaElement(
					newPath, element.Type, element.Properties?.CloneProperties(removePath, addPath), 
					element.Items != null ? element.Items.DeepClone(removePath, addPath) : null
				)
			;
		}

		private static IDictionary<string, JsonSchemaElement> CloneProperties(this IEnumerable<KeyValuePair<string, JsonSchemaElement>> elements, string removePath, string addPath)
		{
			var result = new Dictionary<string, JsonSchemaElement>();
			foreach (var element in elements)
			{
				result[element.Key] = element.Value.DeepClone(removePath, addPath);
			}
			return result;
		}

		private static IList<JsonSchemaElement> FindFieldsByName(JsonSchemaElement element, string fieldName)
		{
			var result = new List<JsonSchemaElement>();
			if (element == null || element.Properties == null)
			{
				return result;
			}
			foreach (var item in element.Properties)
			{
				// A non-matching name leads the search into objects and array item schemas. A
				// matching name is collected only when it is a leaf and is not searched further.
				if (item.Key != fieldName)
				{
					JsonSchemaElement jsonSchemaElement = null;
					switch (item.Value.Type)
					{
						case JsonSchemaElementType.Object:
							jsonSchemaElement = item.Value;
							break;
						case JsonSchemaElementType.Array:
							jsonSchemaElement = item.Value.Items;
							break;
					}

					var list = FindFieldsByName(jsonSchemaElement, fieldName);
					result.AddRange(list);
				}
				else
				{
					if (item.Value.Type != JsonSchemaElementType.Object && item.Value.Type != JsonSchemaElementType.Array)
					{
						result.Add(item.Value);
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Select elements from Json schema by path.
		/// </summary>
		public static IList<JsonSchemaElement> Select(
				this JsonSchemaElement element, string jsonPath
			)
		{
			if (element == null)
			{
				return null;
			}

			var jsonPathSegments = JsonPathParser.ParseJsonPath(jsonPath, true);

			// For $..name the parsed segments are an empty string and name, hence index 1.
			if (jsonPath.StartsWith("$.."))
			{
				return FindFieldsByName(element, jsonPathSegments[1]);
			}

			var elementPath = JsonPathParser.ParseJsonPath(element.Path, true);
			if (elementPath.Length > jsonPathSegments.Length)
			{
				return null;
			}

			for (int i = 0; i < elementPath.Length; i++)
			{
				// Each segment of the element's own path must equal the query's, except that two
				// indexers match whatever their index.
				if ((!jsonPathSegments[i].StartsWith("[") || !elementPath[i].StartsWith("[")) && !string.Equals(jsonPathSegments[i], elementPath[i]))
				{
					return null;
				}
			}

			var currentElement = element;
			// Remaining segments walk down: an indexer enters an array's Items and a name enters
			// an object's Properties. From a root with an empty path, $.orders[0].id goes to
			// orders, then Items, then id.
			foreach (var segment in jsonPathSegments.Where((s, i) => i>=elementPath.Length))
			{
				if (currentElement == null)
				{
					return null;
				}
				else if (currentElement.Type == JsonSchemaElementType.Array && segment.StartsWith("["))
				{
					currentElement = currentElement.Items;
				}
				else if (currentElement.Type == JsonSchemaElementType.Object && currentElement.Properties != null && currentElement.Properties.ContainsKey(segment))
				{
					currentElement = currentElement.Properties[segment];
				}
				else
				{
					return null;
				}
			}
			return new List<JsonSchemaElement>() { currentElement };
		}

		private static string RemoveFromPath(string dest, string source)
		{
			// Cuts source.Length leading characters without comparing them, so dest must be at
			// least that long. A leading [*] is then removed unless nothing else remains, and
			// after that a leading dot.
			var newPath = dest.Substring(source.Length);
			// Remove "[*]"
			if (newPath.StartsWith("[*]") && !newPath.Equals("[*]"))
			{
				newPath = newPath.Substring(3);
			}
			if (newPath.StartsWith("."))
			{
				return newPath.Substring(1);
			}
			return newPath;
		}

		private static string AddFromPath(string dest, string source)
		{
			// A dot is inserted unless dest is empty or starts with a bracket: $.x plus c gives
			// $.x.c, and $.x plus [*] gives $.x[*].
			var s = !string.IsNullOrEmpty(dest) && !dest.StartsWith("[") ? "." : string.Empty;
			return source + s + dest;
		}
	}
}

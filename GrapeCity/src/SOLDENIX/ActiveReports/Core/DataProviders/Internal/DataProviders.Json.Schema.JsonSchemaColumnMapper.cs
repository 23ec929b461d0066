/*
 * Flattens a list of schema roots into numbered columns used for token mapping. Every non-object
 * node reached through object properties becomes one column, numbered in discovery order and
 * indexed by name, while the roots themselves are skipped. When that finds nothing, one fallback
 * column built from looked-up strings is placed at index 0. GetFieldType resolves a path against
 * the first root only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.Json.Schema;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	internal sealed class JsonSchemaColumnMapper : IJsonTokenMap
	{
		private readonly IList<JsonSchemaElement> _elements;

		public JsonSchemaColumnMapper(IList<JsonSchemaElement> elements)
		{
			_elements = elements;

			ColumnsByIndex = new Dictionary<int, ColumnInfo>();
			IndexByName2 = new Dictionary<string, int>();

			if (_elements != null && _elements.Count > 0)
			{
				foreach (var element in _elements)
				{
					BuildSchemaIndex(element, true);
				}

				if (ColumnsByIndex.Count == 0)
				{
					// This branch is reached when no root has a non-object descendant. Examples
					// are a root that is an array or a scalar, or an object holding only empty
					// objects.
					JTokenType indexElementType = JsonTypeExtensions.ToTokenType(_elements[0].Type);
					ColumnInfo path;
					if (indexElementType == JTokenType.Array)
					{
						path = new ColumnInfo(ResourceLookup.LookupString(22616), indexElementType, ResourceLookup.LookupString(22598));
						path.ItemTokenType = JsonTypeExtensions.ToTokenType(_elements[0].Items.Type);
						ColumnsByIndex[0] = path;
						IndexByName2[path.Name] = 0;
						return;
					}

					var rootPath = new ColumnInfo(ResourceLookup.LookupString(22596), indexElementType, ResourceLookup.LookupString(22598));
					ColumnsByIndex[0] = rootPath;
					IndexByName2[rootPath.Name] = 0;
				}
			}
		}
		public IDictionary<int, ColumnInfo> ColumnsByIndex { get; private set; }
		public IDictionary<string, int> IndexByName2 { get; private set; }

		public JTokenType GetFieldType(string fieldName)
		{
			// With several roots no schema lookup is done and every field reports String. A path
			// that matches nothing also reports String.
			if (_elements.Count > 1)
			{
				return JTokenType.String;
			}

			var matches = _elements[0].FindByPath(fieldName);
			var correctFieldSchema = matches?.FirstOrDefault();
			if (correctFieldSchema == null)
			{
				return JTokenType.String;
			}

			return JsonTypeExtensions.ToTokenType(correctFieldSchema.Type);
		}

		/// <summary>
		/// Recursion descends only into object properties, so children of array item schemas never
		/// become columns. A duplicate name keeps the first column registered under it.
		/// </summary>
		private void BuildSchemaIndex(JsonSchemaElement element, bool isRootElem = false)
		{
			if (element.Type != JsonSchemaElementType.Object && !isRootElem)
			{
				var jsonPath = new ColumnInfo(element.Name, JsonTypeExtensions.ToTokenType(element.Type), element.Name);
				if (jsonPath.TokenType == JTokenType.Array)
				{
					jsonPath.ItemTokenType = JsonTypeExtensions.ToTokenType(element.Items.Type);
				}
				if (!IndexByName2.ContainsKey(element.Name))
				{
					// Both lines read Count before the new key is stored. With two columns already
					// indexed, the new column gets 2 in both dictionaries.
					ColumnsByIndex[IndexByName2.Count] = jsonPath;
					IndexByName2[element.Name] = IndexByName2.Count;
				}
			}

			if (element.Type == JsonSchemaElementType.Object && element.Properties != null)
			{
				foreach (var prop in element.Properties)
				{
					BuildSchemaIndex(prop.Value);
				}
			}
		}
	}
}

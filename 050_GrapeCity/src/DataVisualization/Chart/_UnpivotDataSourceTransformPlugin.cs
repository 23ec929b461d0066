/*
 * Reshapes a named data source from wide to long form: each selected category column of every row
 * becomes its own row holding that column's name and value, and the result is added back to the
 * dictionary under a new name. transform drives the flow. It resolves the single source name and
 * skips sources judged missing. It then checks that the new name and value field names do not
 * clash with existing schema fields, linearizes the rows and builds a schema for the output.
 * Because the constructor is private, callers use the one shared instance held in the static
 * field.
 */
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System;
namespace GrapeCity.DataVisualization.Chart
{

	public class _UnpivotDataSourceTransformPlugin : IDataSourceTransform, IQueryInterface, IPlugin
	{
		public static readonly _UnpivotDataSourceTransformPlugin _defaultPlugin = new _UnpivotDataSourceTransformPlugin();

		private _UnpivotDataSourceTransformPlugin()
		{
			this.name = "Unpivot";
			this.type = "DataSourceTransform";
			this.priority = 0;
		}
		public string name
		{
			get;
			private set;
		}
		public string type
		{
			get;
			private set;
		}
		public double priority
		{
			get;
			private set;
		}
		public IQueryInterface queryInterface(string name)
		{
			// Only these two interface names resolve to this instance; any other name yields null.
			if (name == "IDataSourceTransform" || name == "IPlugin")
			{
				return this;
			}
			return null;
		}
		private string toFirstField(List<string> fields)
		{
			if (fields == null)
			{
				return null;
			}
			// Exactly one source name is accepted, and any other count throws. A null list instead
			// returns a null name, which is passed straight on to the dictionary lookup.
			if (!GrapeCity.DataVisualization.TypeScript.Array.isArray(fields) || fields.Count != 1)
			{
				throw new RuntimeError(ErrorCode.UnexpectedValue, fields);
			}
			return ArrayExtension.@get<string>(fields, 0);
		}
		private bool isMissingDataSource(IDataSource dataSource, IDataSourceDictionary dataSourceDictionary)
		{
			// A source counts as missing only when it has no items, its schema has no name, and it
			// is not the dictionary's default source; transform then returns without adding any
			// output.
			return dataSource._items.Count == 0
				&& dataSource._schema._name == null
				&& dataSource != dataSourceDictionary._defaultDataSource;
		}
		private List<string> getFieldsFromUnpivotCategory(IUnpivotCategoryOption unpivotCategory, IDataSource dataSource)
		{
			List<string> properties = _NativeExtension.properties(dataSource._schema._fields, true);
			List<string> from = unpivotCategory.from;
			// An absent or empty from list means every schema field is unpivoted.
			if (from == null || from.Count == 0)
			{
				return properties;
			}
			// Names in from that are not schema fields are dropped without error, so the result
			// may be empty.
			return ArrayExtension.filter<string>(from, new Func<string, bool>(field => ArrayExtension.indexOf<string>(properties, field) > -1));
		}
		private string getNameFieldFromUnpivotCategory(IUnpivotCategoryOption unpivotCategory, IDataSource dataSource)
		{
			string fieldAs = unpivotCategory.fieldAs;
			// The new name field must not reuse an existing schema field, or output rows would
			// overwrite that column.
			if (ArrayExtension.some<string>(_NativeExtension.properties(dataSource._schema._fields, true), new Func<string, bool>(field => fieldAs == field)))
			{
				throw new RuntimeError(ErrorCode.UnexpectedValue, fieldAs);
			}
			return fieldAs;
		}
		private string getValueFieldFromUnpivotTransform(IUnpivotTransformOption unpivotTransform, IDataSource dataSource)
		{
			string valueFieldAs = unpivotTransform.valueFieldAs;
			List<string> categoryFields = _NativeExtension.properties(dataSource._schema._fields, true);
			string categoryField = unpivotTransform.category.fieldAs;
			// The name field is appended so the value field must also differ from it; for example,
			// fieldAs "kind" with valueFieldAs "kind" throws.
			ArrayExtension.push<string>(categoryFields, new string[]
			{
				categoryField
			});
			if (ArrayExtension.some<string>(categoryFields, new Func<string, bool>(field => valueFieldAs == field)))
			{
				throw new RuntimeError(ErrorCode.UnexpectedValue, valueFieldAs);
			}
			return valueFieldAs;
		}
		private List<object> linearize(List<object> root, List<string> categoryFields, string nameField, string valueField)
		{
			List<object> result = new List<object>();
			// With no category fields, each row is copied as is.
			if (categoryFields.Count == 0)
			{
				return this.linearize(root, result);
			}
			// Each row yields one output row per category field. For example, row {year:2020, a:1,
			// b:2} with categories [a, b], name field "k" and value field "v" gives {year:2020,
			// k:"a", v:1} and {year:2020, k:"b", v:2}.
			foreach (object node in root)
			{
				foreach (string categoryField in categoryFields)
				{
					Dictionary<string, object> target = new Dictionary<string, object>();
					foreach (string key in _NativeExtension.properties(node, true))
					{
						object value = _NativeExtension.getPropertyValue(node, key);
						// Non-category keys are copied into every output row, while other category
						// columns are skipped so each row carries only one of them.
						if (ArrayExtension.indexOf<string>(categoryFields, key) == -1)
						{
							DictionaryExtension.@set<string, object>(target, key, value);
						}
						else if (categoryField == key)
						{
							DictionaryExtension.@set<string, object>(target, nameField, _DataValueTypeExtension._toAnyObject((DataValueType)key));
							DictionaryExtension.@set<string, object>(target, valueField, value);
						}
					}
					// A target stays empty only when the row has neither non-category keys nor the
					// current category key, and such rows are not emitted.
					if (_NativeExtension.properties(target, true).Count > 0)
					{
						ArrayExtension.push<object>(result, new object[]
						{
							target
						});
					}
				}
			}
			return result;
		}
		private List<object> linearize(List<object> root, List<object> result)
		{
			foreach (object node in root)
			{
				Dictionary<string, object> target = new Dictionary<string, object>();
				foreach (string key in _NativeExtension.properties(node, true))
				{
					DictionaryExtension.@set<string, object>(target, key, _NativeExtension.getPropertyValue(node, key));
				}
				ArrayExtension.push<object>(result, new object[]
				{
					target
				});
			}
			return result;
		}
		private IDataSource transformToDataSource(string name, List<object> value, PluginCollection pluginCollection)
		{
			IDataOption data = _DataUtility._buildData(name, value, null);
			_UnpivotDataSchemaBuilder builder = new _UnpivotDataSchemaBuilder();
			// The output schema is inferred from the built values, not copied from the source
			// schema.
			IDataSchema dataSchema = builder._buildDataSchema(data.values, data, pluginCollection);
			return new _DataSource(data.values, null, dataSchema);
		}
		public void transform(IDataSourceDictionary dataSourceDictionary, ITransformOption transformOption, PluginCollection pluginCollection = null)
		{
			IUnpivotTransformOption unpivotTransform = transformOption as IUnpivotTransformOption;
			if (unpivotTransform == null)
			{
				return;
			}
			string sourceDataName = this.toFirstField(unpivotTransform.names);
			IDataSource sourceData = dataSourceDictionary._dataSource(sourceDataName);
			if (this.isMissingDataSource(sourceData, dataSourceDictionary))
			{
				return;
			}
			List<object> sourceDataValue = sourceData._items;
			IUnpivotCategoryOption unpivotCategory = unpivotTransform.category;
			List<string> categoryFields = this.getFieldsFromUnpivotCategory(unpivotCategory, sourceData);
			string nameField = this.getNameFieldFromUnpivotCategory(unpivotCategory, sourceData);
			string valueField = this.getValueFieldFromUnpivotTransform(unpivotTransform, sourceData);
			string outputName = unpivotTransform.outputAs;
			List<object> linearValue = this.linearize(sourceDataValue, categoryFields, nameField, valueField);
			IDataSource outputData = this.transformToDataSource(outputName, linearValue, pluginCollection);
			dataSourceDictionary._add(outputData);
		}
	}
}
